using System;
using System.Collections;
using LitJson;

/// <summary>
/// Game-wide helpers.
/// </summary>
public static class GameGlobalDefs
{
	/// <summary>
	/// The store opens only while it can be reached. Until the product infos have been read from the
	/// biller, they are read here first.
	/// </summary>
	public static IEnumerator CheckStoreLimit(Action<bool> pEndAction)
	{
		yield return null;
		if (!GamePluginManager.ShareManager.StoreProductInfoIsUpdated)
		{
			yield return GamePluginManager.ShareManager.StartCoroutine(GamePluginManager.ShareManager.StoreKitUpdateProductInfos());
		}
		if (pEndAction != null)
		{
			pEndAction(GamePluginManager.ShareManager.IsInternetON());
		}
	}

	/// <summary>
	/// Whether a JSON object has a member with this name.
	/// </summary>
	public static bool Contains(this JsonData pJsonData, string pKey)
	{
		return pJsonData != null && pJsonData.IsObject && pJsonData.ContainsKey(pKey);
	}
}
