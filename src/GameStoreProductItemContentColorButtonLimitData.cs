/// <summary>
/// Store content backed by GameData: IsObtained reads ColorButtonLockRemoved, and Obtain calls
/// RemoveColorButtonLock.
/// </summary>
public class GameStoreProductItemContentColorButtonLimitData : RenreRia.GlobalCommon.TallenorStoreProductItemContentBaseData
{
	//constructors
	public GameStoreProductItemContentColorButtonLimitData()
	{
	}

	public override bool IsObtained()
	{
		return GameData.SharedData.ColorButtonLockRemoved;
	}
	
	public override void Obtain(bool pIsPurchasedNew)
	{
		GameData.SharedData.RemoveColorButtonLock();
	}
}
