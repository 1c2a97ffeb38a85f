/*
 * Shows icons for a chosen set of gesture types and lines the visible ones up from left to right,
 * sliding each icon to its new slot.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using RenreRia.SceneManagement;

public class GameGesturePanel : MonoBehaviour
{
	public TallenorGestureType[] gestureTypes;
	public Transform[] gestureIconTranses;
	/// <summary>
	/// icon与icon之间的间距
	/// </summary>
	public float gestureIconSpacing = 110;

	/// <summary>
	/// 重设可显示的手势类型
	/// </summary>
	public void ResetShowedGestureTypes (TallenorGestureType[] pGestureTypes)
	{
		// 隐藏所有icon
		for (int i = 0; i < gestureIconTranses.Length; i++) {
			gestureIconTranses [i].gameObject.SetActive (false);
		}
		if (null == pGestureTypes || pGestureTypes.Length <= 0) {
			return;
		}
		foreach (TallenorGestureType specifiedGestureType in pGestureTypes) {
			// Types with no icon mapped to them are ignored.
			if (GestureIconMaps.ContainsKey (specifiedGestureType)) {
				GestureIconMaps [specifiedGestureType].gameObject.SetActive (true);
			}
		}
		// 排列icon
		ResetGestureIconPositions ();
	}

	public void HideGestureIcon (TallenorGestureType pGestureType)
	{
		if (!GestureIconMaps.ContainsKey (pGestureType)) {
			return;
		}
		// An icon that is already hidden returns here, so no new layout starts.
		if (!GestureIconMaps [pGestureType].gameObject.activeInHierarchy) {
			return;
		}
		GestureIconMaps [pGestureType].gameObject.SetActive (false);
		ResetGestureIconPositions ();
	}

	/// <summary>
	/// 动作类型icons map
	/// </summary>
	/// <value>The gesture icon maps.</value>
	Dictionary<TallenorGestureType, Transform> mGestureIconMaps;
	Dictionary<TallenorGestureType, Transform> GestureIconMaps {
		get {
			if (null == mGestureIconMaps) {
				// Pairs gestureTypes[i] with gestureIconTranses[i] up to the shorter array; a type
				// listed twice makes Dictionary.Add throw.
				int mapCap = this.gestureTypes.Length < this.gestureIconTranses.Length ? gestureTypes.Length : gestureIconTranses.Length;
				mGestureIconMaps = new Dictionary<TallenorGestureType, Transform> (mapCap);
				for (int i = 0; i < mapCap; i++) {
					mGestureIconMaps.Add (gestureTypes [i], this.gestureIconTranses [i]);
				}
			}
			return mGestureIconMaps;
		}
	}

	/// <summary>
	/// 重新排序gestureIcon
	/// </summary>
	void ResetGestureIconPositions ()
	{
		Vector3 pos = Vector3.zero;
		// Active icons take slots in array order; with a spacing of 110, three visible icons go to
		// x = 0, 110 and 220.
		foreach (Transform gestureIconTrans in this.gestureIconTranses) {
			if (gestureIconTrans.gameObject.activeInHierarchy) {
				StartCoroutine (MoveGestureIcon (gestureIconTrans, pos));
				pos.x += this.gestureIconSpacing;
			}
		}
	}

	IEnumerator MoveGestureIcon (Transform pGestureIconTrans, Vector3 pPos)
	{
		float duration = 1.0f;
		float time = 0.0f;
		// Lerp uses time / duration from the current position, so each icon reaches its slot
		// within one second and then snaps exactly into place.
		while (time < duration && pGestureIconTrans.localPosition != pPos) {
			yield return new WaitForEndOfFrame ();
			time += Time.deltaTime;
			pGestureIconTrans.localPosition = Vector3.Lerp (pGestureIconTrans.localPosition, pPos, time / duration);
		}
		pGestureIconTrans.localPosition = pPos;
	}
}
