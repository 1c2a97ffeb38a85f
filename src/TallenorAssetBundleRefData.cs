using System;
using UnityEngine;

/// <summary>
/// Asset bundle reference data.
/// </summary>
/// <description>Continue url, version</description>
public class TallenorAssetBundleRefData : TallenorAssetRefData
{
	// Member variables.
	protected AssetBundle mAssetBundle;
	
	public TallenorAssetBundleRefData(string pUrl, int pVersion)
		: base(pUrl, pVersion)
	{
		mAssetBundle = null;
	}
	
	protected override void ObtainDatasFromWWW(WWW pWWW)
	{
		// Call base method.
		base.ObtainDatasFromWWW(pWWW);
		
		// Get assetbundle.
		mAssetBundle = pWWW.assetBundle;
	}

    protected override void ObtainDatasFromWWW(UnityEngine.Object obj)
    {
        // Call base method.
        base.ObtainDatasFromWWW(obj);
    }

    /// <summary>
    /// Unload(true) also destroys objects loaded from the bundle, so it runs only when no derived
    /// data is in use. The resource path never sets mAssetBundle.
    /// </summary>
    protected override void CleanUnusedDatas()
	{
		// Clean assetbundle.
		if (!HasUsingDatas && mAssetBundle != null)
		{
			mAssetBundle.Unload(true);
			mAssetBundle = null;
		}
		
		// Call base method.
		base.CleanUnusedDatas();
	}
}
