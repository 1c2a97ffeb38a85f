/*
 * Scores a pair of dance buttons: init routes both buttons' presses to one handler,
 * setButtonPosition places them and sets whether they take taps, and each press marks its button.
 * When both are marked, the press that completes the pair reads the timing ring's scale and scores
 * it. Finish then reports the score, plays the matching effect and destroys the object a second
 * later. If the show ends first, the pair scores 0, and mFinished lets it score at most once.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Two dance buttons to tap together: the first tap is held, and the second scores the pair by the timing
/// ring, as a single button does. A pair left unfinished when its show ends is a miss.
/// </summary>
public class DanceSceneButtonDoubleClick : DanceSceneButton
{
	public GameObject firstButton;
	public GameObject secondButton;
	public GameObject mScorePerfect;
	public GameObject mScoreGood;
	public GameObject mScoreCool;
	public GameObject mScoreMiss;

	private bool mFirstPressed;
	private bool mSecondPressed;
	private bool mFinished;

	public void init()
	{
		UIEventListener.Get(firstButton).onPress = OnButtonPress;
		UIEventListener.Get(secondButton).onPress = OnButtonPress;
	}

	public void setButtonPosition(RenreRia.EmbeddedAdvertising.TallenorDanceTwoButtonClickData pButtonData, bool canClick)
	{
		firstButton.transform.localPosition = new Vector3(pButtonData.ButtonPosX, pButtonData.ButtonPosY, firstButton.transform.localPosition.z);
		secondButton.transform.localPosition = new Vector3(pButtonData.SecondButtonPosX, pButtonData.SecondButtonPosY, secondButton.transform.localPosition.z);
		mIsCanClick = canClick;
	}

	private void OnButtonPress(GameObject pObj, bool pPressed)
	{
		if (!mIsCanClick || !pPressed || mFinished)
		{
			return;
		}
		// The |= keeps a mark once it is set, so pressing one button again changes nothing; the
		// pair needs one press on each button, in either order.
		mFirstPressed |= pObj == firstButton;
		mSecondPressed |= pObj == secondButton;
		if (!mFirstPressed || !mSecondPressed)
		{
			return;
		}
		// The ring is read on the button pressed second, so each button needs a child named
		// ClickEffects.
		float tRingScale = pObj.transform.Find("ClickEffects").localScale.x;
		// The score peaks mid-shrink: scale 0.5 gives 50, 0.8 or 0.25 gives 30, 1.2 or 0.1 gives
		// 10, and only a negative scale gives 0; the 0.3 bound is exclusive, so 0.3 gives 30.
		mOnceScore = tRingScale >= 1f ? 10 : tRingScale >= 0.7f ? 30 : tRingScale > 0.3f ? 50 : tRingScale >= 0.2f ? 30 : tRingScale >= 0f ? 10 : 0;
		StartCoroutine(Finish());
	}

	private void onButtonShowEnd()
	{
		if (!mFinished)
		{
			mOnceScore = 0;
			StartCoroutine(Finish());
		}
	}

	private IEnumerator Finish()
	{
		// Set first so presses or a show end during the one-second wait are ignored.
		mFinished = true;
		sendOnceScore(mOnceScore);
		// 30 shows the cool effect and 10 the good one; any other score, including 0, shows miss.
		GameObject tEffect = mOnceScore == 50 ? mScorePerfect : mOnceScore == 30 ? mScoreCool : mOnceScore == 10 ? mScoreGood : mScoreMiss;
		tEffect.SetActive(true);
		tEffect.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
		yield return new WaitForSeconds(1f);
		Destroy(gameObject);
	}
}
