using System;
using System.Collections;
using RenreRia.GlobalCommon;
using UnityEngine;

/// <summary>
/// Unlocks an item for watching a rewarded video, and shows the unlock effect on it.
/// </summary>
public class GameUnlockItemController : MonoBehaviour
{
	public GameObject unlockEffectObjectPrefab;

	public IEnumerator ShowRewardAdsUnlockItem(Action<bool> pEndAction)
	{
		bool tRewarded = false;
		yield return StartCoroutine(TallenorAdRewardController.SharedController.PlayRewardVideo((bool pResult) => { tRewarded = pResult; }));
		if (tRewarded && unlockEffectObjectPrefab != null)
		{
			TallenorGlobalDefs.AddChild(gameObject, unlockEffectObjectPrefab);
		}
		if (pEndAction != null)
		{
			pEndAction(tRewarded);
		}
	}
}
