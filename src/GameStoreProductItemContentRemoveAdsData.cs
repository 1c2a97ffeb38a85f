/// <summary>
/// Store content backed by GameData: obtained when ads are removed, and Obtain removes them.
/// </summary>
public class GameStoreProductItemContentRemoveAdsData : RenreRia.GlobalCommon.TallenorStoreProductItemContentBaseData
{
	//constructors
	public GameStoreProductItemContentRemoveAdsData()
	{
	}

	public override bool IsObtained()
	{
		return GameData.SharedData.AdsIsRemoved;
	}
	
	public override void Obtain(bool pIsPurchasedNew)
	{
		GameData.SharedData.RemoveAds();
	}
}
