using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RenreRia.GlobalCommon;

/// <summary>
/// Game dress up present.
///     Show the dress up present, which object is "card" when player clicks by mouse,
///     then show the popup box.
/// 
/// Notice: this component must be tagged to an object with an AudioSource component.
/// </summary>
[RequireComponent (typeof(UnityEngine.AudioSource))]
[AddComponentMenu ("Game/Common/Invitation Present")]
public class GameInvitationPresent : MonoBehaviour
{
    /// <summary>
    /// Outcome of the popup; PresentInvitation resets it to None on each run.
    /// </summary>
    public enum FinishedState
    {
        // None.
        None,
        // The box has closed.
        Closed,
        // We need enter scene.
        EnterScene,
    }


    /// <summary>
    /// 对话框背景.
    /// Panel prefab, which is in "_Common/Prefabs/HQFPSEditor/TransitionGameObject/".
    /// </summary>
    public GameObject popupObjectPrefab;
    private TallenorUITransitionPlayer mPopupPanel;

    /// <summary>
    /// Play sound when panel shows.
    /// </summary>
    public AudioClip popupSound;
    private bool mPopupIsShowing;


    /// <summary>
    /// 气泡背景.
    /// The scripts's prefab, which is in "_Common/Prefabs/HQFPSEditor/TransitionGameObject/".
    /// </summary>
    public GameObject tipObjectPrefab;
    /// <summary>
    /// When panel shows,we will play a bubble "Zoom In" animation.
    /// Its sound effect.
    /// </summary>
    public AudioClip tipSound;
    /// <summary>
    /// The tip position.
    /// </summary>
    private Vector3 mTipPos;

    /// <summary>
    /// The neccessary share controller.
    /// </summary>
    private GameMainController mMainController;
    private GameData mData;


    private FinishedState mFinishedState;
    private GameButtonId mClickGameButtonId;


    private GameUISpriteIDButton mCloseButton;
    private PopupMessageTypes mCurMessageType;

    /// <summary>
    /// Presents the dressup.
    /// This is a coroutine function.
    /// </summary>
    /// <returns>
    /// The dressup.
    /// </returns>
    public IEnumerator PresentInvitation (int pPresentTimes, Vector3 pTipPos, Action<GameButtonId> pOnPresentPopupClosed,PopupMessageTypes pMessageType = PopupMessageTypes.None)
    {

        // Get the neccessary objects shared by others.
        mMainController = GameMainController.SharedController;
        mData = GameData.SharedData;

        // Calculate tip Position.
        Transform tScreenRootTrans = mMainController.ScreenRootTrans;        
        // Converts the tip point from root-relative world space into the screen root's local space
        // so the closing animation can move toward it.
        mTipPos = tScreenRootTrans.InverseTransformPoint (pTipPos + tScreenRootTrans.root.position);

        // Close Controller.
        mPopupPanel = null;
        mFinishedState = FinishedState.None;
        mCurMessageType = pMessageType;

        // If pPresentTimes is 0, we won't generate a present popup.
        if (pPresentTimes > 0) {
        
            // Waiting screen popup open finished.
            while (mMainController.ScreenPopupIsShowing) {
                yield return new WaitForEndOfFrame ();
            }
        
            // Set this as a flag payer.
            mMainController.ScreenPopupIsShowing = true;
        
            // Add background panel to root tree.
            GameObject tPopupObj = TallenorGlobalDefs.AddChild (tScreenRootTrans.gameObject, popupObjectPrefab);
            mPopupPanel = tPopupObj.GetComponent<TallenorUITransitionPlayer> ();


            // Keeps the panel's depth so the closing move changes only x and y.
            mTipPos.z = mPopupPanel.transform.localPosition.z;

            // Init content.
            GameUiInvitationAutoController tGameUiInvitationAutoController = tPopupObj.GetComponentInChildren<GameUiInvitationAutoController>();
            tGameUiInvitationAutoController.PopupMessageType = pMessageType;

            // Logs the impression before the buttons are wired and the panel appears.
            PSDKFirstInvitationImpression();
            GameUISpriteIDButton[] buttons = mPopupPanel.GetComponentsInChildren<GameUISpriteIDButton>();
            foreach (GameUISpriteIDButton b in buttons)
            {
                b.onWidgetClicked += OnSpriteButtonClicked;
                b.onWidgetPressed += OnSpriteButtonPressed;
                if(b.buttonId == GameButtonId.Invitation_Close) {
                    mCloseButton = b;
                }
            }

            // Set truely mask.
            mMainController.MainScreenMask.ColliderEnabled = true;
            mMainController.ScreenFadeMask(new Color(0,0,0,0.5f),0.3f);
            
            // Let panel appear.
            mPopupPanel.Appear();
            
            if (mMainController.MusicIsOn) {
                GetComponent<AudioSource>().PlayOneShot (popupSound);
            }

            // Wait until panel disappears totally.
            while (!mPopupPanel.IsHided) {
                yield return new WaitForEndOfFrame ();
            }
            
            // Hide mask after panel was hided.
            mMainController.MainScreenMask.ColliderEnabled = false;
            mMainController.ScreenFadeMask(Color.clear, 0.3f);
            
            // Destroy objects.
            mPopupPanel = null;
            Destroy (tPopupObj);

            // Clears the shared flag last, after the mask fade and destroy, so a waiting popup
            // starts only then.
            mMainController.ScreenPopupIsShowing = false;
        }

        // Add remaining times after all dress card are showed.
        mData.InvitationAddRemainingTimes (pPresentTimes);

        // All objects are ready,then we present the whole prefab.
        if (pOnPresentPopupClosed != null) {
            pOnPresentPopupClosed (mClickGameButtonId);
        }

        // This component's object removes itself once the callback has run, so each present is
        // used for one showing only.
        Destroy (gameObject);
        yield break;
    }

    #region Click Event

    /// <summary>
    /// Raises the popup outside clicked event.
    /// The object contain a NGUI BoxCollider.
    /// </summary>
    private void OnPopupOutsideClicked ()
    {
        if (mPopupPanel == null) {
            return;
        }

        // Ignores clicks while the panel is still appearing, so closing cannot start half-way
        // through the appear animation.
        if (!mPopupPanel.IsShowed) {
            return;
        }

        StartCoroutine (ClosePopupByTipPosion ());
    }

    /// <summary>
    /// Raises the sprite button clicked event.
    /// GameUICarouselButton listen this widget event.
    /// </summary>
    /// <param name="pButton">
    /// P button.
    /// </param>
    private void OnSpriteButtonClicked (TallenorUIWidget<TallenorUISpriteButtonData> pButton)
    {
        GameUISpriteIDButton tIdBtn = (GameUISpriteIDButton)pButton;

        Debug.LogWarning (tIdBtn.buttonId);
        // Stores the id before closing, so the closed callback reports the button that was
        // pressed.
        mClickGameButtonId = tIdBtn.buttonId;

        // Play click effect sound.
        if (TallenorGlobalDefs.Settings_MusicIsOn) {
            AudioSource tClickAudio = pButton.GetComponent<AudioSource> ();
            if (tClickAudio != null) {
                tClickAudio.Play ();
            }
        }

        OnPopupOutsideClicked ();
        Debug.LogWarning("invitation button : " + pButton.gameObject.name);

        PSDKFirstInvitationClick(tIdBtn.buttonId);
    }

    private void PSDKFirstInvitationImpression () {
        // Analytics fire only for the four invitation message types; other popups are not counted.
        if (mCurMessageType != PopupMessageTypes.msg_FirstInvitation  
        &&  mCurMessageType != PopupMessageTypes.msg_FinishedInviation
            &&  mCurMessageType != PopupMessageTypes.msg_NewInviation
        &&  mCurMessageType != PopupMessageTypes.msg_FirstInvitationRemaind) {
            return;
        }
        TallenorAdRewardController.SharedController.ActivitiesNumberCount("Invitation", new Dictionary<string,string>() {
            {"Action", "Impression"}
        });
    }

    private void PSDKFirstInvitationClick (GameButtonId pId) {
        Debug.LogWarning("mCurMessageType : " + mCurMessageType);
        if (mCurMessageType != PopupMessageTypes.msg_FirstInvitation
            &&  mCurMessageType != PopupMessageTypes.msg_FinishedInviation
            &&  mCurMessageType != PopupMessageTypes.msg_NewInviation
            &&  mCurMessageType != PopupMessageTypes.msg_FirstInvitationRemaind) {
            return;
        }
        Debug.LogWarning("PSDKFirstInvitationClick : " + pId);
        switch (pId)
        {
        case GameButtonId.Invitation_Go:
            TallenorAdRewardController.SharedController.ActivitiesNumberCount("Invitation_Click", new Dictionary<string,string>() {
                {"Button", "Go_Now"}
            });
            break;

        case GameButtonId.Invitation_Close:
            TallenorAdRewardController.SharedController.ActivitiesNumberCount("Invitation", new Dictionary<string,string>() {
                {"Action", "Close"}
            });
            break;

        case GameButtonId.Invitation_Dressup:
            TallenorAdRewardController.SharedController.ActivitiesNumberCount("Invitation_Click", new Dictionary<string,string>() {
                {"Button", "Get_Ready"}
            });
            break;
        }
    }

    private void OnSpriteButtonPressed (TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown)
    {
        pButton.Pressed = pIsDown;
    }

    /// <summary>
    /// A back press acts as a click on the close button found during setup; it needs that button to
    /// exist.
    /// </summary>
    public void ProcessBackEvent ()
    {
        OnSpriteButtonClicked(mCloseButton);
    }

    #endregion




    #region Public Methods

    /// <summary>
    /// Closes the present popup using tip position inspect.
    /// This co-routine is usually called when popup outside has been clicked.
    /// </summary>
    /// <returns>
    /// The present popup by tip posion.
    /// </returns>
    private IEnumerator ClosePopupByTipPosion ()
    {
        // If the popup panel is null,we can't continue to do.
        if (mPopupPanel == null) {
            yield break;
        }

        mPopupPanel.Disappear();
        // Get disappearAnimationClip
        AnimationClip clip = mPopupPanel.GetComponent<Animation> ().GetClip (mPopupPanel.disappearAnimationClip);
      
                // Currently We don't support this feature.
        if (clip == null) {
            yield break;
        }

        Transform panelTrans = mPopupPanel.transform;
        Vector3 startPos = panelTrans.localPosition;

        while (!mPopupPanel.IsHided) {
            yield return new WaitForEndOfFrame ();
            
            if (mPopupPanel == null) {
                yield break;
            }

            // When do the disappear animation,we're going to move panel to tip positon.
            panelTrans.localPosition = Vector3.Lerp (mTipPos, startPos, panelTrans.localScale.x);
        }
        
        yield return null;
        yield break;
    }
    #endregion
}
