/// <summary>
/// Store content backed by GameData: it counts as obtained once the invitation times limitation is
/// released, and Obtain releases it.
/// </summary>
public class GameStoreProductItemContentInvitationLimitationData : RenreRia.GlobalCommon.TallenorStoreProductItemContentBaseData
{
	//constructors
	public GameStoreProductItemContentInvitationLimitationData()
	{
	}

	public override bool IsObtained()
	{
		return GameData.SharedData.InvitationTimesLimitationIsReleased;
	}
	
	public override void Obtain(bool pIsPurchasedNew)
	{
		GameData.SharedData.InvitationReleaseRemainingTimesLimitation();
	}
}
