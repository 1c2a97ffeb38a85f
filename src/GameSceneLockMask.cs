using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using RenreRia.GlobalCommon;

/// <summary>
/// The GameSceneLockMask.
/// </summary>
public class GameSceneLockMask : MonoBehaviour {

	/// <summary>
	/// The on scene lock mask process finished.
	/// </summary>
	public OnSceneLockMaskProcessFinished onSceneLockMaskProcessFinished;
	/// <summary>
	/// The lock mask object prefab.
	/// </summary>
	public GameObject lockMaskObjectPrefab;

	/// <summary>
	/// The show lock mask again.
	/// </summary>
	private bool mShowLockMaskAgain = true;
	/// <summary>
	/// The scene lock mask is processing.
	/// </summary>
	private bool mSceneLockMaskIsProcessing;
	/// <summary>
	/// The main controller.
	/// </summary>
	private GameMainController mMainController;
	/// <summary>
	/// The clicked button identifier.
	/// </summary>
	private GameButtonId mClickedButtonId;
	/// <summary>
	/// The lock mask objt.
	/// </summary>
	private GameObject mLockMaskObj;
	/// <summary>
	/// The self lock mask type.
	/// </summary>
	public GameSceneLockMaskType mSelfLockMaskType = GameSceneLockMaskType.ShowLockFirst;

	#region [Store Control]
	/// <summary>
	/// The store controller.
	/// </summary>
	private GameStoreController mStoreController;
	private bool mIsProcessingStore = false;
	#endregion

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		mMainController = GameMainController.SharedController;
		mStoreController = GameStoreController.SharedController;
			
		mClickedButtonId = GameButtonId.None;
		mSceneLockMaskIsProcessing = false;

		// Just starts to show the lock mask.
		StartCoroutine(ShowLockMask());
	}

	/// <summary>
	/// Show the lock mask of specific scene.
	/// </summary>
	private IEnumerator ShowLockMask(){
		// Set before the first yield so clicks arriving before the store step has run are ignored.
		mIsProcessingStore = true;
		yield return new WaitForEndOfFrame();

		// Wait until other screen popup finished.
		while(mMainController.ScreenPopupIsShowing) {
			yield return new WaitForEndOfFrame();
		}
		// Claims the shared popup slot so that other popups wait until this mask releases it.
		mMainController.ScreenPopupIsShowing = true;
		mSceneLockMaskIsProcessing = true;

		// Destroy the objects if exists.
		if(mLockMaskObj != null) {
			// Removes a panel left from an earlier show so that only one lock panel exists under
			// the screen root.
			Destroy(mLockMaskObj);
		}

		// Adds the objects with the Screen Lock Mask.
		mLockMaskObj = TallenorGlobalDefs.AddChild(mMainController.ScreenRootTrans.gameObject, lockMaskObjectPrefab);
		GameUISpriteIDButton[] buttons = mLockMaskObj.GetComponentsInChildren<GameUISpriteIDButton>();
		GameUISpriteIDButton remainingTimeIDButton = null;	// Display remaining time when unlock end.
		foreach (GameUISpriteIDButton button in buttons) {
			// Display remaining time when unlock end.
			if (button.buttonId == GameButtonId.SceneLock_LeftTime) {
				remainingTimeIDButton = button;
			}

			// These handlers are removed before the panel is destroyed, in the same loop order.
			button.onWidgetClicked += OnSpriteButtonClicked;
			button.onWidgetPressed += OnSpriteButtonPressed;
			UIPlaySound buttonSE = button.GetComponent<UIPlaySound>();
			if(buttonSE != null) {
				// Button sounds follow the music setting as it was when the panel was built.
				buttonSE.enabled = mMainController.MusicIsOn;
			}
		}

		// Display remaining time when unlock end.
		if (remainingTimeIDButton != null) {
			// The countdown appears only for GroomDress; for any other scene the time button is
			// hidden.
			if (OwenerSceneId == GameSceneId.GroomDress) {
				remainingTimeIDButton.gameObject.SetActive(true);
				UILabel remainingTimeLabel = remainingTimeIDButton.GetComponentInChildren<UILabel>();
				StartCoroutine(UpdateRemainingTimeLabel(remainingTimeLabel));
			} else {
				remainingTimeIDButton.gameObject.SetActive(false);
			}
		}

		mMainController.MainScreenMask.ColliderEnabled = true;
		Vector3 savedScreenMaskPos = mMainController.MainScreenMask.transform.localPosition;
		// The shared screen mask is moved to this z position while the panel shows, and its saved
		// position is restored on exit.
		mMainController.MainScreenMask.transform.localPosition = new Vector3(0.0f, 0.0f, 0.01f);
		mMainController.ScreenFadeMask(new Color(0.0f, 0.0f, 0.0f, 0.5f), 0.3f);

		// ShowLockFirst shows the panel for half a second before opening the purchase;
		// ShowMiniStoreFirst goes to the mini store on the next frame.
		switch (mSelfLockMaskType) {
		case GameSceneLockMaskType.ShowLockFirst:
			yield return new WaitForSeconds(0.5f);
			StartCoroutine(ShowMiniStore());
			break;

		case GameSceneLockMaskType.ShowMiniStoreFirst:
			yield return new WaitForEndOfFrame();
			StartCoroutine(ShowMiniStoreSecond());
			break;
		}

		// The flow ends only when some path clears this flag: a purchase, the Map button, the back
		// event, or the countdown running out.
		while (mSceneLockMaskIsProcessing) {
			yield return new WaitForEndOfFrame();
		}

        // Teardown also waits for any running store process to end, so the overlay is not removed
        // beneath the store.
        while (mStoreController.StoreIsProcessing) {
            yield return new WaitForEndOfFrame();
        }

		foreach (GameUISpriteIDButton button in buttons) {
			button.onWidgetClicked -= OnSpriteButtonClicked;
			button.onWidgetPressed -= OnSpriteButtonPressed;
		}
		mMainController.ScreenFadeMask(Color.clear, 0.3f);
		mMainController.ScreenPopupIsShowing = false;
		mMainController.MainScreenMask.ColliderEnabled = false;
		mMainController.MainScreenMask.transform.localPosition = savedScreenMaskPos;

		Destroy(mLockMaskObj);
		if (onSceneLockMaskProcessFinished != null) {
			// The listener gets the button that ended the flow, such as Common_Map or
			// Store_Mini_BuySucceed.
			onSceneLockMaskProcessFinished(mClickedButtonId);
		}
		// The whole object is destroyed, so each mask is used once.
		Destroy (this.gameObject);
		mClickedButtonId = GameButtonId.None;
	}

	/// <summary>
	/// Update remaining time label when unlock end.
	/// </summary>
	/// <returns>The remaining time label.</returns>
	/// <param name="pRemainingTimeLabel">P remaining time label.</param>
	private IEnumerator UpdateRemainingTimeLabel(UILabel pRemainingTimeLabel) {
		yield return new WaitForEndOfFrame();

		if (pRemainingTimeLabel == null) {
			yield break;
		}

		TimeSpan remainingTime = GameData.SharedData.UnlockRemainingTimespan;

		// The remaining time is read again every second; once it reaches zero the mask closes as
		// if Map had been pressed.
		while (remainingTime.TotalSeconds > 0d) {
			// The hours field drops whole days, so 1 day 2 h 3 min 4 s shows as "02:03:04".
			string timeText = string.Format ("{0:D2}:{1:D2}:{2:D2}", 
				remainingTime.Hours, 
				remainingTime.Minutes, 
				remainingTime.Seconds);

			pRemainingTimeLabel.text = timeText;
			yield return new WaitForSeconds(1f);
			remainingTime = GameData.SharedData.UnlockRemainingTimespan;
		}

		pRemainingTimeLabel.gameObject.SetActive(false);
		mClickedButtonId = GameButtonId.Common_Map;
		mSceneLockMaskIsProcessing = false;
	}

	/// <summary>
	/// Raises the sprite button clicked event.
	/// </summary>
	/// <param name="pItem">P item.</param>
	private void OnSpriteButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem) {
        // Clicks are ignored while any store step is running or after the flow has ended, which
        // blocks a second purchase from starting.
        if (mStoreController.StoreIsProcessing) { return; }
        if (mIsProcessingStore) { return; }
		if (!mSceneLockMaskIsProcessing) { return; }

		GameUISpriteIDButton lClickButton = (GameUISpriteIDButton)pItem;
		GameButtonId lClickButtonId = lClickButton.buttonId;

		switch (lClickButtonId) {
		case GameButtonId.SceneLock_UnLock:
        case GameButtonId.SceneLock_LeftTime:
            Debug.LogWarning("aaaa");
			switch (mSelfLockMaskType) {
			case GameSceneLockMaskType.ShowLockFirst:
				StartCoroutine(ShowMiniStore());
				break;
			
			case GameSceneLockMaskType.ShowMiniStoreFirst:
				StartCoroutine(ShowMiniStoreSecond());
				break;
			}
			break;

		case GameButtonId.Common_Map:
			CytarenSdk.Instance.ShowInterstitial();
			mClickedButtonId = GameButtonId.Common_Map;
			mSceneLockMaskIsProcessing = false;
			break;
		}
	}

	/// <summary>
	/// Shows the mini store second.
	/// </summary>
	/// <returns>The mini store second.</returns>
	protected IEnumerator ShowMiniStoreSecond() {
		// Unlock_All is kept for Dance and for unknown scenes; GroomDress maps to the Dance
		// limitation product.
		GameStoreProductId productId = GameStoreProductId.Unlock_All;
		switch (OwenerSceneId) {
			case GameSceneId.Photo:
				productId = GameStoreProductId.SceneLimitation_Photo;
				break;

			case GameSceneId.GroomDress:
				productId = GameStoreProductId.SceneLimitation_Dance;
				break;

			case GameSceneId.Spa:
				productId = GameStoreProductId.SceneLimitation_Spa;
				break;

			case GameSceneId.Dance:
				break;

			case GameSceneId.Dress01:
                productId = GameStoreProductId.SceneLimitation_Boutique;
				break;

			default:
				Debug.LogWarning("[SceneLock - MiniStore] Invalid Scene Id.");
				break;
		}

		// The panel is hidden while the store is on screen and shown again once the store stops
		// processing.
		mLockMaskObj.SetActive(false);
		mStoreController.onStoreEvent += OnStoreProcessFinished;
		StartCoroutine(mStoreController.UpdateProductInfosAndShowMiniStore(productId, false));
		while(mStoreController.StoreIsProcessing) {
			yield return new WaitForEndOfFrame();
		}
		mIsProcessingStore = false;
		mStoreController.onStoreEvent -= OnStoreProcessFinished;
		mLockMaskObj.SetActive(true);
	}

    /// <summary>
    /// Shows the mini store.
    /// </summary>
    /// <returns>The mini store.</returns>
    protected IEnumerator ShowMiniStore() {
		mLockMaskObj.SetActive(false);
		// The store limit check runs first, and its result is not used.
		yield return StartCoroutine(GameGlobalDefs.CheckStoreLimit(delegate(bool pResult) {
		}));

        GameStoreProductId productId = GameStoreProductId.Unlock_All;
        switch (OwenerSceneId) {
            case GameSceneId.Photo:
                productId = GameStoreProductId.SceneLimitation_Photo;
                break;

            case GameSceneId.GroomDress:
                productId = GameStoreProductId.SceneLimitation_Dance;
                break;

            case GameSceneId.Spa:
                productId = GameStoreProductId.SceneLimitation_Spa;
                break;

            case GameSceneId.Dress01:
                productId = GameStoreProductId.SceneLimitation_Boutique;
                break;

            default:
                Debug.LogWarning("[SceneLock - MiniStore] Invalid Scene Id.");
                break;
        }

        string lTargetProductBundleIdentfier = GamePluginManager.ShareManager.StoreProductBundleIdentifier(productId);
        // An empty bundle identifier ends the purchase step with the panel still hidden.
        if(lTargetProductBundleIdentfier == string.Empty) {
            mIsProcessingStore = false;
            yield break;
        }

        yield return StartCoroutine(GamePluginManager.ShareManager.StoreKitPurchaseProduct(lTargetProductBundleIdentfier));
        // A WorkProcessResult of 1 counts as a successful purchase and closes the mask.
        if(GamePluginManager.ShareManager.WorkProcessResult == 1) {		// Buy Successful..
            OnStoreProcessFinished(GameStoreController.EventState.BuySuccessful);
        }

		mLockMaskObj.SetActive(true);
        mIsProcessingStore = false;
    }

	/// <summary>
	/// Raises the sprite button pressed event.
	/// </summary>
	/// <param name="pItem">P item.</param>
	/// <param name="pIsDown">If set to <c>true</c> p is down.</param>
	private void OnSpriteButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown) {
		if (!mSceneLockMaskIsProcessing) {
			return;
		}

		// Button press visuals stop following touches once the flow has ended.
		pItem.Pressed = pIsDown;
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="GameSceneLockMask"/> scene lock mask is processing.
	/// </summary>
	/// <value><c>true</c> if scene lock mask is processing; otherwise, <c>false</c>.</value>
	public bool SceneLockMaskIsProcessing {
		get { return mSceneLockMaskIsProcessing; }
	}

	/// <summary>
	/// Gets or sets the identifier of the scene.
	/// </summary>
	/// <value>The identifier of the scene.</value>
	public GameSceneId OwenerSceneId {
		private get;
		set;
	}

    /// <summary>
    /// Raises the store process finished event.
    /// </summary>
    /// <param name="pState">P state.</param>
    public void OnStoreProcessFinished(GameStoreController.EventState pState) {
        // Only a successful purchase ends the flow; cancel and failure states leave the panel
        // open.
        if(pState != GameStoreController.EventState.BuySuccessful) {
            return;
        }

        mClickedButtonId = GameButtonId.Store_Mini_BuySucceed;
        mSceneLockMaskIsProcessing = false;
	}

	#region [Interface Controller]
	public void ProcessBackEvent() {
		// The store gets the back event first; if it handles it, the mask stays open.
		if (mStoreController.ProcessBackEvent()) {
			return;
		}

		// Back is ignored during a purchase step, and otherwise it leaves through Map.
		if(mIsProcessingStore) {
			return;
		}

		mClickedButtonId = GameButtonId.Common_Map;
		mSceneLockMaskIsProcessing = false;
	}
	#endregion

	#region [步驟2] - 宣告事件用的 Delegate
	/// <summary>
	/// [步驟2] - 宣告事件用的 Delegate
	/// </summary>
	/// <param name="pButtonId">P button identifier.</param>
	public delegate void OnSceneLockMaskProcessFinished(GameButtonId pButtonId);
	#endregion
}
