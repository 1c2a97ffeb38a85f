/*
 * Adds a typed, reference-counted asset on top of the bundle reference. When loading finishes,
 * either hook takes the main asset as T, or the T component of a main GameObject when T derives
 * from Component, and wraps it in a TallenorRCObject. UseAsset and UnuseAsset call Reference and
 * Unreference on that holder; while it reports references, HasUsingDatas stays true and the base
 * class keeps the bundle loaded.
 */
using System;
using UnityEngine;
using RenreRia.GlobalCommon;

/// <summary>
/// Asset bundle asset reference data.
/// </summary>
/// <description>Continue url, version</description>
public class TallenorAssetBundleAssetRefData<T> : TallenorAssetBundleRefData where T : UnityEngine.Object
{
	// Member variables.
	protected TallenorRCObject<T> mRCAssetObject = null;

	public TallenorAssetBundleAssetRefData(string pUrl, int pVersion)
		: base(pUrl, pVersion)
	{
		mRCAssetObject = null;
	}

	protected override void ObtainDatasFromWWW(WWW pWWW)
	{
		// Call base method.
		base.ObtainDatasFromWWW(pWWW);
		
		// Get assetbundle.
		mAssetBundle = pWWW.assetBundle;
		if (mAssetBundle == null)
		{
			Debug.LogWarning("AssetBundleAssetRefData<" + typeof(T).ToString() + ">->ObtainDatasFromWWW: can NOT got assetbundle.");
			return;
		}

		// Check main asset.
        if (mAssetBundle.mainAsset == null)
        {
            Debug.LogWarning("AssetBundleAssetRefData<" + typeof(T).ToString() + ">->ObtainDatasFromWWW: can NOT got main asset in assetbundle (" + mAssetBundle.name + ").");
            return;
        }

		// Get asset object.
		T obj = null;
		// A main asset that is already a T is used directly; a prefab's GameObject is searched for
		// the component instead.
		if (mAssetBundle.mainAsset is T)
		{
			obj = mAssetBundle.mainAsset as T;
		}
		else if (mAssetBundle.mainAsset is GameObject && typeof(T).IsSubclassOf(typeof(Component)))
		{
			GameObject gameObject = mAssetBundle.mainAsset as GameObject;
			obj = gameObject.GetComponent(typeof(T)) as T;
		}
		// On any failure above, the holder stays null, yet the base call has already marked the
		// data downloaded, so UseAsset returns null.
		if (obj == null)
		{
			Debug.LogWarning("AssetBundleAssetRefData<T>->ObtainDatasFromWWW: can NOT got object enerty<" + typeof(T) + "> in assetbundle (" + mAssetBundle.name + ").");
			return;
		}

		// Create reference-count data.
		mRCAssetObject = new TallenorRCObject<T>(obj);
    }

    protected override void ObtainDatasFromWWW(UnityEngine.Object obj)
    {
        // Call base method.
        base.ObtainDatasFromWWW(obj);

        // With a null object the base still marks the data loaded, but no holder is created.
        if (obj != null)
        {
            // Get asset object.
            T ret = null;
            if (obj is T)
            {
                ret = obj as T;
            }
            else if (obj is GameObject && typeof(T).IsSubclassOf(typeof(Component)))
            {
                GameObject gameObject = obj as GameObject;
                ret = gameObject.GetComponent(typeof(T)) as T;
            }

            if (ret == null)
            {
                Debug.LogWarning("AssetBundleAssetRefData<T>->ObtainDatasFromWWW: can NOT got object enerty<" + typeof(T) + "> in assetbundle (" + obj.name + ").");
                return;
            }

            // Create reference-count data.
            mRCAssetObject = new TallenorRCObject<T>(ret);
        }
    }

    protected override bool HasUsingDatas
	{
		get
		{
			return (mRCAssetObject != null && mRCAssetObject.hasReferences) || base.HasUsingDatas;
		}
	}
	
	/// <summary>
	/// The holder is dropped before the base call, so the base sees no using data and unloads the
	/// bundle with Unload(true).
	/// </summary>
	protected override void CleanUnusedDatas()
	{
		// Clean object enerty.
		if (mRCAssetObject != null && !mRCAssetObject.hasReferences)
		{
			mRCAssetObject = null;
		}
		
		// Call base method.
		base.CleanUnusedDatas();
	}
	
	/// <summary>
	/// Returns null when nothing was extracted. Each non-null result should be matched by one
	/// UnuseAsset, or the asset keeps counting as in use and cleanup keeps the bundle.
	/// </summary>
	public T UseAsset()
	{
		if (mRCAssetObject == null)
		{
			return null;
		}
		
		mRCAssetObject.Reference();
		return mRCAssetObject.ObjectEntity;
	}

    public void UnuseAsset()
    {
        if(mRCAssetObject == null)
        {
            return;
        }
        mRCAssetObject.Unreference();
    }

}
