using System;
using System.Collections;
using RenreRia.GlobalCommon;
using UnityEngine;

/// <summary>
/// One purchase or restore through the store; it reports when done and removes itself.
/// </summary>
public class GameStoreProductPurchase : MonoBehaviour
{
	public event Action onProcessFinished;

	public IEnumerator ProcessPreviewPurchase(TallenorStoreProductItemData pProductData)
	{
		yield return StartCoroutine(GamePluginManager.ShareManager.StoreKitPurchaseProduct(pProductData.BundleId));
		Finish();
	}

	public IEnumerator ProcessRestore()
	{
		yield return StartCoroutine(GamePluginManager.ShareManager.StoreKitRestore());
		Finish();
	}

	private void Finish()
	{
		if (onProcessFinished != null)
		{
			onProcessFinished();
		}
		Destroy(gameObject);
	}
}
