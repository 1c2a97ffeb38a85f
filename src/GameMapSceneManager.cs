/*
 * Runs the map scene. Its sprite buttons open other game scenes, scroll the building strip, open
 * the store, or open gated parent pages, and buildings whose scenes GameData does not allow are
 * greyed out. mPlayStatus controls input: it stays None until InitPopup finishes waiting for the
 * scene switch, becomes Animationing while TransitionEnterScene zooms toward a building, becomes
 * VerifyParentalGate during the gate coroutine, and is Play otherwise. Drag and pinch gestures pan
 * and scale the same transition panel that the zoom moves, clamped to limits that
 * InitFingerGesture measures once. Each PlayUpdate adds up idle time and checks for new messages.
 * A new message brings in a bird, and tapping the bird, or the automatic hide on a first
 * invitation, passes the message to the invitation controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;
using RenreRia.SceneManagement;

[AddComponentMenu("Game/Global/Scene Manager - Map")]
public class GameMapSceneManager : GameSceneManagerBase {
	/// <summary>
	/// Found by name on the first Main_Left click and cached; its world x decides whether the grid
	/// steps or snaps.
	/// </summary>
	GameObject first;
	/// <summary>
	/// Found by name on the first Main_Right click and cached, as the mirror of first.
	/// </summary>
	GameObject last;

	/// <summary>
	/// The scrolled container of building buttons, looked up by name when either arrow is first
	/// clicked.
	/// </summary>
	GameObject grid;
	#region Member Variables
	private enum PlayStatus {
		None = 0 ,
		Play ,
		Animationing ,
		VerifyParentalGate ,
	}
	/// <summary>
	/// Starts as None, so ProcessButtonClick and OnInvitationFinished ignore input until InitPopup
	/// sets Play.
	/// </summary>
	private PlayStatus mPlayStatus = PlayStatus.None;

	private TallenorDressController mDressController;
	private GameData mData;

	private GameUISpriteIDButton mForParentsButton;
	private GameUISpriteIDButton mTermsOfUseButton;
	private TallenorUITransitionPlayer mSceneTransPlayer;
	private GameInvitationController mInvitationController;

	/// <summary>
	/// Set to the transition player's transform in InitUI, so gestures move the same panel that
	/// TransitionEnterScene zooms.
	/// </summary>
	private Transform mFingerGestureTrans;
	/// <summary>
	/// Screen-pixel width of the panel, measured when InitFingerGesture runs.
	/// </summary>
	private float mLimitWidth;
	private float mLimitHeight;
	/// <summary>
	/// Screen size divided by panel size: the smallest scale at which the panel still covers the
	/// screen. For example, a 1366 x 768 pixel panel on a 1024 x 768 screen gives 0.75 and 1.0.
	/// </summary>
	private float mClampScaleX;
	private float mClampScaleY;

	public string backgroundResourceName = "princess_map_bg";
	public GameObject firstGameTutorialPrefab;

	private bool mPopupFinished = false;
	
	/// <summary>
	/// True while the instantiated Retaus popup is open; ProcessBackEvent sends back presses to
	/// that popup first.
	/// </summary>
	private bool mRetausIsProcessing = false;
	private GameRetaus mGameRetaus;

	private GameObject mBirdGO;
	public GameObject birdAndMail;

	/// <summary>
	/// True only while InitPopup calls ShowRateus; AllowUITouch and AllowSceneTouch refuse input
	/// while it is set.
	/// </summary>
	private bool mInitPopupCanShow;
	/// <summary>
	/// Seconds since the last button click or bird appearance, compared each frame with
	/// mData.IdleTimeoutTime.
	/// </summary>
	private float mOperationIntervalTime;

	public override ITallenorSceneManagerController MainController {
		set {
			base.MainController = value;
		}
	}

	/// <summary>
	/// Caches the shared dress controller and game data that the rest of the class reads.
	/// </summary>
	protected override void Init() {
		base.Init();
		mDressController = TallenorDressController.SharedController;
		mData = GameData.SharedData;
	}

	/// <summary>
	/// Adds UI to the element types the base class treats as owned by this scene.
	/// </summary>
	protected override void InitSceneElementTypes() {
		base.InitSceneElementTypes();

		// Setup owned scene element types
		mOwnedSceneElementTypes |= SceneElementType.UI;
	}

	/// <summary>
	/// The order matters here. The invitation controller is initialised before the button loop
	/// gives it the Map_Dance button as its parent object. Lock flags are set before the invitation
	/// card or remaining time is shown. mFingerGestureTrans must be set before InitFingerGesture
	/// measures it.
	/// </summary>
	protected override void InitUI() {
		base.InitUI();
		
		// Load background resource
		Transform backgroundTrans = GameObject.Find("BackGround").transform;
		if (backgroundTrans != null) {
			Texture backgroundResource = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture>(backgroundResourceName);
			if ( backgroundResource != null ) {
				backgroundTrans.GetComponent<UITexture>().mainTexture = backgroundResource;
				backgroundTrans.GetComponent<UITexture>().uvRect = new Rect(0, 0, 1.0f, 1.0f );	// The uv of default atlas is inverted.
				// 1366 x 768 matches the 768 main area height that TransitionEnterScene clamps
				// against.
				backgroundTrans.GetComponent<UITexture>().SetDimensions(1366, 768);
			}
		}

		mInvitationController = GetComponent<GameInvitationController>();
		mInvitationController.Init();
		mInvitationController.onInvitationFinished += OnInvitationFinished;

		// Every sprite button under the UI root gets the shared click and press handlers. The
		// ForParents and TermsOfUse cases do nothing more, and only Map_Dance gets extra wiring.
		GameUISpriteIDButton[] uiSpriteIdButtons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach (GameUISpriteIDButton button in uiSpriteIdButtons) {
			switch (button.buttonId)
			{
				case GameButtonId.Main_ForParents:
					break;

				case GameButtonId.Main_TermsOfUse:
					break;

				case GameButtonId.Map_Dance:
					mInvitationController.InvitationParentObject = button.gameObject;
					mInvitationController.onRemainingLabelFinished += OnRemainingLabelFinished;
					break;
			}
			button.onWidgetClicked += OnSpriteButtonClicked;
			button.onWidgetPressed += OnSpriteButtonPressed;
		}
		UpdateMapBuildingLockStatus();
		mInvitationController.ShowInvitationCardOrRemainTime();

		mSceneTransPlayer = mUiRootTrans.GetComponentInChildren<TallenorUITransitionPlayer>();
		if (mSceneTransPlayer != null) {
			mSceneTransPlayer.onUIAppeared += this.OnSceneTransitionAppeared;
			mSceneTransPlayer.Appear();
		}
		mFingerGestureTrans = mSceneTransPlayer.transform;
		InitFingerGesture();

		// The character root and character are activated here and deactivated again in CleanUI.
		mCharacterRootTrans.gameObject.SetActive(true);
		if (mCharacterTrans != null) {
			mCharacterTrans.gameObject.SetActive(true);
			mDressController.SetDressCharacter(mCharacterTrans, mData.CharacterRootBoneName);
			mDressController.UpdateStyleItems(false, false, true);
		}
		GameFaceController.SharedController.ChanceFaceType = GameFaceController.PlayStatus.UpDate;

		mStoreController.onStoreEvent += OnStoreProcessEvent;

		// Waits for the scene switch to end, then turns off the character animation player.
		StartCoroutine(InitMapScene());
	}

	/// <summary>
	/// Undoes InitUI's subscriptions, so buttons, the store and the invitation controller stop
	/// calling into this scene once it is torn down. base.CleanUI runs last, after the root
	/// textures are destroyed.
	/// </summary>
	protected override void CleanUI() {
		if (mUiRootTrans != null) {
			GameUISpriteIDButton[] uiSpriteIdButtons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
			foreach (GameUISpriteIDButton button in uiSpriteIdButtons) {
				button.onWidgetClicked -= OnSpriteButtonClicked;
				button.onWidgetPressed -= OnSpriteButtonPressed;
			}
		}

		if (mCharacterRootTrans != null) {
			mCharacterRootTrans.gameObject.SetActive(false);
		}
		if (mCharacterTrans != null) {
			mCharacterTrans.gameObject.SetActive(false);
		}
		mStoreController.onStoreEvent -= OnStoreProcessEvent;

		mInvitationController.onInvitationFinished -= OnInvitationFinished;
		mInvitationController.onRemainingLabelFinished -= OnRemainingLabelFinished;

		if(mBirdGO != null)
		{
			mBirdGO = null;
		}

		// Destroy the UI textures loaded by the inherited UI
		CleanUIRootTextures();

		base.CleanUI();
	}

	/// <summary>
	/// Plays the AudioSource on the WelcomeVoice object, shows the app shelf, and starts InitPopup,
	/// which later sets Play.
	/// </summary>
	protected override void PlayStart() {
		GameObject.Find ("WelcomeVoice").GetComponent<AudioSource>().Play ();
		
		base.PlayStart();
		

		// Make the app shelf show
		GamePluginManager.ShareManager.ShowMoreApps(true);
		mGameMainController.ShowOrHideAppShelf(true);

		if (mCharacterAnimationPlayer != null) {
			mCharacterAnimationPlayer.enabled = false;
		}

		StartCoroutine(InitPopup());

		// StartCoroutine runs ShowFirstGameTutorial up to its first yield, so its own
		// isFristOpenGame check sees true before the flag is cleared on the next line.
		if (mData.isFristOpenGame) {
			StartCoroutine(ShowFirstGameTutorial());
			mData.isFristOpenGame = false;
		}
	}

	/// <summary>
	/// Once the counter passes IdleTimeoutTime, IdleTimeout is set and RegisterNotification is
	/// called every frame until a click or ShowBird resets the counter. For example, with a 30 s
	/// limit, the calls start on the first frame after 30 s of no clicks.
	/// </summary>
	protected override void PlayUpdate() {
		base.PlayUpdate();
		mOperationIntervalTime += Time.deltaTime;
		if (mOperationIntervalTime > mData.IdleTimeoutTime) {
			mData.IdleTimeout = true;
			GamePluginManager.ShareManager.RegisterNotification();
		}

		CheckPhoneMessage();
	}

	/// <summary>
	/// Sets the status to None first so no input is handled during teardown. It then re-enables the
	/// character and its animation player and clears IdleTimeout.
	/// </summary>
	protected override void PlayEnd() {
		mPlayStatus = PlayStatus.None;
		mCharacterTrans.gameObject.SetActive(true);
		mCharacterAnimationPlayer.enabled = true;
		mData.IdleTimeout = false;


		// Stopping by name works because CheckPhoneMessage starts ShowBird by name. mIsShowingBird
		// is cleared by hand because the stopped coroutine never reaches its own reset.
		StopCoroutine("ShowBird");
		mIsShowingBird = false;
		GameObject birdPromptObj = GameObject.FindWithTag("BridPrompt");
		if(birdPromptObj != null)
		{
			GameBridPrompt birdPrompt = birdPromptObj.GetComponent<GameBridPrompt>();
			if(birdPrompt != null)
			{
				birdPrompt.setPrompt(false);
			}
		}

		base.PlayEnd();
	}

	/// <summary>
	/// Waits for the scene switch, then 0.3 s, then shows the Retaus popup if allowed. The status
	/// becomes Play whether or not the popup was shown.
	/// </summary>
	private IEnumerator InitPopup()
	{
		while (!mGameMainController.SceneSwitchTransitionFinished)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(0.30f);
		if (mData.canShowRateus)
		{
			mInitPopupCanShow = true;
			// NewInviation is set only when the daily present message hasn't been shown,
			// GroomDress isn't yet allowed, and isEnterThreeScene is true.
			if(!mData.nextDailyPresentMessageIsShowed && !mData.IsSceneAllowEnter(GameSceneId.GroomDress) && mData.isEnterThreeScene)
			{
				mData.NewInviation = true;
			}
			ShowRateus();
			mInitPopupCanShow = false;
		}
		mPlayStatus = PlayStatus.Play;
	}

	#region Event Handler
	/// <summary>
	/// Checks handlers in priority order: the base class, then nothing unless in Play, then the
	/// Retaus popup, then the invitation controller. Otherwise it closes any tutorial and returns
	/// to the Main scene. Returning false leaves the event unhandled.
	/// </summary>
	public override bool ProcessBackEvent() {
		if (base.ProcessBackEvent()) return true;

		if (mPlayStatus != PlayStatus.Play) {
			return false;
		}

		if(mRetausIsProcessing && mGameRetaus != null) {
			mGameRetaus.ProcessBackEvent();
			return true;
		}

		if (mInvitationController != null && mInvitationController.ProcessBackEvent()) {
			return true;
		}

		if (mFirstGameTutorialIsProcessing)
		{
			HideFirstGameTutorial();
		}

		EnterGameScene(GameSceneId.Main);
		return true;
	}

	/// <summary>
	/// Projects the panel's bounds corners, taken around its centre position, to screen space to
	/// get its on-screen size in pixels.
	/// </summary>
	private void InitFingerGesture() {
		Camera renderCamera = NGUITools.FindCameraForLayer(mFingerGestureTrans.gameObject.layer);
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(mFingerGestureTrans);
		Vector3 minPos = new Vector3(mFingerGestureTrans.position.x - bounds.size.x / 2, mFingerGestureTrans.position.y - bounds.size.y / 2, 0);
		Vector3 minScreenPos = renderCamera.WorldToScreenPoint(minPos);
		Vector3 maxPos = new Vector3(mFingerGestureTrans.position.x + bounds.size.x / 2, mFingerGestureTrans.position.y + bounds.size.y / 2, 0);
		Vector3 maxScreenPos = renderCamera.WorldToScreenPoint(maxPos);
		mLimitWidth = maxScreenPos.x - minScreenPos.x;
		mLimitHeight = maxScreenPos.y - minScreenPos.y;

		mClampScaleX = Screen.width / mLimitWidth;
		mClampScaleY = Screen.height / mLimitHeight;
	}

	/// <summary>
	/// A locked button has all its sprites tinted 0.61 grey and its frame animation stopped;
	/// unlocking restores white and the animation. The button needs a GameUIMapFrameAnimManager
	/// child.
	/// </summary>
	private void ShowLockFlag(GameUISpriteIDButton pButton, bool pShow) {
		if (pShow) {
			UISprite[] sprites = pButton.GetComponentsInChildren<UISprite>();
			for (int i = 0; i < sprites.Length; i++) {
				sprites[i].color = new Color(0.61f, 0.61f, 0.61f);
			}
			pButton.transform.GetComponentInChildren<GameUIMapFrameAnimManager>().enabled = false;
		} else {
			UISprite[] sprites = pButton.GetComponentsInChildren<UISprite>();
			for (int i = 0; i < sprites.Length; i++) {
				sprites[i].color = new Color(1.00f, 1.00f, 1.00f);
			}
			pButton.transform.GetComponentInChildren<GameUIMapFrameAnimManager>().enabled = true;
		}
	}

	/// <summary>
	/// Screen position from the previous gesture frame, shared by drag and pinch to compute
	/// per-frame offsets.
	/// </summary>
	private Vector3 mHitPointPos;
	private bool mFirstGameTutorialIsProcessing = false;
	private GameButtonId mTutorialClickedButtonId = GameButtonId.None;
	bool mIsShowingBird = false;
	/// <summary>
	/// mFirstInvitationShowed is set when ShowBird hides the bird for a first invitation. The next
	/// Invitation_Close moves it to mFirstInvitationRemindTagWaiting, and a second close clears
	/// that flag.
	/// </summary>
	bool mFirstInvitationShowed = false;
	bool mFirstInvitationRemindTagWaiting = false;
	/// <summary>
	/// The idle counter is reset before the status check, so even a click that is ignored counts as
	/// activity. AllowUITouch separately requires Play.
	/// </summary>
	protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton) {
		bool processed = true;
		mOperationIntervalTime = 0;

		if (mPlayStatus == PlayStatus.None || mPlayStatus == PlayStatus.Animationing) {
			return false;
		}

		switch (pButton.ButtonId) {
			case GameButtonId.Map_Dressup01:
				// The Vector3 is the zoom scale TransitionEnterScene animates to; it is 2.0 to 3.0
				// depending on the building.
				StartCoroutine(TransitionEnterScene(GameSceneId.Dress01, pButton, Vector3.one * 2.0f));
				break;
			case GameButtonId.Map_Dance:
				StartCoroutine(TransitionEnterScene(GameSceneId.GroomDress, pButton, Vector3.one * 2.0f));
				break;
			case GameButtonId.Map_Role:
				StartCoroutine(TransitionEnterScene(GameSceneId.Role, pButton, Vector3.one * 2.0f));
				break;
			case GameButtonId.Map_SPA:
				StartCoroutine(TransitionEnterScene(GameSceneId.Spa, pButton, Vector3.one * 2.5f));
				break;
			case GameButtonId.Map_Makeup:
				StartCoroutine(TransitionEnterScene(GameSceneId.Makeup, pButton, Vector3.one * 3.0f));
				break;
			case GameButtonId.Map_Dressup:
				StartCoroutine(TransitionEnterScene(GameSceneId.Dress, pButton, Vector3.one * 2.0f));
				break;
			case GameButtonId.Map_Store:
				StartCoroutine(mStoreController.UpdateProductInfosAndEnterStore(true));
				break;
			case GameButtonId.Map_Photo:
				StartCoroutine(TransitionEnterScene(GameSceneId.Photo, pButton, Vector3.one * 3.0f));
				break;

			case GameButtonId.Main_Close:
				Debug.Log("######################### Close Game");
				Application.Quit();
				break;
			case GameButtonId.Main_Left:
				Debug.Log("######################### Main_Left ");
				// For example, if first sits at world x 98.0, then 98.0 + 0.8593 = 98.86 ≤
				// 99.11198, so the grid steps 330 local units right with y forced to -22.
				// Otherwise the grid snaps to world x 101.1953.
				if(grid == null)
				{
					grid = GameObject.Find ("Grid");
				}
				if (first == null) {
					first = GameObject.Find("UI - Sprite Button (Dressup)");
				}
				Vector3 firstPos = first.transform.position;
				if (firstPos.x + 0.8593f <= 99.11198f)
				{
					grid.transform.localPosition = new Vector3(grid.transform.localPosition.x + 330, -22, 0);
				}
				else
				{
					grid.transform.position = new Vector3(101.1953f, grid.transform.position.y, grid.transform.position.z);
				}
				break;

			case GameButtonId.Main_Right:
				Debug.Log("######################### Main_Right");
				if(grid == null)
				{
					grid = GameObject.Find ("Grid");
				}
				if (last == null) {
					last = GameObject.Find("UI - Sprite Button (Photo)");
				}
				// Mirror of Main_Left: if last's x minus 0.8594 is still ≥ 100.7005 the grid steps
				// 330 left, otherwise it snaps to world x 98.61719.
				Vector3 lastPos = last.transform.position;
				if (lastPos.x - 0.8594f >= 100.7005f)
				{
					grid.transform.localPosition = new Vector3(grid.transform.localPosition.x - 330, -22, 0);
				}
				else
				{
					grid.transform.position = new Vector3(98.61719f, grid.transform.position.y, grid.transform.position.z);
				}
				break;
				
			case GameButtonId.Main_ForParents:
				// The page opens only after the parental gate passes, but the click is counted for
				// analytics at once, whatever the gate result.
				StartCoroutine(VerifyParentalGateAndProcessAction(GamePluginManager.ShareManager.ShowForParents));
				TallenorAdRewardController.SharedController.ActivitiesNumberCount("Map", new Dictionary<string, string>{{"Clicks", "For_Parents"}});
				break;

			case GameButtonId.Main_TermsOfUse:
				StartCoroutine(VerifyParentalGateAndProcessAction(GamePluginManager.ShareManager.ShowTermsOfUse));
				TallenorAdRewardController.SharedController.ActivitiesNumberCount("Map", new Dictionary<string, string>{{"Clicks", "Terms_Of_Use"}});
				break;
				
			// Returns true with no action, so the base class never sees this button.
			case GameButtonId.Map_PhoneNews:
				break;

			case GameButtonId.Map_PetHouse:
				StartCoroutine(TransitionEnterScene (GameSceneId.PetHouse, pButton, Vector3.one * 2.4f));
				break;
			case GameButtonId.Map_PlayerChoose:
				EnterGameScene(GameSceneId.PlayerChoose);
				break;
			default:
				processed = base.ProcessButtonClick(pButton);
				break;
		}

		return processed;
	}

	/// <summary>
	/// While a first-invitation reminder is pending, entering any scene other than GroomDress marks
	/// FirstInvitationRemaind.
	/// </summary>
	protected override void EnterGameScene(GameSceneId pSceneId) {
		
		if (pSceneId != GameSceneId.GroomDress && mFirstInvitationRemindTagWaiting) {
			mData.FirstInvitationRemaind = true;
		}

		base.EnterGameScene(pSceneId);
	}

	/// <summary>
	/// Animates only when MapSceneAllowGesture is true; otherwise it enters the scene at once. The
	/// target is the button's local position times -targetScale, which brings the building towards
	/// the centre. For example, a button at (200, -100) with scale 2 gives (-400, 200), and y stays
	/// 200 inside ±384.
	/// </summary>
	private IEnumerator TransitionEnterScene(GameSceneId pEnterSceneId, IGameUIButtonIdentifier pButton, Vector3 targetScale) {
		if (GamePluginManager.ShareManager.MapSceneAllowGesture) {
			mPlayStatus = PlayStatus.Animationing;

			float targetTime = 4.0f;
			Vector3 targetPosition = Vector3.zero;
			if (pButton != null) {
				// The cast assumes every caller passes a GameUISpriteIDButton, which holds for the
				// map button clicks.
				GameUISpriteIDButton uiSpriteButton = (GameUISpriteIDButton) pButton;
				targetPosition = uiSpriteButton.transform.localPosition;
				targetPosition.Scale(targetScale * -1);

				float mainAreaHeight = 768.0f;
				if (pEnterSceneId == GameSceneId.Photo || pEnterSceneId == GameSceneId.Makeup) {
					targetPosition.y = 700.0f;
				} else if (pEnterSceneId == GameSceneId.GroomDress) {
					targetPosition.y = Mathf.Clamp(targetPosition.y + 70.0f, -mainAreaHeight / 2, mainAreaHeight / 2);
				} else {
					targetPosition.y = Mathf.Clamp(targetPosition.y, -mainAreaHeight / 2, mainAreaHeight / 2);
				}
			}

			float passedTime = 0.0f;
			// t = passedTime / 4 grows each frame, and Lerp returns the target exactly once t
			// reaches 1, so the loop ends within about 4 seconds.
			while (mSceneTransPlayer.transform.localScale != targetScale) {
				passedTime += Time.deltaTime;
				Vector3 scale = Vector3.Lerp(mSceneTransPlayer.transform.localScale, targetScale, passedTime / targetTime);
				mSceneTransPlayer.transform.localScale = scale;
				Vector3 pos = Vector3.Lerp(mSceneTransPlayer.transform.localPosition, targetPosition, passedTime / targetTime);
				mSceneTransPlayer.transform.localPosition = pos;
				yield return new WaitForEndOfFrame();
			}
		}

		EnterGameScene(pEnterSceneId);
	}

	/// <summary>
	/// Ignored during None or Animationing. Otherwise each invitation button maps to a scene, and
	/// Close updates the first-invitation reminder flags.
	/// </summary>
	private void OnInvitationFinished(GameButtonId pButtonId) {
		if (mPlayStatus == PlayStatus.None || mPlayStatus == PlayStatus.Animationing) {
			return;
		}

		Debug.LogWarning("pButtonId : " + pButtonId);
		switch (pButtonId){
			case GameButtonId.Invitation_Go:
				EnterGameScene(GameSceneId.GroomDress);
				break;
			case GameButtonId.Invitation_Close:
				if(mFirstInvitationShowed)
				{
					mFirstInvitationShowed = false;
					mFirstInvitationRemindTagWaiting = true;
				}
				else if(mFirstInvitationRemindTagWaiting)
				{
					mFirstInvitationRemindTagWaiting = false;
				}
				break;
			case GameButtonId.Invitation_Dressup:
				EnterGameScene(GameSceneId.Dress);
				break;
			case GameButtonId.Invitation_Makeup:
				EnterGameScene(GameSceneId.Makeup);
				break;
			case GameButtonId.Invitation_Photo:
				EnterGameScene(GameSceneId.Photo);
				break;
			case GameButtonId.Invitation_Stage:
				EnterGameScene(GameSceneId.Dress01);
				break;
			case GameButtonId.Invitation_SPA:
				EnterGameScene(GameSceneId.Spa);
				break;
			case GameButtonId.Invitation_Home:
				EnterGameScene(GameSceneId.Role);
				break;
			case GameButtonId.Invitation_Pet:
				EnterGameScene(GameSceneId.PetHouse);
				break;
		}

		mPopupFinished = true;
	}

	/// <summary>
	/// A null action returns without changing the status. If the gate is disabled, the action runs
	/// at once. Otherwise the gate coroutine reports its result through the callback, and the
	/// status goes back to Play whether or not it passed.
	/// </summary>
	private IEnumerator VerifyParentalGateAndProcessAction(System.Action pAction) {
		if (pAction == null) {
			yield break;
		}
		
		mPlayStatus = PlayStatus.VerifyParentalGate;
		
		bool isVerifyed = !GamePluginManager.ShareManager.IsParentalGateEnabled;
		if (!isVerifyed) {
			yield return StartCoroutine(GamePluginManager.ShareManager.ShowParentalGate(delegate(bool pIsverified) {
				isVerifyed = pIsverified;
			}));
		}
		if (isVerifyed) {
			pAction();	
		}
		mPlayStatus = PlayStatus.Play;
	}
	#endregion

	#region touch
	/// <summary>
	/// UI touches need Play, no popup being shown, an inactive screen mask collider, no first
	/// invitation pending, no bird being hidden, and the base class's permission.
	/// </summary>
	protected override bool AllowUITouch {
		get {
			return mPlayStatus == PlayStatus.Play && !mInitPopupCanShow && !GameMainController.SharedController.MainScreenMask.ColliderEnabled && !mData.FirstInvitation && !mIsHideingBird
				&& base.AllowUITouch;
		}
	}

	private void OnSceneTransitionAppeared(TallenorUITransitionPlayer pPanel) {

	}

	private bool SceneIsIdling {
		get {
			return mPlayStatus == PlayStatus.Play && !mStoreController.StoreProductInfoIsUpdating && (mInvitationController == null || !mInvitationController.DailyPresentIsProcessing);
		}
	}
	#endregion

	#region gesture
	/// <summary>
	/// Enables tap, drag and pinch on top of the base gesture types.
	/// </summary>
	protected override void InitSceneGestureTypes() {
		base.InitSceneGestureTypes();

		mValidGestureTypes |= TallenorGestureType.Tap | TallenorGestureType.Drag | TallenorGestureType.Pinch;
	}

	protected override bool AllowSceneTouch {
		get {
			return mPlayStatus == PlayStatus.Play && !mInitPopupCanShow && !GameMainController.SharedController.MainScreenMask.ColliderEnabled && !mData.FirstInvitation && !mIsHideingBird
				&& base.AllowSceneTouch;
		}
	}

	/// <summary>
	/// Casts a line through the tapped screen point from 100 units before to 100 units behind it. A
	/// hit on the bird's collider clears the first-touch flag in memory and in PlayerPrefs, hides
	/// the prompt, and hides the bird. It returns false so the tap is never consumed here.
	/// </summary>
	protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture) {
		Debug.LogWarning ("ProcessSceneTapAfterBase 1");
		if (base.ProcessSceneTapAfterBase(pTapGesture)) {
			return true;
		}
		Debug.LogWarning ("ProcessSceneTapAfterBase 2");
		if (mBirdGO != null) {
			Camera renderCamera = NGUITools.FindCameraForLayer(mBirdGO.layer);

			Vector3 posPress = renderCamera.ScreenToWorldPoint(pTapGesture.Position);
			posPress.z = posPress.z - 100;
			Vector3 posClick = renderCamera.ScreenToWorldPoint(pTapGesture.Position);
			posClick.z = posClick.z + 100;
			//获取点击的屏幕点坐标对应的世界坐标在NGUI下的长度

			RaycastHit hit;
			if (Physics.Linecast(posPress, posClick, out hit))
			{
				if (hit.transform != null && hit.transform.gameObject == mBirdGO)
				{
					//作出反应
					Debug.LogWarning("tap brid");
					if(mData.isFristTouchBrid)
					{
						mData.isFristTouchBrid = false;
						PlayerPrefs.SetInt("isFristTouchBrid",0);
						GameBridPrompt birdPrompt = GameObject.FindWithTag("BridPrompt").GetComponent<GameBridPrompt>();
						birdPrompt.setPrompt(false);
					}
					StartCoroutine(HideBird());
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Drags are consumed even when map gestures are off or a popup is showing. The panel moves by
	/// the pixel offset since the previous frame at its current scale.
	/// </summary>
	protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture) {
		if (base.ProcessSceneDragAfterBase(pDragGesture)) {
			return true;
		}

		if (!GamePluginManager.ShareManager.MapSceneAllowGesture) {
			return true;
		}

		if (mGameMainController.ScreenPopupIsShowing) {
			return true;
		}

		switch (pDragGesture.Phase) {
			case ContinuousGesturePhase.Started:
				mHitPointPos = pDragGesture.Position;
				break;

			case ContinuousGesturePhase.Updated:
				Vector3 newHitPointPos = pDragGesture.Position;
				Vector3 offset = newHitPointPos - mHitPointPos;
				mHitPointPos = newHitPointPos;
				UpdateFingerGestureTransform(offset, mFingerGestureTrans.localScale.x);
				break;

			case ContinuousGesturePhase.Ended:
				mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Drag);
				break;
		}

		return true;
	}

	protected override bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture) {
		if (base.ProcessScenePinchAfterBase(pPinchGesture)) {
			return true;
		}

		if (!GamePluginManager.ShareManager.MapSceneAllowGesture) {
			return true;
		}

		switch (pPinchGesture.Phase) {
			case ContinuousGesturePhase.Started:
				mHitPointPos = pPinchGesture.Position;
				break;

			case ContinuousGesturePhase.Updated:
				// A pinch Delta of 50 multiplies the scale by 1 + 50 × 0.002 = 1.1, and the result
				// is kept within 0.5 to 2.0.
				float newScale = Mathf.Clamp(mFingerGestureTrans.localScale.x * (1 + pPinchGesture.Delta * 0.002f), 0.5f, 2.0f);
				Vector3 newHitPointPos = pPinchGesture.Position;
				Vector3 offset = newHitPointPos - mHitPointPos;
				mHitPointPos = newHitPointPos;
				UpdateFingerGestureTransform(offset * newScale, newScale);
				break;

			case ContinuousGesturePhase.Ended:
				mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Pinch);
				break;
		}

		return true;
	}

	/// <summary>
	/// Uses the larger of the requested scale and the clamp scales, so the panel never shrinks
	/// below the screen. The panel centre is then kept where its edges still cover the screen. For
	/// example, with 1366 px width and a 1024 px screen at scale 1, x stays within 512 ± 171.
	/// </summary>
	private void UpdateFingerGestureTransform(Vector3 pOffset, float pScale) {
		Camera renderCamera = NGUITools.FindCameraForLayer(mFingerGestureTrans.gameObject.layer);
		float scale = Mathf.Max(pScale, mClampScaleX, mClampScaleY);
		float extendedWidth = mLimitWidth * scale;
		float extendedHeight = mLimitHeight * scale;
		Vector3 leftDownLimitPos = new Vector3(Screen.width / 2 - (extendedWidth - Screen.width) / 2f, Screen.height / 2 - (extendedHeight - Screen.height) / 2f, 0);
		Vector3 rightUpLimitPos = new Vector3(Screen.width / 2 + (extendedWidth - Screen.width) / 2, Screen.height / 2 + (extendedHeight - Screen.height) / 2, 0);

		Vector3 screenPos = renderCamera.WorldToScreenPoint(mFingerGestureTrans.position) + pOffset;
		screenPos.x = Mathf.Clamp(screenPos.x, leftDownLimitPos.x, rightUpLimitPos.x);
		screenPos.y = Mathf.Clamp(screenPos.y, leftDownLimitPos.y, rightUpLimitPos.y);

		mFingerGestureTrans.localScale = Vector3.one * scale;
		mFingerGestureTrans.position = renderCamera.ScreenToWorldPoint(screenPos);
	}
	#endregion

	/// <summary>
	/// Stops game time while the app lacks focus and resumes at normal speed when focus returns.
	/// </summary>
	private void OnApplicationFocus(bool hasFocus)
	{
		Debug.Log ("OnApplicationFocus " + hasFocus);
		if (hasFocus) {
			Time.timeScale = 1;
		} else {
			Time.timeScale = 0;
		}
	}

	#region Store Event Handler
	/// <summary>
	/// A purchase or restore can unlock scenes, so the lock flags and the invitation remaining-time
	/// label are refreshed.
	/// </summary>
	private void OnStoreProcessEvent(GameStoreController.EventState pState) {
		if (pState == GameStoreController.EventState.BuySuccessful || pState == GameStoreController.EventState.Restored) {
			UpdateMapBuildingLockStatus();
			mInvitationController.UpdateRemainingTimeLabelStatus();
		}
	}

	/// <summary>
	/// Reuses the purchase path to refresh locks and labels after prices update.
	/// </summary>
	public override void UpdateStoreProductItemPriceLabels() {
		base.UpdateStoreProductItemPriceLabels();
		OnStoreProcessEvent(GameStoreController.EventState.BuySuccessful);
	}

	/// <summary>
	/// Dressup01, Dance, SPA and Photo follow IsSceneAllowEnter. Makeup, Dressup and Store are
	/// always unlocked. Other buttons keep their current look.
	/// </summary>
	private void UpdateMapBuildingLockStatus() {
		GameUISpriteIDButton[] uiSpriteIdButtons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach (GameUISpriteIDButton button in uiSpriteIdButtons) {
			switch (button.buttonId) {
				case GameButtonId.Map_Dressup01:
					bool dress01IsAllow = GameData.SharedData.IsSceneAllowEnter(GameSceneId.Dress01);
					ShowLockFlag(button, !dress01IsAllow);
					break;
				case GameButtonId.Map_Dance:
					bool groomDressIsAllow = GameData.SharedData.IsSceneAllowEnter(GameSceneId.GroomDress);
					ShowLockFlag(button, !groomDressIsAllow);
					break;
				case GameButtonId.Map_SPA:
					bool spaIsAllow = GameData.SharedData.IsSceneAllowEnter(GameSceneId.Spa);
					ShowLockFlag(button, !spaIsAllow);
					break;
				case GameButtonId.Map_Makeup:
				case GameButtonId.Map_Dressup:
				case GameButtonId.Map_Store:
					ShowLockFlag(button, false);
					break;
				case GameButtonId.Map_Photo:
					bool photoIsAllow = GameData.SharedData.IsSceneAllowEnter(GameSceneId.Photo);
					ShowLockFlag(button, !photoIsAllow);
					break;
			}
		}
	}
	#endregion

	private void OnRemainingLabelFinished() {
		UpdateMapBuildingLockStatus();
	}

	/// <summary>
	/// Re-entry is ignored while a tutorial is running. The tutorial prefab goes under the screen
	/// root, and on first open only one of its two buttons stays visible, depending on
	/// IsSelectedBride. A dark mask is faded in, then the coroutine polls until a tutorial click or
	/// HideFirstGameTutorial clears the flag. After that it restores the mask, destroys the
	/// tutorial and acts on the clicked button.
	/// </summary>
	private IEnumerator ShowFirstGameTutorial() {
		if (mFirstGameTutorialIsProcessing)
		{
			yield break;
		}

		mFirstGameTutorialIsProcessing = true;
		
		GameObject selectFaceButton = null;
		GameObject phoneNewsButton = null;
		GameObject tutorialObj = TallenorGlobalDefs.AddChild(mGameMainController.ScreenRootTrans.gameObject, firstGameTutorialPrefab);
		GameUISpriteIDButton[] buttons = tutorialObj.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach (GameUISpriteIDButton button in buttons)
		{
			if(button.buttonId == GameButtonId.Map_Tutorial_SelectRole)
			{
				selectFaceButton = button.gameObject;
			}
			else if(button.buttonId == GameButtonId.Map_Tutorial_PhoneNews)
			{
				phoneNewsButton = button.gameObject;
			}

			button.onWidgetClicked += OnTutorialButtonClicked;
			button.onWidgetPressed += OnTutorialButtonPressed;
			UIPlaySound buttonPlaySound = button.GetComponent<UIPlaySound>();
			if (buttonPlaySound != null)
			{
				buttonPlaySound.enabled = mMainController.MusicIsOn;
			}
		}
		if (mData.isFristOpenGame) {
			if (!mData.IsSelectedBride) {
				phoneNewsButton.SetActive(false);
			} else {
				selectFaceButton.SetActive(false);
			}
		}

		mGameMainController.MainScreenMask.ColliderEnabled = true;
		// The mask's position is saved and moved to z 0.01 while the tutorial shows, then put back
		// afterwards.
		Vector3 savedScreenMaskPos = mGameMainController.MainScreenMask.transform.localPosition;
		mGameMainController.MainScreenMask.transform.localPosition = new Vector3(0, 0, 0.01f);
		mGameMainController.ScreenFadeMask(new Color(0.0f, 0.0f, 0.0f, 0.5f), 0.3f);
		while (mFirstGameTutorialIsProcessing)
		{
			yield return new WaitForEndOfFrame();
		}
		
		mGameMainController.ScreenFadeMask(Color.clear, 0.3f);
		mGameMainController.ScreenPopupIsShowing = false;
		mGameMainController.MainScreenMask.ColliderEnabled = false;
		mGameMainController.MainScreenMask.transform.localPosition = savedScreenMaskPos;
		Object.Destroy(tutorialObj);
		tutorialObj = null;

		switch (mTutorialClickedButtonId)
		{
			case GameButtonId.Map_Tutorial_SelectRole:
				EnterGameScene(GameSceneId.PlayerChoose);
				break;
			case GameButtonId.Map_Tutorial_PhoneNews:
				UpdateMapBuildingLockStatus();
				break;
		}
	}

	private void HideFirstGameTutorial()
	{
		mFirstGameTutorialIsProcessing = false;
	}

	/// <summary>
	/// Either tutorial button ends the polling loop in ShowFirstGameTutorial and records which one
	/// was chosen.
	/// </summary>
	private void OnTutorialButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
	{
		IGameUIButtonIdentifier buttonIdentifier = (IGameUIButtonIdentifier) pButton;

		switch (buttonIdentifier.ButtonId)
		{
			case GameButtonId.Map_Tutorial_SelectRole:
				mFirstGameTutorialIsProcessing = false;
				mTutorialClickedButtonId = buttonIdentifier.ButtonId;
				break;
			case GameButtonId.Map_Tutorial_PhoneNews:
				mFirstGameTutorialIsProcessing = false;
				mTutorialClickedButtonId = buttonIdentifier.ButtonId;
				break;
		}
	}

	private void OnTutorialButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown)
	{
		pButton.Pressed = pIsDown;
	}

	#region Rateus Processing
	/// <summary>
	/// Clears the Retaus limit data, then instantiates the common_retaus resource. The processing
	/// flag is set only if the instantiated object is a GameObject.
	/// </summary>
	private void ShowRateus()
	{
		mData.ClearRateusLimitData();
		
		GameObject rateusObj = Object.Instantiate(Resources.Load("common_retaus")) as GameObject;
		if (rateusObj != null) {
			mGameRetaus = rateusObj.GetComponent<GameRetaus>();
			mGameRetaus.onRetausProcessFinished += OnRetausProcessFinished;
			mRetausIsProcessing = true;
		}
	}

	private void OnRetausProcessFinished() {
		mRetausIsProcessing = false;
	}
	#endregion

	#region bird and mail
	/// <summary>
	/// FinishedInviation is read before and after HasNewMessage, so lock flags are refreshed only
	/// when that call changed it from false to true. Works only in Play.
	/// </summary>
	public void CheckPhoneMessage()
	{
		if (mPlayStatus != PlayStatus.Play)
		{
			return;
		}
		bool invitationWasFinished = mData.FinishedInviation;
		if (mData.HasNewMessage ()) {
			if(!invitationWasFinished && mData.FinishedInviation) {
			UpdateMapBuildingLockStatus();
			}
			StartCoroutine("ShowBird");
		}
	}

	/// <summary>
	/// Guarded against overlap and resets the idle counter. The bird is created once and kept as
	/// its collider's object, and one frame is allowed for it to set up before the in-animation
	/// starts. On a first invitation it waits 2 s and hides itself; otherwise the first-touch
	/// prompt may show.
	/// </summary>
	IEnumerator ShowBird()
	{
		if(mIsShowingBird)
		{
			yield break;
		}

		mIsShowingBird = true;

		mOperationIntervalTime = 0;

		// The bird brings the message: it flies in and stands on the map until it is tapped.
		if (mBirdGO == null) {
			mBirdGO = TallenorGlobalDefs.AddChild(mUiRootTrans.gameObject, birdAndMail).GetComponentInChildren<CapsuleCollider>(true).gameObject;
			yield return null;
		}
		StartCoroutine(GameMailController.ShareController.PlayInAnim());

		if(mData.FirstInvitation)
		{
			yield return new WaitForSeconds(2);
		}

		if(mFirstInvitationRemindTagWaiting && mData.IdleTimeout)
		{
			mData.FirstInvitationRemaind = true;
		}

		if(mData.FirstInvitation)
		{
			mFirstInvitationShowed = true;
			yield return StartCoroutine(HideBird());
		}else{
			if(mData.isFristTouchBrid)
			{
				GameBridPrompt birdPrompt = GameObject.FindWithTag("BridPrompt").GetComponent<GameBridPrompt>();
				birdPrompt.setPrompt(true);
			}
		}
		mIsShowingBird = false;
	}

	bool mIsHideingBird = false;
	/// <summary>
	/// Plays the 2.2 sound when music is on, starts the mail out-animation and hands the message to
	/// the invitation controller. No step inside yields, so it all runs within the StartCoroutine
	/// call.
	/// </summary>
	IEnumerator HideBird()
	{
		Debug.LogWarning ("mIsHideingBird 1 : "  + mIsHideingBird);
		if (mIsHideingBird) {
			yield break;
		}
		Debug.LogWarning ("mIsHideingBird 2 : "  + mIsHideingBird);
		if (mGameMainController.MusicIsOn) {
			NGUITools.PlaySound((AudioClip) Resources.Load("2.2", typeof(AudioClip)));
		}
		mIsHideingBird = true;
		StartCoroutine(GameMailController.ShareController.PlayOutAnim());
		mInvitationController.ShowMessage();
		mIsHideingBird = false;
	}
	#endregion

	/// <summary>
	/// Keeps the character animation player running through the scene switch and turns it off once
	/// the switch finishes.
	/// </summary>
	private IEnumerator InitMapScene() {
		while ( !mGameMainController.SceneSwitchTransitionFinished ) {
			yield return new WaitForEndOfFrame();
		}
		mCharacterAnimationPlayer.enabled = false;
	}
	#endregion
}
