/*
 * Store content tied to a set of scenes. It counts as obtained only when every listed scene is
 * released for entry, and a null list also counts. Obtain releases all listed scenes together.
 */
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;


public class GameStoreProductItemContentSceneLimitationData : TallenorStoreProductItemContentBaseData
{
	//private
	private GameSceneId[] mSceneIds;

	//constructors
	public GameStoreProductItemContentSceneLimitationData(params GameSceneId[] sceneIds)
	{
		mSceneIds = sceneIds;
	}

	//implement TallenorStoreProductItemContentBaseData
	public override bool IsObtained()
	{
		if (mSceneIds != null)
		{
			foreach (GameSceneId sceneId in mSceneIds)
			{
				if (!GameData.SharedData.IsSceneReleasedAllowEnter(sceneId))
				{
					return false;
				}
			}
		}

		return true;
	}

	//implement TallenorStoreProductItemContentBaseData
	public override void Obtain(bool pIsPurchasedNew)
	{
		GameData.SharedData.ReleaseSceneAllowEnter(mSceneIds, true);
	}
}
