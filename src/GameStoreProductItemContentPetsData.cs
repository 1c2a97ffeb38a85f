/*
 * Store content backed by a GameData pets flag: IsObtained reads it and Obtain calls UnlockPets.
 */
using RenreRia.GlobalCommon;
using UnityEngine;


public class GameStoreProductItemContentPetsData : TallenorStoreProductItemContentBaseData
{
	//constructors
	public GameStoreProductItemContentPetsData()
	{
	}

	public override bool IsObtained()
	{
		return GameData.SharedData.PetsIsUnlock;
	}
	
	public override void Obtain(bool pIsPurchasedNew)
	{
		GameData.SharedData.UnlockPets();
	}
}
