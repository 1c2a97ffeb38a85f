using UnityEngine;
using System;
using System.Collections;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;


/// <summary>
/// Game invitation controller.
///     This component should be tagged to the root object of main root tree.
/// </summary>
public class GameInvitationController : MonoBehaviour
{
    /// <summary>
    /// The on invitation finished.
    /// </summary>
    public OnInvitationFinished onInvitationFinished;
    public delegate void OnInvitationFinished (GameButtonId pGameButtonId);

    /// <summary>
    /// The on remaining time label event.
    /// </summary>
    public OnRemainingLabelFinished onRemainingLabelFinished;
    public delegate void OnRemainingLabelFinished ();


    private GameInvitationPresent mInvitationPresent;

    private GameData mData;

    private Transform mCardPositionTrans;

    /// <summary>
    /// The dressup present is showing.
    /// </summary>
    private bool mDailyPresentIsShowing = false;
    /// <summary>
    /// The need show skate present after show invite panel.
    /// </summary>
    private bool mNeedShowDailyPresent = false;

    /// <summary>
    /// 两种初始界面.
    ///     1. invitation card.
    ///     2. remaining time label (after remaining times was released).
    /// Only one appearance may be exist in one time.
    /// </summary>
    private GameObject mRemainingTimeLabel;
    private PopupMessageTypes mPopupMessageTypes;

    /// <summary>
    /// The invitation popup that presents a message, and the remaining-time label shown at the card.
    /// </summary>
    public GameObject invitationPresentObjectPrefab;
    public GameObject remainingTimeLabelObjectPrefab;


    /// <summary>
    /// GameData is looked up here and again in Init, so either order leaves mData set before use.
    /// </summary>
    void Start()
    {
        mData = GameData.SharedData;
    }

    void Update()
    {

    }

    /// <summary>
    ///     Init this instance.
    /// </summary>
    public void Init ()
    {
        mData = GameData.SharedData;
    }

    /// <summary>
    /// Returns true when a popup is open and took the back press, so the caller should not handle
    /// it too.
    /// </summary>
    public bool ProcessBackEvent ()
    {
        if (mInvitationPresent != null)
        {
            mInvitationPresent.ProcessBackEvent();
            return true;
        }
        return false;
    }

    #region Private Invitation Methods

    /// <summary>
    /// Raises the present popup close event.
    /// Objects need listen onWidgetClicked event in script GameUISpriteIdButton.
    /// </summary>
    private void OnPresentPopupClosed (GameButtonId pButtonId)
    {
        // The popup is destroyed before listeners are told, so they see no active present and
        // DailyPresentIsProcessing is already false.
        Destroy (mInvitationPresent.gameObject);
        mInvitationPresent = null;
        mDailyPresentIsShowing = false;
        ShowInvitationCardOrRemainTime ();
        // Process closed event.
        if (onInvitationFinished != null)
        {
            onInvitationFinished (pButtonId);
        }
    }

    /// <summary>
    /// Gets a value indicating whether this 
    /// <see cref="GameInvitationController"/> dress up present is processing.
    /// </summary>
    /// <value>
    /// <c>true</c> if dress up present is processing; otherwise, <c>false</c>.
    /// </value>
    public bool DailyPresentIsProcessing
    {
        get { return mDailyPresentIsShowing; }
    }

    /// <summary>
    ///     The invitation card object.
    /// </summary>
    public GameObject InvitationParentObject { private get; set; }

    /// <summary>
    /// Shows the card or remain time card.
    /// Schedule:
    ///     1. If not need show invitation, shows remain time label.
    ///     2. If need show skate invitation, shows invitation card.
    /// </summary>
    public void ShowInvitationCardOrRemainTime ()
    {
        // Once the invitation limit has been released there is no countdown to show, so nothing is
        // created.
        if (mData.InvitationTimesLimitationIsReleased) {
            return;
        }

        // Only one remaining-time label may exist at a time, and a second request while one is up
        // is rejected.
        if (mRemainingTimeLabel != null) {
            Debug.LogError ("RemainTimeLabel has Exist.");
            return;
        }

        if (InvitationParentObject == null) {
            Debug.LogError ("InvitationCardObjectPrefab is null.");
            return;
        }

        // Get card position.
        Transform[] tTransArray = InvitationParentObject.GetComponentsInChildren<Transform> ();
        // The first child, the parent itself included, whose name contains "cardposition" in any
        // case is used; a later match is ignored.
        foreach (Transform tTrans in tTransArray) {
            string tTransName = tTrans.name.ToLower ();
            if (tTransName.Contains ("cardposition")) {
                mCardPositionTrans = tTrans;
                break;
            }
        }

        if (mCardPositionTrans == null) {
            Debug.LogError ("CardPosition UnityEngine.Object is null.");
            return;
        }

        if (!mData.IsSceneAllowEnter (GameSceneId.GroomDress)) {
        } else {
            mRemainingTimeLabel = TallenorGlobalDefs.AddChild (mCardPositionTrans.gameObject, remainingTimeLabelObjectPrefab);
            StartCoroutine (UpdateRemainingTimeLabel (mRemainingTimeLabel.GetComponentInChildren<UILabel> ()));
        }
    }

    /// <summary>
    /// Waits one frame so the label exists before its text is first written.
    /// </summary>
    IEnumerator UpdateRemainingTimeLabel (UILabel pRemainingTimeLabel)
    {
        yield return new WaitForEndOfFrame ();

        if (pRemainingTimeLabel == null) {
            yield break;
        }

        TimeSpan tRemainingTime = GameData.SharedData.UnlockRemainingTimespan;
        // Shows hours, minutes and seconds only, so a span of one day and two hours reads
        // "02:00:00"; the loop ticks once a second until time runs out.
        while (tRemainingTime.TotalSeconds > 0) {
            string tTimeText =  string.Format ("{0:D2}:{1:D2}:{2:D2}", 
                                              tRemainingTime.Hours, 
                                              tRemainingTime.Minutes, 
                                              tRemainingTime.Seconds);

            pRemainingTimeLabel.text = tTimeText;
            yield return new WaitForSeconds (1.0f);
            tRemainingTime = GameData.SharedData.UnlockRemainingTimespan;
        }

        // The label is cleared before the callback, so a listener may create a new one straight
        // away.
        Destroy (mRemainingTimeLabel);
        mRemainingTimeLabel = null;

        // After remaining times was released,then we disappear it and decide what next to show. 
        if (onRemainingLabelFinished != null) {
            onRemainingLabelFinished ();
        }
    }

    /// <summary>
    /// Updates the state of the remaining time label.
    /// </summary>
    public void UpdateRemainingTimeLabelStatus ()
    {
        // Removes the countdown early when the limit is released before it reaches zero.
        if(mData.InvitationTimesLimitationIsReleased && mRemainingTimeLabel != null) {
            Destroy(mRemainingTimeLabel);
            mRemainingTimeLabel = null;
        }
    }

    /// <summary>
    /// Shows the message.
    /// </summary>
    public void ShowMessage ()
    {
        PopupMessageTypes tNextMessageType = mData.GetNextMessageType ();
        if (tNextMessageType == PopupMessageTypes.None) {
            return;
        }
        mDailyPresentIsShowing = true;
        mInvitationPresent = TallenorGlobalDefs.AddChild (gameObject, invitationPresentObjectPrefab).GetComponent<GameInvitationPresent> ();
        Transform tCardTrans = InvitationParentObject.transform;
        StartCoroutine (mInvitationPresent.PresentInvitation (1, tCardTrans.position - tCardTrans.root.position, OnPresentPopupClosed, tNextMessageType));
    }

    #endregion
}
