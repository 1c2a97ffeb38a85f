using System;
using System.IO;
using System.Collections;
using UnityEngine;
using RenreRia.DressOrganization;

/// <summary>
/// Asset reference data.
/// </summary>
/// <description>Continue url, version</description>
public class TallenorAssetRefData
{	
	// Member variables.
	protected string mUrl;
	protected int mVersion;
	private WWW mWWW;
	private bool mIsDownloaded;
    protected string mResUrl;
    
	protected TallenorAssetRefData(string pUrl, int pVersion)
	{
		mUrl = pUrl;
		mVersion = pVersion;
		mWWW = null;
		mIsDownloaded = false;
        mResUrl = GetResUrl(pUrl);
    }
	
	public bool IsDownloading
	{
		get
		{
            return mWWW != null;
		}
	}
	
	public bool IsDownloaded
	{
		get
		{
			return DownloadProgress >= 1.0f;
		}
	}
	
	public bool IsCleaned
	{
		get
		{
			return CanCleaned && IsDownloaded;
		}
	}
	
	public float DownloadProgress
	{
		get
		{
			if (mIsDownloaded)
			{
				return 1.0f;
			}
			
			if (mWWW != null)
			{
				// Clamped below 1 so IsDownloaded waits for the hook to set mIsDownloaded, even
				// when WWW already reports 1.
				return Mathf.Clamp(mWWW.progress, 0f, 0.99f);
			}
			// Loading starts as a side effect of this read; later reads report its progress.
			TallenorDressController.SharedController.StartCoroutine(Download());
			return 0.0f;
		}
	}

    IEnumerator Download()
    {
        yield return null;

        if (mResUrl == null)
        {
            // A local file is read through WWW.
            mWWW = new WWW(mUrl);
            yield return mWWW;
            ObtainDatasFromWWW(mWWW);
            // Cleared only after the hook, so IsDownloading then turns false and CanCleaned may
            // become true.
            mWWW = null;
            yield break;
        }

        UnityEngine.Object asset = Resources.Load(mResUrl);
        if (asset != null)
        {
            ObtainDatasFromWWW(asset);
        }
        else
        {
            // The flag stays false here, so a later progress read tries loading again.
            Debug.LogError("Could not find: " + mResUrl);
        }
    }

	protected virtual void ObtainDatasFromWWW(WWW pWWW)
	{
		mIsDownloaded = true;
	}

    protected virtual void ObtainDatasFromWWW(UnityEngine.Object obj)
    {
        mIsDownloaded = true;
    }

    public bool CleanAllUnusedDatas()
	{
		if (!CanCleaned)
		{
			return false;
		}
		
		// Clean unused datas.
		CleanUnusedDatas();
		
		// Check datas.
		if (!HasUsingDatas)
		{
			// Resetting the flag makes the next DownloadProgress read load the asset again.
			mIsDownloaded = false;
			return true;
		}
		
		return false;
	}
	
	private bool CanCleaned
	{
		get
		{
			// Data cannot be cleaned while a WWW download is still in flight.
			return mIsDownloaded && mWWW == null;
		}
	}
	
	protected virtual bool HasUsingDatas
	{
		get
		{
			return false;
		}
	}
	
	protected virtual void CleanUnusedDatas()
	{
	}

    /// <summary>
    /// Keeps the path from "assetbundles_android" on, without extension:
    /// ".../assetbundles_android/dress/hat.unity3d" gives "assetbundles_android/dress/hat". A url
    /// without that folder, such as a picked photo, has no Resources path and gives null.
    /// </summary>
    protected string GetResUrl(string url)
    {
        int bundleDirIndex = url.IndexOf("assetbundles_android");
        if (bundleDirIndex < 0) return null;
        string bundlePath = url.Substring(bundleDirIndex);
        string ext = Path.GetExtension(bundlePath);
        // A path with no extension gets an empty extension and is kept whole.
        return bundlePath.Substring(0, bundlePath.Length - ext.Length);
    }
}
