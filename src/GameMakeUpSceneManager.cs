/*
 * Runs the makeup scene of a dress-up game. The player picks a category, then either taps an icon
 * to put a style item on or off, or drags a brush tool from an icon to paint makeup onto the
 * character's face. A private PlayStatus value is the control point. Clicks and state changes move
 * it to a "prepare" state. PlayUpdate polls the dress controller and the icon panel transition
 * until they are ready, then applies the change and returns to DressPlay, the only state in which
 * scene and UI touches are accepted. Each category the player uses sets a flag in GameData's
 * option-result dictionaries, and CleanContent turns those flags into the scene score. Init/Clean
 * pairs for content, UI and background set up and release the character, the UI buttons, event
 * handlers and loaded textures.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RenreRia.SceneManagement;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;

public class GameMakeUpSceneManager : GameSceneManagerBase
{
	/// <summary>
	/// Only ever set to false in the code here; the clear-item handler resets it.
	/// </summary>
	private bool mMakeUpMode = false;
	
	/// <summary>
	/// Drives PlayUpdate's polling and gates AllowSceneTouch/AllowUITouch. Only DressPlay accepts
	/// input.
	/// </summary>
	private PlayStatus mPlayStatus = PlayStatus.None;
	private GameData mData;
	private TallenorDressController mDressController;
	private TallenorDressAssetManager mDressAssetManager;
	
	public string needMatchedUIAtlasResourceName = "uiatlas_common";
	private UIAtlas mNeedMatchedUIAtlas;
	
	public string backgroundResourceName;
	private UITexture mBackground;
	
	public GameObject uiCategoryButtonObjectPrefab;
	/// <summary>
	/// Scrollable panel holding one button per available makeup category, found by tag in InitUI.
	/// </summary>
	private UIPanel mUiDressCategoryPanel;
	private GameUIDressCategoryFrameSpriteButton mCurrSelectedCategoryButton;
	/// <summary>
	/// Set by UpdateDressPanel. When true, the next DressIconPrepare pass rebuilds the category
	/// buttons as well as the icons.
	/// </summary>
	private bool mUICategoryPanelShouldUpdated = false;
	
	public GameObject uiIconItemObjectPrefab_eyebrows_shap;
	public GameObject uiIconItemObjectPrefab_eyelash;
	public GameObject uiIconItemObjectPrefab_eyeline;
	public GameObject uiIconItemObjectPrefab_eyeshadow;
	public GameObject uiIconItemObjectPrefab_lip_gloss;
	public GameObject uiIconItemObjectPrefab_lipstick;
	public GameObject uiIconItemObjectPrefab_painting;
	public GameObject uiIconItemObjectPrefab_pupil;
	public GameObject uiIconItemObjectPrefab_rouge;
	public GameObject uiIconClearItemObjectPrefab;
	/// <summary>
	/// Resting y of the category panel. Each category rebuild restores it, so the list starts
	/// scrolled to the top.
	/// </summary>
	private float mUiDressCategoryPanelOriginPosY;
	private TallenorUITransitionPlayer mUiDressIconTransition;
	private UIPanel mUiDressIconPanel;
	private Vector3 mHitPointPos = new Vector3(0f, -3.2f, 0f);
	private Vector3 mHitPointOffset = Vector3.zero;
	/// <summary>
	/// True while a FocusSceneContent coroutine is animating the character. It blocks scene
	/// touches, and a newer focus request waits on it.
	/// </summary>
	private bool mContentIsFocusing = false;
	/// <summary>
	/// Set by a second FocusSceneContent call so the running one stops at its next frame and hands
	/// over.
	/// </summary>
	private bool mContentFocusForceStop = false;
	
	/// <summary>
	/// Icon grid row height per category name. SwitchUiDressIconButtons reads it for the grid and
	/// the collider heights, and the icon panel transitions offset by it. A category reaching those
	/// paths without an entry here makes the dictionary lookup throw.
	/// </summary>
	private Dictionary<string, float> mCategoryUiGridCellHeight = new Dictionary<string, float>();
	/// <summary>
	/// Icon panel x offset per category; only the x component is applied. The same missing-key rule
	/// as the height table holds.
	/// </summary>
	private Dictionary<string, Vector3> mCategoryUiPanelSpringPosition = new Dictionary<string, Vector3>();
	
	/// <summary>
	/// Index into GameData.DressCategoryStepOrders. -1 means no step is active: before PlayStart
	/// and after PlayEnd.
	/// </summary>
	private int mCurrDressUICategoryStepIndex = -1;
	/// <summary>
	/// Per-step cache of the categories and icons the step may show, filled lazily by
	/// InitUICategoryStepData.
	/// </summary>
	private GameDressUICategoryStepData[] mDressUICategoryStepDatas;
	private TallenorUIDressCategoryData mCurrUICategoryData;
	
	private TallenorUITransitionPlayer mMakeUpBGPanelTransition;
	/// <summary>
	/// Renderers for GameData.makeupHideCategorys that InitContent switched off. CleanContent
	/// switches them back on.
	/// </summary>
	List<SkinnedMeshRenderer> mHideCategorys = new List<SkinnedMeshRenderer> ();
	MeshCollider mMeshCollider = null;
	GameScoreManager mGameScore = null;
	
	public GameObject unlockEffectPrefab;
	
	private UITexture mLeftBgTexture;
	private UITexture mRightBgTexture;
	
	private GameMakeupController mMakeupController;
	private float mUiDressIconPanelOriginPosX;
	private GameObject mPlayerDoll;
	private bool mUiDraging;
	private float mDeltaMoveY;
	/// <summary>
	/// Currently selected icon for categories that are dressed, not painted.
	/// </summary>
	private TallenorDressStyleCategoryItemData mSelectedIconItemData;
	private GameUIDressIconSpriteButton mSelectedIconButton;
	private bool mLastIsMakeupMode;
	/// <summary>
	/// Currently selected icon for painted (makeup-allowed) categories. Its pattern texture is
	/// released in CleanUsingAssets.
	/// </summary>
	private TallenorDressStyleCategoryItemData mMakeupModeIconItemData;
	private GameUIDressIconSpriteButton mMakeupModeIconButton;
	/// <summary>
	/// Face morph percentages captured once per scene instance by ResetEyelashAndEyeMorph. Later
	/// calls reuse the cached values.
	/// </summary>
	private float[] mFaceMegaMorphVal;
	private GameUIDressIconSpriteButton mLastIconItem;
	
	/// <summary>
	/// Binds the shared controllers, shows the character and readies the score dictionaries.
	/// Painted categories restart at false on every entry. Dressed categories are only added when
	/// missing, so an earlier true survives. For example, a lipstick flag left true by a previous
	/// visit becomes false again, while an eyelash flag stays true. The two per-category layout
	/// tables are then filled.
	/// </summary>
	protected override void Init ()
	{
		base.Init ();
		
		mDressController = TallenorDressController.SharedController;
		mDressAssetManager = TallenorDressAssetManager.SharedManager;
		mData = GameData.SharedData;
		mMakeupController = GameMakeupController.SharedController;
		// Set  boy character visible--
		mCharacterRootTrans.gameObject.SetActive(true);
		mCharacterTrans.gameObject.SetActive (true);
		
		
		// Init makeup common data.
		if (mData.makeupMakeOptionResult == null)
		{
			mData.makeupMakeOptionResult = new Dictionary<string, bool>();
		}
		if (mData.makeupDressOptionResult == null)
		{
			mData.makeupDressOptionResult = new Dictionary<string, bool>();
		}
		foreach (string tCategoryName in mData.DressStepCategoryNames(GameDressMainCategory.Makeup)) 
		{
			if (mData.DressUICategoryAllowMakeup(tCategoryName))
			{
				if (mData.makeupMakeOptionResult.ContainsKey(tCategoryName))
				{
					mData.makeupMakeOptionResult[tCategoryName] = false;
				}
				else
				{
					mData.makeupMakeOptionResult.Add(tCategoryName, false);
				}
			}
			else
			{
				if (!mData.makeupDressOptionResult.ContainsKey(tCategoryName))
				{
					mData.makeupDressOptionResult.Add(tCategoryName, false);
				}
			}
		}
		
		// The two layout tables below are filled with Add, so they must start empty on this
		// instance.
		mGameScore = GameScoreManager.SharedScore;
		
		mCategoryUiGridCellHeight.Add("eyebrow", 145f);
		mCategoryUiGridCellHeight.Add("lipstick", 98f);
		mCategoryUiGridCellHeight.Add("lip_gloss", 98f);
		mCategoryUiGridCellHeight.Add("cheek", 145f);
		mCategoryUiGridCellHeight.Add("eyeshadow", 140f);
		mCategoryUiGridCellHeight.Add("eyeliner", 140f);
		mCategoryUiGridCellHeight.Add("eyelash", 140f);
		mCategoryUiGridCellHeight.Add("eyecolor", 145f);
		mCategoryUiGridCellHeight.Add("painting", 140f);
		
		mCategoryUiPanelSpringPosition.Add("eyebrow", new Vector3(-225f, 0f, 0f));
		mCategoryUiPanelSpringPosition.Add("lipstick", new Vector3(-215f, 0f, 0f));
		mCategoryUiPanelSpringPosition.Add("lip_gloss", new Vector3(-205f, 0f, 0f));
		mCategoryUiPanelSpringPosition.Add("cheek", new Vector3(-230f, 0f, 0f));
		mCategoryUiPanelSpringPosition.Add("eyeshadow", new Vector3(-225f, 0f, 0f));
		mCategoryUiPanelSpringPosition.Add("eyeliner", new Vector3(-225f, 0f, 0f));
		mCategoryUiPanelSpringPosition.Add("eyelash", new Vector3(-225f, 0f, 0f));
		mCategoryUiPanelSpringPosition.Add("eyecolor", new Vector3(-230f, 0f, 0f));
		mCategoryUiPanelSpringPosition.Add("painting", new Vector3(-225f, 0f, 0f));
	}
	
	protected override bool IsSceneReadyForInitialization
	{
		get
		{
			// Holds scene initialization until the dress controller has finished preparing the
			// basic dress items.
			return mDressController.AllBasicDressPrepareIsReady && base.IsSceneReadyForInitialization;
		}
	}
	
	protected override void InitSceneElementTypes ()
	{
		base.InitSceneElementTypes ();
		
		mOwnedSceneElementTypes |= SceneElementType.UI
			| SceneElementType.Content
				| SceneElementType.Background;
	}
	
	protected override void InitBackgroundDistance ()
	{
		base.InitBackgroundDistance ();
		
		// Places the background closer than the base default; for example, a base distance of 15
		// becomes 10.
		mBackgroundDistance /= 1.5f;
	}
	
	protected override void InitBackground ()
	{
		base.InitBackground ();
		
		// Scales the background texture by 1.7 on x and y. The z position of 1 moves it behind the
		// character.
		mBackground = GenerateBackgroundUiTexture (
			new Vector3(1.7f, 1.7f, 1f),
			0,
			null,
			backgroundResourceName);
		mBackground.transform.localPosition = Vector3.forward * 1f;
		
	}
	
	/// <summary>
	/// Destroys the three background textures this scene may own and clears each field, so a
	/// repeated clean is harmless.
	/// </summary>
	protected override void CleanBackground ()
	{
		if (mBackground != null)
		{
			GameObject.Destroy (mBackground.gameObject);
			mBackground = null;
		}
		if (mLeftBgTexture != null)
		{
			GameObject.Destroy (mLeftBgTexture.gameObject);
			mLeftBgTexture = null;
		}
		if (mRightBgTexture != null)
		{
			GameObject.Destroy (mRightBgTexture.gameObject);
			mRightBgTexture = null;
		}
		
		base.CleanBackground ();
	}
	
	/// <summary>
	/// Prepares the character for makeup. It applies the dressed style items, stops the idle
	/// animation, points the makeup painter at the MegaMorph face object, and hides the categories
	/// that would cover the face. It then places the character root at (0.15, -3.25, 0) scaled 6
	/// and scales the "Player" doll by 10. CleanContent restores the doll to scale 1.
	/// </summary>
	protected override void InitContent ()
	{
		base.InitContent ();
		
		
		mDressController.UpdateStyleItems (false, false, true);
		mDressController.StopCharacterIdleAnimation(true);
		
		// hint boy character idle animation 
		mCharacterAnimationPlayer.enabled = false;
		
		MegaMorph megaMorph = mCharacterTrans.GetComponentInChildren<MegaMorph>();
		SkinnedMeshRenderer faceComponent = megaMorph.GetComponentInChildren<SkinnedMeshRenderer>();
		// The branch body is empty, so the material check has no effect.
		if (faceComponent.material.HasProperty("_DetailTex3"))
		{
		}
		
		mMakeupController.SetMakeupTarget(megaMorph.transform);
		
		
		// Each renderer found is remembered here so CleanContent can switch it back on. A category
		// with nothing dressed is skipped.
		mHideCategorys = new List<SkinnedMeshRenderer>();
		foreach (string category in mData.makeupHideCategorys)
		{
			SkinnedMeshRenderer skRenderer = FindCurDressedStyleMeshRenderer(category);
			if (skRenderer != null)
			{
				skRenderer.gameObject.SetActive(false);
				mHideCategorys.Add(skRenderer);

			}
		}
		
		
		mCharacterRootTrans.position = new Vector3(0.15f, -3.25f, 0f);
		mCharacterRootTrans.localScale = new Vector3(6f, 6f, 6f);
		mCharacterTrans.localPosition = Vector3.zero;
		mCharacterTrans.localEulerAngles = Vector3.zero;
		
		
		// A painting picked on an earlier visit is put back on asynchronously.
		if (mData.lastMakeupPainting != null)
		{
			StartCoroutine(addLastPainting());
		}
		
		mPlayerDoll = GameObject.FindWithTag("Player");
		mPlayerDoll.transform.localScale = Vector3.one * 10f;
	}
	
	/// <summary>
	/// Queues the remembered painting, waits frame by frame until its assets are loaded, then
	/// applies the dress update.
	/// </summary>
	IEnumerator addLastPainting()
	{
		mDressController.PrepareDesignStyleItems(mData.lastMakeupPainting);
		while (!mDressController.AllWillAddedStyleItemsIsReady)
		{
			yield return new WaitForEndOfFrame();
		}
		mDressController.UpdateStyleItems (false, false, false);

	}
	
	/// <summary>
	/// Scores the scene at 100 per category flagged true in either option dictionary. For example,
	/// lipstick and eyeshadow painted plus eyelash chosen gives 300. It then undoes InitContent's
	/// visual changes and releases the assets still held for selected icons.
	/// </summary>
	protected override void CleanContent ()
	{
		int tMakeUpScore = 0;
		foreach (KeyValuePair<string, bool> data in mData.makeupMakeOptionResult)
		{
			if (data.Value)
			{
				tMakeUpScore += 100;
			}
		}
		foreach (KeyValuePair<string, bool> data in mData.makeupDressOptionResult)
		{
			if (data.Value)
			{
				tMakeUpScore += 100;
			}
		}
		Debug.LogWarning("tMakeUpScore : " + tMakeUpScore);
		
		mGameScore.setModelWithoutItem(GameSceneNames.MakeUp, tMakeUpScore);
		
		// Null checks guard against renderers destroyed while the scene ran.
		foreach (SkinnedMeshRenderer tSKR in mHideCategorys)
		{
			if (tSKR != null)
			{
				tSKR.gameObject.SetActive(true);
			}
		}
		
		if (mCharacterTrans != null)
		{
			mCharacterTrans.gameObject.SetActive(false);
		}
		
		uiIconItemObjectPrefab_eyebrows_shap = null;
		uiIconItemObjectPrefab_eyelash = null;
		uiIconItemObjectPrefab_eyeline = null;
		uiIconItemObjectPrefab_eyeshadow = null;
		uiIconItemObjectPrefab_lip_gloss = null;
		uiIconItemObjectPrefab_lipstick = null;
		uiIconItemObjectPrefab_painting = null;
		uiIconItemObjectPrefab_pupil = null;
		uiIconItemObjectPrefab_rouge = null;
		uiIconClearItemObjectPrefab = null;

		mLastIconItem = null;
		
		if (mPlayerDoll != null)
		{
			mPlayerDoll.transform.localScale = Vector3.one;
			mPlayerDoll = null;
		}
		
		CleanUsingAssets ();
		
		base.CleanContent ();
	}
	
	/// <summary>
	/// Builds UI wiring. Sprites without an atlas get the device-matched atlas. Sprite buttons get
	/// click/press handlers, with their sounds following the music setting. The icon panel's
	/// transition player gets this scene's slide-in/out coroutines. Multi-touch on the screen UI
	/// camera is turned off and its previous value is saved. The makeup tool's drag and press
	/// events are connected. CleanUI undoes each of these registrations.
	/// </summary>
	protected override void InitUI ()
	{
		base.InitUI ();
		
		mUiRootTrans.gameObject.name = "UI Root (2D) - MakeUp";
		
		mNeedMatchedUIAtlas = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<UIAtlas> (needMatchedUIAtlasResourceName);
		var tUiRootSprites = mUiRootTrans.GetComponentsInChildren<UISprite> (true);
		if (tUiRootSprites != null && tUiRootSprites.Length > 0)
		{
			foreach (var tUiRootSprite in tUiRootSprites)
			{
				if (tUiRootSprite.atlas == null)
				{
					tUiRootSprite.atlas = mNeedMatchedUIAtlas;
				}
			}
		}
		
		GameObject tUiPanelDressCategory = GameObject.FindWithTag("UIPanel_DressCategory");
		mUiDressCategoryPanel = tUiPanelDressCategory.GetComponent<UIPanel>();
		mUiDressCategoryPanelOriginPosY = mUiDressCategoryPanel.transform.localPosition.y;
		
		GameObject tUiPanelDressIcon = GameObject.FindWithTag("UIPanel_DressIcon");
		mUiDressIconPanel = tUiPanelDressIcon.GetComponentInChildren<UIPanel>();
		
		// The transition player sits on an ancestor of the tagged object. Its appear/disappear
		// callbacks drive the PlayUpdate handshake in DressIconPrepare.
		mUiDressIconTransition = tUiPanelDressIcon.GetComponentInParent<TallenorUITransitionPlayer>();
		mUiDressIconTransition.onUIAppeared += OnDressIconPanelAppeared;
		mUiDressIconTransition.onUIDisappeared += OnDressIconPanelDisappeared;
		// These coroutine hooks replace the transition's own animation with the spring slides in
		// DressIconPanelAppear/Disappear.
		mUiDressIconTransition.appearCoroutneFunc = DressIconPanelAppear;
		mUiDressIconTransition.disappearCoroutneFunc = DressIconPanelDisappear;
		
		bool tMusicIsOn = mMainController.MusicIsOn;
		
		GameUISpriteIDButton[] tSpriteIDButtons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach (GameUISpriteIDButton tSpriteIDButton in tSpriteIDButtons)
		{
			tSpriteIDButton.onWidgetClicked += OnSpriteButtonClicked;
			tSpriteIDButton.onWidgetPressed += OnSpriteButtonPressed;
			UIPlaySound tUIPlaySound = tSpriteIDButton.GetComponent<UIPlaySound>();
			if (tUIPlaySound != null)
			{
				tUIPlaySound.enabled = tMusicIsOn;
			}
		}
		GameUISwitchSpriteIDButton[] tSwitchSpriteIDButtons = mUiRootTrans.GetComponentsInChildren<GameUISwitchSpriteIDButton>();
		foreach (GameUISwitchSpriteIDButton tSwitchSpriteIDButton in tSwitchSpriteIDButtons)
		{
			tSwitchSpriteIDButton.onWidgetClicked += OnSwitchSpriteButtonClicked;
			tSwitchSpriteIDButton.onWidgetPressed += OnSwitchSpriteButtonPressed;
			UIPlaySound tUIPlaySound = tSwitchSpriteIDButton.GetComponent<UIPlaySound>();
			if (tUIPlaySound != null)
			{
				tUIPlaySound.enabled = tMusicIsOn;
			}
		}
		
		
		mStoreController.onStoreEvent += OnMiniStoreFinished;
		
		mScreenUICamera = mGameMainController.ScreenRootTrans.GetComponent<UICamera> ();
		if (mScreenUICamera != null)
		{
			// The earlier value is kept so CleanUI can restore it.
			mScreenUICameraMultiTouch = mScreenUICamera.allowMultiTouch;
			mScreenUICamera.allowMultiTouch = false;
		}
		
		mMakeupToolController = mUiRootTrans.GetComponentInChildren<GameMakeupToolController> ();
		mMakeupToolController.onDragStart += OnStartDragItem;
		mMakeupToolController.onDragUpdate += OnUpdateDragItem;
		mMakeupToolController.onDragEnd += OnEndDragItem;
		mMakeupToolController.onPress += OnPressItem;
	}
	
	/// <summary>
	/// Releases what InitUI and the button builders created, in reverse. It unhooks the tool
	/// events, restores multi-touch, destroys icon and category buttons, unhooks the store, frees
	/// held assets and unloads the atlas texture.
	/// </summary>
	protected override void CleanUI ()
	{
		mMakeupToolController.onDragStart -= OnStartDragItem;
		mMakeupToolController.onDragUpdate -= OnUpdateDragItem;
		mMakeupToolController.onDragEnd -= OnEndDragItem;
		mMakeupToolController.onPress -= OnPressItem;
		mMakeupToolController = null;
		
		if (mScreenUICamera != null)
		{
			mScreenUICamera.allowMultiTouch = mScreenUICameraMultiTouch;
		}
		if (mUiDressIconPanel != null)
		{
			// Passing null destroys the icon buttons without building new ones, and also unloads
			// the category panel's textures.
			SwitchUiDressIconButtons(mUiDressIconPanel, null);
			mUiDressIconPanel = null;
		}
		if (mUiDressCategoryPanel != null)
		{
			// With the step index outside the step range (PlayEnd sets -1), this only destroys the
			// category buttons.
			SwitchDressUiCategoryButtons(mUiDressCategoryPanel);
			mUiDressCategoryPanel = null;
		}

		mStoreController.onStoreEvent -= OnMiniStoreFinished;
		
		CleanUsingAssets();

		if (mNeedMatchedUIAtlas != null)
		{
			var tTexture = mNeedMatchedUIAtlas.texture;
			Resources.UnloadAsset(tTexture);
		}
		if (mNeedMatchedUIAtlas != null)
		{
			mNeedMatchedUIAtlas = null;
		}
		
		
		uiCategoryButtonObjectPrefab = null;
		uiIconItemObjectPrefab_Cleaner = null;
		
		unlockEffectPrefab = null;
		
		uiIconItemObjectPrefab_eyebrows_shap = null;
		uiIconItemObjectPrefab_eyelash = null;
		uiIconItemObjectPrefab_eyeline = null;
		uiIconItemObjectPrefab_eyeshadow = null;
		uiIconItemObjectPrefab_lip_gloss = null;
		uiIconItemObjectPrefab_lipstick = null;
		uiIconItemObjectPrefab_painting = null;
		uiIconItemObjectPrefab_pupil = null;
		uiIconItemObjectPrefab_rouge = null;
		
		uiIconClearItemObjectPrefab = null;
		
		CleanUIRootTextures ();
		
		base.CleanUI ();
	}
	
	protected override bool IsSceneReadyForExit
	{
		get
		{
			return base.IsSceneReadyForExit;
		}
	}
	
	protected override void ProcessWhenSceneInited ()
	{
		base.ProcessWhenSceneInited ();
	}
	
	public override void SwitchSceneSound (bool pEnabled)
	{
		base.SwitchSceneSound (pEnabled);
	}
	
	/// <summary>
	/// Starts the music and enters the first category step. The index is forced to -1 so the
	/// increment in SwitchDressUICategoryStep lands on step 0.
	/// </summary>
	protected override void PlayStart ()
	{
		base.PlayStart ();
		
		GameMainController.SharedController.PlayBgMusic (GameData.SharedData.BgMusicResourceName (GameBgMusicType.DressupAndMakeup),
		                                                 true);
		
		mCurrDressUICategoryStepIndex = -1;
		SwitchDressUICategoryStep (true);
		
		mCharacterAnimationPlayer.enabled = true;
	}
	
	/// <summary>
	/// Polls for pending work each frame. Each prepare state waits for its own readiness condition,
	/// applies the change, and returns to DressPlay. While waiting, touches stay blocked because
	/// the status is not DressPlay.
	/// </summary>
	protected override void PlayUpdate ()
	{
		base.PlayUpdate ();
		
		switch (mPlayStatus)
		{
			case PlayStatus.DressPrepare:
				if (mDressController.AllWillAddedStyleItemsIsReady)
				{
					// Dress assets are loaded; apply them. Eye and eyelash morphs are then copied
					// from the face again after the update.
					mDressController.UpdateStyleItems (true, false, true);
					mGameMainController.RequestCleanAssets ();
					
					StartCoroutine( ResetEyelashAndEyeMorph() );
					ResumeDressPlayStatus ();
				}
				break;
			case PlayStatus.DressIconPrepare:
				// Both the icon atlases and a fully hidden icon panel are needed. Rebuilding while
				// the panel is still sliding out would show the swap.
				if (mDressController.UiCategoryIconUiAtlasesIsReady (mCurrUICategoryData) &&
				    mUiDressIconTransition.IsHided)
				{
					SwitchUiDressIconButtons (mUiDressIconPanel, mCurrUICategoryData);
					if (mUICategoryPanelShouldUpdated)
					{
						SwitchDressUiCategoryButtons (mUiDressCategoryPanel);
						mUICategoryPanelShouldUpdated = false;
					}
					mUiDressIconTransition.Appear ();
					resetCharacterPos();
					ResumeDressPlayStatus ();
				}
				break;
			case PlayStatus.DressSkinSwitch:
				if (mDressController.AllWillSwitchSkinItemsIsReady)
				{
					mDressController.UpdateDressSkin ();
					mGameMainController.RequestCleanAssets ();
					ResumeDressPlayStatus ();
				}
				break;
		}
	}
	
	void iconClick()
	{
	}
	
	/// <summary>
	/// Clears the step and category and sets status None. None stops PlayUpdate from rebuilding,
	/// and ProcessButtonClick then ignores buttons. The icon panel is then slid out.
	/// </summary>
	protected override void PlayEnd()
	{
		mCurrDressUICategoryStepIndex = -1;
		mCurrUICategoryData = null;
		mPlayStatus = PlayStatus.None;
		
		UpdateDressPanel (true);
		
		base.PlayEnd();
	}

	protected override void InitSceneGestureTypes ()
	{
		base.InitSceneGestureTypes ();
		
		mValidGestureTypes |= TallenorGestureType.Tap
			| TallenorGestureType.Drag
				| TallenorGestureType.Pinch
				| TallenorGestureType.TwoFingerDrag;
	}
	
	protected override void InitSceneGestureMaps ()
	{
		base.InitSceneGestureMaps ();
		
		// Records TwoFingerDrag as the gesture listed under Pinch in the base's inferiority map.
		mInferiorityGestureMaps.Add (TallenorGestureType.Pinch,
		                             new TallenorGestureType[]
		{
			TallenorGestureType.TwoFingerDrag
		});
	}
	
	protected override bool AllowSceneTouch
	{
		get
		{
			// Scene touches need DressPlay, no store product refresh in progress, no UI drag, and
			// no focus animation running.
			return mPlayStatus == PlayStatus.DressPlay
				&& !mStoreController.StoreProductInfoIsUpdating
				&& !mUiDraging
					&& !mContentIsFocusing
					&& base.AllowSceneTouch;
		}
	}
	
	protected override bool ProcessScenePress (FingerDownEvent pDownEvent)
	{
		return AllowSceneTouch;
	}
	protected override bool ProcessSceneTapAfterBase (TapGesture pTapGesture)
	{
		if (base.ProcessSceneTapAfterBase(pTapGesture))
		{
		}
		return true;
	}
	
	protected override bool ProcessSceneDragAfterBase (DragGesture pDragGesture)
	{
		if (base.ProcessSceneDragAfterBase(pDragGesture))
		{
			return true;
		}
		
		
		// A one-finger drag on the scene spins the character about its Y axis by half the
		// horizontal movement. For example, a 40-unit move to the right turns it by -20 degrees.
		switch (pDragGesture.Phase)
		{
			case ContinuousGesturePhase.Started:	// 开始
				// Removes any guide object without marking it done, so the guide returns the next
				// time its category opens.
				CleanSigns();
				mDeltaMoveY = pDragGesture.DeltaMove.y;
				break;
			case ContinuousGesturePhase.Updated:	// 移动
				mCharacterTrans.Rotate(0, -pDragGesture.DeltaMove.x / 2, 0);
				break;
		}
		
		return true;
	}
	
	protected override bool ProcessScenePinchAfterBase (PinchGesture pPinchGesture)
	{
		if (base.ProcessScenePinchAfterBase(pPinchGesture))
		{
		}
		return true;
	}
	
	protected override bool AllowUITouch
	{
		get
		{
			return mPlayStatus == PlayStatus.DressPlay
				&& base.AllowUITouch;
		}
	}
	
	private void onMakeUpBGPanelAppeared (TallenorUITransitionPlayer pPanel)
	{
	}
	
	private void onMakeUpBGPanelDisappeared (TallenorUITransitionPlayer pPanel)
	{
	}

	void OnDressCategoryPanelAppeared (TallenorUITransitionPlayer pPanel)
	{
		if (mUiDressIconTransition.IsHided)
		{
			mUiDressIconTransition.Appear ();
		}
	}
	
	void OnDressCategoryPanelDisappeared (TallenorUITransitionPlayer pPanel)
	{
	}
	
	/// <summary>
	/// Switches to another category's icons without rebuilding the category buttons. The random
	/// roll covers 1 to 99, so values 1 to 29 show an interstitial ad, about 29 in 99 clicks, and
	/// this happens before the touch check.
	/// </summary>
	void OnDressCategoryButtonClicked (TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem)
	{
		int ads = UnityEngine.Random.Range(1, 100);
		if (ads < 30)
			CytarenSdk.Instance.ShowInterstitial();
		
		
		if (!AllowUITouch)
		{
			return;
		}
		
		// Tapping the selected category again does nothing.
		if (pItem == mCurrSelectedCategoryButton)
		{
			return;
		}

		SwitchUICategoryButton((GameUIDressCategoryFrameSpriteButton)pItem);
		UpdateDressPanel (false);
		
		// The tool is reset and the icon-name guards are cleared, so the next drag in the new
		// category reloads its step data.
		mMakeupToolController.ResetSelfStatus ();
		mLastIconName = string.Empty;
		mLastIconItem = null;
		
		// PlayUpdate rebuilds the icons once the panel triggered by UpdateDressPanel has hidden.
		mPlayStatus = PlayStatus.DressIconPrepare;
		
	}
	
	void OnDressCategoryButtonPressed (TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem,
	                                   bool pIsDown)
	{
	}
	
	void OnDressIconPanelAppeared (TallenorUITransitionPlayer pPanel)
	{
	}
	
	void OnDressIconPanelDisappeared (TallenorUITransitionPlayer pPanel)
	{
	}
	
	/// <summary>
	/// Releases textures held for the selected painted icon. Each material's first texture is
	/// handed back to its model pack, then the pack's and the asset manager's unused data are
	/// cleaned. The makeup painter's own assets are freed as well. The painted selection is cleared
	/// afterwards, so a later call finds nothing to release.
	/// </summary>
	void CleanUsingAssets()
	{
		mSelectedIconItemData = null;
		if (mSelectedIconItemData != null)
		{
			TallenorDressModelPackBundleRefData tModelPackBundleData = mSelectedIconItemData.linkedModelPackBundleData;
			foreach (TallenorDressMaterialInfo tMaterialInfo in mSelectedIconItemData.linkedModelItemInfo.materialInfos)
			{
				tModelPackBundleData.UnuseTexture (
					tMaterialInfo.commonPropertyInfo.textures [0]);
			}
			tModelPackBundleData.CleanAllUnusedDatas ();
			mDressAssetManager.CleanAllUnusedModelDatas ();
		}
		
		if (mMakeupModeIconItemData != null)
		{
			TallenorDressModelPackBundleRefData tModelPackBundleData = mMakeupModeIconItemData.linkedModelPackBundleData;
			foreach (TallenorDressMaterialInfo tMaterialInfo in mMakeupModeIconItemData.linkedModelItemInfo.materialInfos)
			{
				tModelPackBundleData.UnuseTexture (
					tMaterialInfo.commonPropertyInfo.textures [0]);
			}
			tModelPackBundleData.CleanAllUnusedDatas ();
			mDressAssetManager.CleanAllUnusedModelDatas ();
		}
		mMakeupModeIconItemData = null;

		mMakeupController.CleanAssets();
	}
	
	/// <summary>
	/// Toggles a dressable item or switches skin. A style item is removed if worn. Otherwise its
	/// "new" flag is cleared and it is queued for adding. The status then moves to DressPrepare so
	/// PlayUpdate applies the change once assets are ready.
	/// </summary>
	void OnDressupModeIconItemClicked (GameUIDressIconSpriteButton iconItem)
	{
		if (iconItem.ItemData is TallenorDressStyleCategoryItemData)
		{
			var tItemData = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
			
			// Button names carry a "_" prefix when built unlocked; stripping it gives the style
			// item name the dress controller knows.
			string tItemName = iconItem.name;
			Debug.LogWarning("name " + tItemName);
			if (tItemName.StartsWith("_"))
			{
				tItemName = tItemName.Remove(0, 1);
			}
			
			if (mDressController.StyleItemIsDressed (tItemName))
			{
				mDressController.PrepareRemoveStyleItem (tItemName,
				                                         tItemData);
			}
			else
			{
				mDressAssetManager.DressStylePackCancelNewUnlockFlag(
					(TallenorDressStylePackInfo)tItemData.linkedIconPackBundleData.IconPackInfo,
					tItemData.StyleItemInfo.id);
				iconItem.IsNew = false;
				mDressController.PrepareAddStyleItem (tItemName,
				                                      tItemData);
			}
			mPlayStatus = PlayStatus.DressPrepare;
			
			// Only one painting is remembered; a new pick replaces it, one taken off is forgotten,
			// and the next entry into the scene puts it back on through addLastPainting.
			if (tItemData.StyleItemInfo.category == mData.GetCategoryName(GameDressSubCategory.painting))
			{
				if (mData.lastMakeupPainting == null)
				{
					mData.lastMakeupPainting = new Dictionary<string, string>();
				}
				else
				{
					mData.lastMakeupPainting.Clear();
				}
				
				// The Prepare calls above only queue, so this still reflects the state before the
				// click. A newly added painting is therefore remembered, and one being removed
				// leaves the dictionary empty.
				if (!mDressController.StyleItemIsDressed (tItemName))
				{
					mData.lastMakeupPainting.Add(mData.GetCategoryName(GameDressSubCategory.painting), tItemData.StyleItemInfo.icon);
				}
				// Painting plays the face-viewing clip; other items restart the animation player
				// instead.
				StartCoroutine(StopPlayOperationAnimation(mData.mCharacterFaceSee.AnimName));
			}
			else
			{
				mCharacterAnimationPlayer.SwitchAnimation(true);
			}
			
			SetFromMakeup();
		}
		else if (iconItem.ItemData is TallenorDressSkinCategoryItemData)
		{
			var tData = (TallenorDressSkinCategoryItemData)iconItem.ItemData;
			
			// Choosing the skin already worn is ignored and leaves the status in DressPlay.
			if (mDressController.StyleItemIsSkinned (tData.SkinItemInfo.name))
			{
				return;
			}
			
			mDressController.PrepareSwitchSkin (tData);
			mPlayStatus = PlayStatus.DressSkinSwitch;
		}
	}

	void OnMakeupModeIconItemClicked(GameUIDressIconSpriteButton iconItem)
	{
		TallenorDressStyleCategoryItemData tItemData = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
		MakeupStepType tType = mData.GetMakeupType(tItemData.StyleItemInfo.category);
		
		
	}

	

	
	/// <summary>
	/// On release of the cleaner button, the painted icon's selection mark is hidden and the tool
	/// and painter step are reset. Nothing happens on press down.
	/// </summary>
	void OnMakeupCleanerPressed(GameObject pObj, bool pIsPress)
	{
		if (!pIsPress)
		{
			if (mMakeupModeIconItemData != null)
			{
				mMakeupModeIconButton.selectTarget.gameObject.SetActive(false);
			}
			
			if (mMakeupToolController != null)
			{
				mMakeupToolController.ResetSelfStatus ();
			}
			
			if (mMakeupController != null)
			{
				mMakeupController.ResetCurrentStepType();
			}
		}
		
	}
	
	void OnDressIconItemPressed (TallenorUIWidget<TallenorUISpriteButtonData> pItem, 
	                             bool pIsDown)
	{
		if (!AllowUITouch)
		{
			return;
		}
		
		if (!mUiDressIconTransition.IsShowed)
		{
			return;
		}
		if (pItem is GameUIDressIconSpriteButton)
		{
			var tItem = (GameUIDressIconSpriteButton)pItem;
			if (pIsDown)
			{
				string tCategory = ((TallenorDressStyleItemInfo)tItem.ItemData.itemInfo).category;
			}
		}
	}
	
	string mLastName = string.Empty;
	/// <summary>
	/// Handles taps on category icons. Locked icons start the unlock flow and stop here. Painted
	/// categories only select the icon and arm the brush tool; the paint data loads later when the
	/// drag starts. Other categories go through OnDressupModeIconItemClicked to dress or undress.
	/// Every accepted tap then focuses the camera on the current category and flags that category
	/// in the score.
	/// </summary>
	void OnDressIconItemClicked (TallenorUIWidget<TallenorUISpriteButtonData> pItem)
	{
		if (!AllowUITouch)
		{
			return;
		}
		
		if (!mUiDressIconTransition.IsShowed)
		{
			return;
		}
		

		if (!CheckItemHasRemainingCount(pItem.gameObject))
		{
			return;
		}
		
		var tIconItem = (GameUIDressIconSpriteButton)pItem;
		var tItemData = (TallenorDressStyleCategoryItemData)tIconItem.ItemData;
		if (mData.DressUICategoryAllowMakeup(tItemData.StyleItemInfo.category))
		{
			mCurMakeupModeIconName = tItemData.itemInfo.icon;
			
			if (mMakeupModeIconItemData != null)
			{
				mMakeupModeIconItemData.linkedUiIconItem.Selected = false;
				mMakeupModeIconButton = null;
			}
			
			// Assets are released only when a different painted icon is picked, so tapping the
			// same icon again keeps its loaded pattern.
			bool tIsChanged = (mLastName != tIconItem.name);
			
			if (tIsChanged)
			{
				CleanUsingAssets();
				
				mLastName = tIconItem.name;
				// Clearing this forces LoadSwitchMakeupStep to reload on the next drag.
				mLastIconName = string.Empty;
			}
			
			mMakeupModeIconItemData = tItemData;
			mMakeupModeIconButton = tIconItem;
			mMakeupModeIconItemData.linkedUiIconItem.Selected = true;
			
			OnMakeupModeIconItemClicked(tIconItem);
			
			InitCurrentToolSpriteItem(tIconItem);
		}
		else
		{
			if (mSelectedIconItemData != null)
			{
				mSelectedIconItemData.linkedUiIconItem.Selected = false;
				mSelectedIconButton = null;
			}
			
			CleanUsingAssets();
			
			mSelectedIconItemData = tItemData;
			mSelectedIconButton = tIconItem;
			mSelectedIconItemData.linkedUiIconItem.Selected = true;
			OnDressupModeIconItemClicked(tIconItem);
		}
		
		Debug.LogWarning("sss " + tItemData.itemInfo.icon + " -- " + mCurMakeupModeIconName);
		
		// Focus Camera on Character--
		string categoryName = mCurrUICategoryData.Categories[0];
		TallenorDressGlobalCatetoryInfo info = mDressAssetManager.GetDressCategoryInfo(categoryName);
		StartCoroutine(FocusSceneContent (info.focusPos,
		                               Vector3.one * info.focusScale,
		                               info.focusAngle,
		                               -1f));
		
		SetOptionResult(tItemData.StyleItemInfo.category);

	}
	
	/// <summary>
	/// After a successful purchase, re-evaluates every icon's lock. An icon stays locked only if
	/// its model pack is locked and the item was not unlocked by a reward. Dragging is allowed
	/// exactly when unlocked.
	/// </summary>
	void OnMiniStoreFinished(GameStoreController.EventState pState)
	{
		if (pState == GameStoreController.EventState.BuySuccessful)
		{
			UIGrid tUiGrid = mUiDressIconPanel.GetComponentInChildren<UIGrid>();
			if (tUiGrid != null)
			{
				GameUIDressIconSpriteButton[] tIconItems = tUiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
				foreach (GameUIDressIconSpriteButton tIconItem in tIconItems)
				{
					TallenorDressIconCategoryItemData tItemData = tIconItem.ItemData;
					if (tItemData is TallenorDressStyleCategoryItemData)
					{
						var tDressItemData = (TallenorDressStyleCategoryItemData)tItemData;
						var tItemInfo = tDressItemData.StyleItemInfo;
						
						tIconItem.Locked = mDressAssetManager.DressModelPackIsLocked (
							tItemInfo.modelPack)
								&& !mDressController.DressItemIsRewardUnlocked(tDressItemData.StyleItemInfo.modelItem);
						GameMakeupDragButton tIcon = tIconItem.GetComponent<GameMakeupDragButton>();
						if (tIcon != null)
						{
							tIcon.AllowDrag = !tIconItem.Locked;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Eases the character back to the resting pose: y -3.25, scale 6, angle 0. FocusSceneContent
	/// keeps the current x, so InitContent's x of 0.15 stays.
	/// </summary>
	void resetCharacterPos()
	{
		StartCoroutine (FocusSceneContent(new Vector3(0.13f, -3.25f, 0f),
		                                  Vector3.one * 6f,
		                                  0f,
		                                  -1f));
	}
	
	void OnDressIconClearItemPressed (TallenorUIWidget<TallenorUISpriteButtonData> pItem, 
	                                  bool pIsDown)
	{
		if (!AllowUITouch)
		{
			return;
		}
		
		if (!mUiDressIconTransition.IsShowed)
		{
			return;
		}
		
		if (pItem is GameUIDressIconSpriteButton)
		{
			var tItem = (GameUIDressIconSpriteButton)pItem;
			tItem.Pressed = pIsDown;
		}
	}
	
	/// <summary>
	/// Queues removal of every style item in the current UI category and lets PlayUpdate apply it.
	/// </summary>
	void OnDressIconClearItemClicked (TallenorUIWidget<TallenorUISpriteButtonData> pItem)
	{
		if (!AllowUITouch)
		{
			return;
		}
		
		if (!mUiDressIconTransition.IsShowed)
		{
			return;
		}
		
		mDressController.PrepareRemoveStyleItemsByUICategory(mCurrUICategoryData);
		
		mMakeUpMode = false;
		
		mPlayStatus = PlayStatus.DressPrepare;
	}
	
	/// <summary>
	/// Handles Next (go to Spa) and Back (go to Dress). Both end play first. Returns true when
	/// handled; other buttons go to the base. With status None, for example after PlayEnd, every
	/// button is ignored and false is returned.
	/// </summary>
	protected override bool ProcessButtonClick (IGameUIButtonIdentifier pButton)
	{
		if (mPlayStatus == PlayStatus.None)
		{
			return false;
		}
		bool tNeedProcessBase = true;
		switch (pButton.ButtonId)
		{
			case GameButtonId.Common_Next:
				CytarenSdk.Instance.ShowInterstitial();
				GameMainController.SharedController.WillSwitchNextScene(GameSceneId.Spa);
				// PSDK
				PSDKDoneFromScene();
				PlayEnd();
				break;
			case GameButtonId.Common_Back:
				GameMainController.SharedController.WillSwitchNextScene(GameSceneId.Dress);
				PlayEnd ();
				break;
			default:
				tNeedProcessBase = false;
				break;
		}
		if (!tNeedProcessBase)
		{
			tNeedProcessBase = base.ProcessButtonClick(pButton);
		}
		return tNeedProcessBase;
	}
	
	/// <summary>
	/// The back key steps to the previous category step, but only in DressPlay. At step 0 that
	/// leads to the Map scene.
	/// </summary>
	public override bool ProcessBackEvent ()
	{
		if (base.ProcessBackEvent())
		{
			return true;
		}
		
		if (mPlayStatus != PlayStatus.DressPlay)
		{
			return false;
		}
		
		SwitchDressUICategoryStep(false);
		
		return true;
	}
	
	
	/// <summary>
	/// Builds the step data for the current index. It carries over the dressed-slot info of the
	/// previous step, then collects, per makeup sub-category shown in the panel, the icon items
	/// that have an icon and atlas name and pass both compatibility checks. Style items from hidden
	/// model packs are dropped; other item kinds pass that test. Indexes at or past the step count
	/// are ignored.
	/// </summary>
	private void InitUICategoryStepData ()
	{
		if (mCurrDressUICategoryStepIndex >= mData.DressCategoryStepOrders.Length)
		{
			return;
		}
		
		if (mDressUICategoryStepDatas == null)
		{
			mDressUICategoryStepDatas = new GameDressUICategoryStepData[mData.DressCategoryStepOrders.Length];
		}
		
		GameDressUICategoryStepData tNewCategoryStepData = new GameDressUICategoryStepData ();
		// Step 0 has no previous step to inherit from.
		if (mCurrDressUICategoryStepIndex > 0)
		{
			tNewCategoryStepData.AddDressedSlotInfo(
				mDressUICategoryStepDatas [mCurrDressUICategoryStepIndex - 1].DressedSlotInfo);
		}
		
		var tDressSubCategoryInfos = mData.DressUISubCategoryInfos(GameDressMainCategory.Makeup);
		foreach (string tSubCategoryName in tDressSubCategoryInfos.Values)
		{
			TallenorUIDressCategoryData tDressUiCategoryData =
				mDressAssetManager.DressUICategoryData(tSubCategoryName);
			
			if (tDressUiCategoryData == null || !tDressUiCategoryData.ShouldShowInPanel)
			{
				continue;
			}
			
			var tItemsPacks = tDressUiCategoryData.CategoryItemPackDatas;
			if (tItemsPacks == null || tItemsPacks.Count <= 0)
			{
				continue;
			}
			
			List<TallenorDressIconCategoryItemData> compatibleItemDatas =
				new List<TallenorDressIconCategoryItemData> ();
			foreach (TallenorDressCategoryItemPackData tItemPack in tItemsPacks)
			{
				if (!tNewCategoryStepData.IsCompatibleWithCategoryData (tItemPack))
				{
					continue;
				}
				
				var tItemDatas = tItemPack.ItemDatas;
				foreach (TallenorDressIconCategoryItemData tItemData in tItemDatas.Values)
				{
					if (string.IsNullOrEmpty(tItemData.itemInfo.icon) ||
					    string.IsNullOrEmpty(tItemData.itemInfo.iconInUiAtlas) ||
					    !tNewCategoryStepData.IsCompatibleWithIconItemData(tItemData))
					{
						continue;
					}
					
					
					if (!(tItemData is TallenorDressStyleCategoryItemData)
					    || !mDressAssetManager.DressModelPackIsHidden(
					    	((TallenorDressStyleCategoryItemData)tItemData).StyleItemInfo.modelPack))
					{
						compatibleItemDatas.Add (tItemData);
					}
				}
				
				tNewCategoryStepData.AddAvailableIconItemDatas (tDressUiCategoryData,
				                                                compatibleItemDatas);
			}
		}
		
		mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex] = tNewCategoryStepData;
	}
	
	/// <summary>
	/// Rebuilds the category buttons for the current step. It first resets the character pose and
	/// destroys the old buttons. New buttons are made only for a valid step index, and the one
	/// matching the current category is selected. The panel is then scrolled back to its origin.
	/// </summary>
	private void SwitchDressUiCategoryButtons (UIPanel pUIPanel)
	{
		UIGrid tUiGrid = pUIPanel.GetComponentInChildren<UIGrid> ();

		resetCharacterPos();
		var tTempIconItems = tUiGrid.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
		foreach (GameUIDressCategoryFrameSpriteButton tTempIconItem in tTempIconItems)
		{
			// Destroy is deferred to the end of the frame. Deactivating first keeps the old
			// buttons out of the grid's reposition and later GetComponentsInChildren calls.
			tTempIconItem.gameObject.SetActive (false);
			UnityEngine.Object.Destroy (tTempIconItem.gameObject);
		}
		
		if (mCurrDressUICategoryStepIndex >= 0 &&
		    mCurrDressUICategoryStepIndex < mData.DressCategoryStepOrders.Length)
		{
			var tMusicIsOn = mMainController.MusicIsOn;
			
			List<TallenorUIDressCategoryData> tAvailableUICategoryDatas =
				mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].AvailableUICategoryDatas;
			foreach (TallenorUIDressCategoryData tUICategoryData in tAvailableUICategoryDatas)
			{
				GameObject tItemObj = TallenorGlobalDefs.AddChild (tUiGrid.gameObject,
				                                               uiCategoryButtonObjectPrefab);
				if (tItemObj == null)
				{
					continue;
				}
				
				GameUIDressCategoryFrameSpriteButton tItem =
					tItemObj.GetComponent<GameUIDressCategoryFrameSpriteButton> ();
				
				tItem.onWidgetClicked += OnDressCategoryButtonClicked;
				tItem.onWidgetPressed += OnDressCategoryButtonPressed;
				tItem.ItemUiAtlas = mNeedMatchedUIAtlas;
				tItem.ItemData = tUICategoryData;
				UIPlaySound tUIPlaySound = tItem.GetComponent<UIPlaySound>();
				if (tUIPlaySound != null)
				{
					tUIPlaySound.enabled = tMusicIsOn;
				}
				// SwitchDressUICategoryStep leaves the selected button null, so this match is what
				// selects the first category's button.
				if (mCurrUICategoryData == tUICategoryData)
				{
					SwitchUICategoryButton (tItem);
				}
			}

			Vector3 tLocalPos = pUIPanel.transform.localPosition;
			tLocalPos.y = mUiDressCategoryPanelOriginPosY;
			pUIPanel.transform.localPosition = tLocalPos;
			pUIPanel.clipOffset = Vector2.zero;
			
			tUiGrid.repositionNow = true;
		}
	}
	
	/// <summary>
	/// Replaces the icon grid's contents with the items of the given UI category. It releases held
	/// assets, destroys the old buttons and the cleaner, then builds the optional clear item, the
	/// brush cleaner for painted categories, and one button per available item. It then sets guides
	/// and animation, sizes the grid and colliders, and places the panel. A null category only
	/// tears down, and also unloads the category panel's textures.
	/// </summary>
	private void SwitchUiDressIconButtons (UIPanel pUIPanel, 
	                                       TallenorUIDressCategoryData pUICategoryData)
	{
		CleanUsingAssets ();
		
		UIGrid tUiGrid = pUIPanel.GetComponentInChildren<UIGrid> ();
		
		GameMakeupDragButton tAnimationDragButton =
			tUiGrid.GetComponentInChildren<GameMakeupDragButton>();
		if (tAnimationDragButton != null && tAnimationDragButton.pressedAtlas != null)
		{
			Resources.UnloadAsset(tAnimationDragButton.pressedAtlas.texture);
		}
		
		if (pUICategoryData == null)
		{
			GameObject tUiPanelDressCategory = GameObject.FindWithTag("UIPanel_DressCategory");
			UITexture[] tUiTextures = tUiPanelDressCategory.GetComponentsInChildren<UITexture>();
			for (int i = 0; i < tUiTextures.Length; i++)
			{
				if (tUiTextures[i].mainTexture != null)
				{
					Resources.UnloadAsset(tUiTextures[i].mainTexture);
				}
			}
			
			UISprite[] tUiSprites = tUiPanelDressCategory.GetComponentsInChildren<UISprite>();
			for (int i = 0; i < tUiSprites.Length; i++)
			{
				if (tUiSprites[i].atlas != null &&
				    tUiSprites[i].atlas.texture != null)
				{
					Resources.UnloadAsset(tUiSprites[i].atlas.texture);
				}
			}
			
		}
		
		// Bundles used by the old icons are collected first and cleaned only after the new buttons
		// exist. Packs shared with the new icons then stay in use.
		List<TallenorAssetBundleRefData> tOldIconPackBundleDatas =
			new List<TallenorAssetBundleRefData> ();
		var tTempIconItems =
			tUiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton> ();
		foreach (GameUIDressIconSpriteButton tTempIconItem in tTempIconItems)
		{
			if (tTempIconItem.ItemData != null &&
			    tTempIconItem.ItemData.linkedIconPackBundleData != null)
			{
				tOldIconPackBundleDatas.Add (tTempIconItem.ItemData.linkedIconPackBundleData);
				tTempIconItem.ItemData = null;
			}
			
			tTempIconItem.gameObject.SetActive (false);
			UnityEngine.Object.Destroy (tTempIconItem.gameObject);
		}
		
		if (mCurMakeupCleanerController != null)
		{
			mCurMakeupCleanerController.OnPress -= OnMakeupCleanerPressed;
			UnityEngine.Object.Destroy(mCurMakeupCleanerController.gameObject);
			mCurMakeupCleanerController = null;
		}
		
		// set new content item.
		if (pUICategoryData != null)
		{
			var tMusicIsOn = mMainController.MusicIsOn;
			
			if (mData.DressUICategoryAllowCleaned(pUICategoryData.Name))
			{
				GameObject tClearItemObj = TallenorGlobalDefs.AddChild (tUiGrid.gameObject,
				                                                uiIconClearItemObjectPrefab);
				tClearItemObj.name = "__Clear";
				GameUIDressIconSpriteButton tClearIconItem = 
					tClearItemObj.GetComponent<GameUIDressIconSpriteButton> ();
				Vector3 tClearItemPos = tClearItemObj.transform.position;
				// Sets the world-space y of the clear item, not its local position.
				tClearItemPos.y = 50;
				tClearItemObj.transform.position = tClearItemPos;
				tClearIconItem.onWidgetClicked += OnDressIconClearItemClicked;
				tClearIconItem.onWidgetPressed += OnDressIconClearItemPressed;
				UIPlaySound tUIPlaySound = tClearIconItem.GetComponent<UIPlaySound>();
				if (tUIPlaySound != null)
				{
					tUIPlaySound.enabled = tMusicIsOn;
				}
			}
			
			TallenorGlobalDefs.CleanUnusedAssets ();

			string tCategoryName = pUICategoryData.Categories[0];
			// Only these brush categories get a canvas layer and a cleaner button. Their names
			// must be keys of MakeupLayerIdDictionary, or the lookup throws.
			switch (tCategoryName)
			{
					case "lipstick":
					case "lip_gloss":
					case "eyeshadow":
					case "eyeliner":
					case "cheek":
					mMakeupController.SetCurrentCanvasLayerId(mData.MakeupLayerIdDictionary[tCategoryName]);

					GameObject tItemCleaner = TallenorGlobalDefs.AddChild (tUiGrid.gameObject, uiIconItemObjectPrefab_Cleaner);
					tItemCleaner.name = "__" + tCategoryName + "_cleaner";
					mCurMakeupCleanerController = tItemCleaner.GetComponent<GameMakeupCleanerController>();
					mCurMakeupCleanerController.OnPress += OnMakeupCleanerPressed;

					break;
			}

			GameObject categoryPrefab = GetCategoryIconItemPrefab(tCategoryName);

			List<TallenorDressIconCategoryItemData> tAvailableIconItemDatas =
				mDressUICategoryStepDatas [mCurrDressUICategoryStepIndex].GetAvailableIconItemDatas(pUICategoryData);
			
			foreach (TallenorDressIconCategoryItemData tItemData in tAvailableIconItemDatas)
			{
				GameObject tItemObj = TallenorGlobalDefs.AddChild (tUiGrid.gameObject,
				                                               categoryPrefab);
				if (tItemObj == null)
				{
					continue;
				}
				
				GameUIDressIconSpriteButton tIconItem =
					tItemObj.GetComponent<GameUIDressIconSpriteButton> ();
				
				tIconItem.onWidgetClicked += OnDressIconItemClicked;
				tIconItem.onWidgetPressed += OnDressIconItemPressed;
				tIconItem.selectTarget.depth = -1;
				tIconItem.ItemData = tItemData;
				// The "_" prefix marks unlocked items, and OnDressupModeIconItemClicked strips it.
				// Locked is read here before it is recomputed below, so the prefix follows the
				// button's state at this point.
				tIconItem.name = (tIconItem.Locked ? string.Empty : "_") + tItemData.itemInfo.name;
				
				if (tItemData is TallenorDressStyleCategoryItemData)
				{
					var tDressItemData = (TallenorDressStyleCategoryItemData)tItemData;
					var tItemInfo = tDressItemData.StyleItemInfo;
					
					// Icons of worn items start selected and become the current selection of their
					// kind, so later asset release and deselection find them.
					tIconItem.Selected = mDressController.StyleItemIsDressed (tItemData.itemInfo.name);
					if (tIconItem.Selected)
					{
						if (mData.DressUICategoryAllowMakeup(tDressItemData.StyleItemInfo.category))
						{
							mMakeupModeIconItemData = tDressItemData;
						}
						else
						{
							mSelectedIconItemData = tDressItemData;
						}
					}

					tIconItem.Locked = mDressAssetManager.DressModelPackIsLocked (
						tItemInfo.modelPack)
							&& !mDressController.DressItemIsRewardUnlocked(tDressItemData.StyleItemInfo.modelItem);
					tIconItem.IsNew = !tIconItem.Locked && mDressAssetManager.DressStylePackIsItemNewUnlocked (
						(TallenorDressStylePackInfo)tDressItemData.linkedIconPackBundleData.IconPackInfo,
						tItemInfo.id);
				}

				BoxCollider tCollider = tIconItem.GetComponent<BoxCollider> ();
				
				// A default collider size; the loop below resizes each collider to its sprite's
				// width and the category's row height.
				tCollider.center = new Vector3(0f, 0f, 0f);
				tCollider.size = new Vector3(200f, 114f, 0f);
				UIPlaySound tUIPlaySound = tIconItem.GetComponent<UIPlaySound>();
				if (tUIPlaySound != null)
				{
					tUIPlaySound.enabled = tMusicIsOn;
				}
			}
			
			CleanSigns();
			// The guide for a category shows until the first drag in it. While it shows, the eye
			// animation set plays; otherwise the makeup pose set plays.
			if (CreateSigns(tCategoryName))
			{
				mCharacterAnimationPlayer.UpdateAnimationDatas (mData.CharacterSpaEyeAnimPlayerData,
				                                                true,
				                                                true);
				mCharacterAnimationPlayer.SwitchAnimation (true);
			}
			else
			{
				mCharacterAnimationPlayer.UpdateAnimationDatas (mData.CharacterMakeupPoseAnimPlayerData,
				                                                true,
				                                                true);
				mCharacterAnimationPlayer.SwitchAnimation (true);
			}

			tUiGrid.cellHeight = mCategoryUiGridCellHeight[tCategoryName];
			
			var tUicolliders = tUiGrid.GetComponentsInChildren<BoxCollider>();
			foreach (var tUicollider in tUicolliders)
			{
				UISprite tUisprite = tUicollider.gameObject.GetComponent<UISprite>();
				Vector3 tUiSize = tUicollider.size;
				// Every collider under the grid must sit on an object with a UISprite. For
				// example, eyeshadow with a 120-wide sprite gets a 120 by 140 collider.
				tUicollider.size = new Vector3(tUisprite.localSize.x, mCategoryUiGridCellHeight[tCategoryName], tUiSize.z);
			}
			
			// Alphabetic order makes the name prefixes given above decide where the clear item,
			// cleaner and icons appear.
			tUiGrid.sorting = UIGrid.Sorting.Alphabetic;
			tUiGrid.repositionNow = true;
			
			Vector3 tUiDressCategoryPanelPos;
			tUiDressCategoryPanelPos = tUiGrid.transform.localPosition;
			tUiDressCategoryPanelPos.x = 0f;
			tUiGrid.transform.localPosition = tUiDressCategoryPanelPos;
			
			tUiDressCategoryPanelPos = pUIPanel.transform.localPosition;
			// Only x is taken from the spring table; for example, lipstick moves the panel to x
			// -215.
			tUiDressCategoryPanelPos.x = mCategoryUiPanelSpringPosition[tCategoryName].x;
			pUIPanel.transform.localPosition = tUiDressCategoryPanelPos;
			
		}
		
		foreach (TallenorAssetBundleRefData tOldIconPackBundleData in tOldIconPackBundleDatas)
		{
			tOldIconPackBundleData.CleanAllUnusedDatas ();
		}
		
		mDressAssetManager.CleanAllUnusedUiAtlasDatas ();
		
		mGameMainController.RequestCleanAssets ();
	}
	
	/// <summary>
	/// A true flag means the player has dragged in that category, so its guide object is no longer
	/// created.
	/// </summary>
	bool mEyelineCourse = false;
	bool mEyeshadowCourse = false;
	bool mRougeCourse = false;
	bool mLipStickCourse = false;
	bool mLipGlossCourse = false;
	
	GameObject mEyelineAni = null;
	GameObject mEyeshadowAni = null;
	GameObject mRougeAni = null;
	GameObject mLipStickAni = null;
	GameObject mLipGlossAni = null;
	
	UICamera mScreenUICamera = null;
	bool mScreenUICameraMultiTouch = false;
	
	GameMakeupToolController mMakeupToolController = null;
	public GameObject uiIconItemObjectPrefab_Cleaner;
	GameMakeupCleanerController mCurMakeupCleanerController = null;
	
	/// <summary>
	/// Adds the guide object for the given category if its flag is still false. The object is a
	/// child of the character, rotated -90 degrees on X, and the animation player is disabled while
	/// it shows. Returns true when a guide was created. Lipstick and lip gloss load the same
	/// resource.
	/// </summary>
	bool CreateSigns(string pCategoryName)
	{
		if (pCategoryName == mData.GetCategoryName(GameDressSubCategory.eyeliner) && !mEyelineCourse)
		{
			mEyelineAni = AddDynamicChildObject<Transform>(mCharacterTrans.gameObject,
			                                               Resources.Load("Prop/spa@yanxian") as GameObject).gameObject;

			mCharacterAnimationPlayer.enabled = false;

			mEyelineAni.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
			mEyelineAni.transform.localScale = Vector3.one;
			
			return true;
		}
		else if (pCategoryName == mData.GetCategoryName(GameDressSubCategory.eyeshadow) && !mEyeshadowCourse)
		{
			mEyeshadowAni = AddDynamicChildObject<Transform>(mCharacterTrans.gameObject,
			                                                 Resources.Load("Prop/spa@yanying") as GameObject).gameObject;


			mCharacterAnimationPlayer.enabled = false;
			
			mEyeshadowAni.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
			mEyeshadowAni.transform.localScale = Vector3.one;
			
			return true;
		}
		else if (pCategoryName == mData.GetCategoryName(GameDressSubCategory.cheek) && !mRougeCourse)
		{
			mRougeAni = AddDynamicChildObject<Transform>(mCharacterTrans.gameObject,
			                                             Resources.Load("Prop/spa@saihong") as GameObject).gameObject;


			mCharacterAnimationPlayer.enabled = false;

			mRougeAni.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
			mRougeAni.transform.localScale = Vector3.one;
			
			return true;
		}
		else if (pCategoryName == mData.GetCategoryName(GameDressSubCategory.lipstick) && !mLipStickCourse)
		{
			mLipStickAni = AddDynamicChildObject<Transform>(mCharacterTrans.gameObject,
			                                                Resources.Load("Prop/spa@zuichun") as GameObject).gameObject;
			
			
			mCharacterAnimationPlayer.enabled = false;
			
			mLipStickAni.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
			mLipStickAni.transform.localScale = Vector3.one;
			
			return true;
		}
		else if (pCategoryName == mData.GetCategoryName(GameDressSubCategory.lip_gloss) && !mLipGlossCourse)
		{
			mLipGlossAni = AddDynamicChildObject<Transform>(mCharacterTrans.gameObject,
			                                                Resources.Load("Prop/spa@zuichun") as GameObject).gameObject;
			
			
			mCharacterAnimationPlayer.enabled = false;
			
			mLipGlossAni.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
			mLipGlossAni.transform.localScale = Vector3.one;
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Destroys the first guide found in the chain and re-enables the animation player. Only one is
	/// removed per call; callers invoke it before creating a new guide. Passing true marks that
	/// category's guide as done.
	/// </summary>
	void CleanSigns(bool pStatus = false)
	{
		if (mEyelineAni != null)
		{
			UnityEngine.Object.Destroy(mEyelineAni);
			mCharacterAnimationPlayer.enabled = true;
			
			mEyelineAni = null;
			if (pStatus)
				mEyelineCourse = true;
				
		}
		else if (mEyeshadowAni != null)
		{
			UnityEngine.Object.Destroy(mEyeshadowAni);
			mCharacterAnimationPlayer.enabled = true;

			mEyeshadowAni = null;
			if (pStatus)
				mEyeshadowCourse = true;
				
		}
		else if (mRougeAni != null)
		{
			UnityEngine.Object.Destroy(mRougeAni);
			mCharacterAnimationPlayer.enabled = true;

			mRougeAni = null;
			if (pStatus)
				mRougeCourse = true;
				
		}
		else if (mLipStickAni != null)
		{
			UnityEngine.Object.Destroy(mLipStickAni);
			mCharacterAnimationPlayer.enabled = true;

			mLipStickAni = null;
			if (pStatus)
				mLipStickCourse = true;
				
		}
		else if (mLipGlossAni != null)
		{
			UnityEngine.Object.Destroy(mLipGlossAni);
			mCharacterAnimationPlayer.enabled = true;

			mLipGlossAni = null;
			if (pStatus)
				mLipGlossCourse = true;
				
		}
	}
	
	/// <summary>
	/// Maps a category name to its icon button prefab. Unknown names log an error and return null.
	/// </summary>
	GameObject GetCategoryIconItemPrefab(string pItemDataName)
	{
		switch(pItemDataName)
		{
			case "eyebrow":
				return uiIconItemObjectPrefab_eyebrows_shap;
			case "eyelash":
				return uiIconItemObjectPrefab_eyelash;
			case "eyeliner":
				return uiIconItemObjectPrefab_eyeline;
			case "eyeshadow":
				return uiIconItemObjectPrefab_eyeshadow;
			case "lip_gloss":
				return uiIconItemObjectPrefab_lip_gloss;
			case "lipstick":
				return uiIconItemObjectPrefab_lipstick;
			case "painting":
				return uiIconItemObjectPrefab_painting;
			case "eyecolor":
				return uiIconItemObjectPrefab_pupil;
			case "cheek":
				return uiIconItemObjectPrefab_rouge;
			default:
					Debug.LogError("[Makeup] UI Prefab is null : " + pItemDataName); break;
		}
		return null;
	}
	
	
	/// <summary>
	/// Moves the selected mark to the given button and makes its data the current category. Passing
	/// null clears both. Returns true in every case.
	/// </summary>
	private bool SwitchUICategoryButton (
		GameUIDressCategoryFrameSpriteButton pCategoryButton)
	{
		if (mCurrSelectedCategoryButton != null)
		{
			mCurrSelectedCategoryButton.Selected = false;
			mCurrUICategoryData = null;
		}
		mCurrSelectedCategoryButton = pCategoryButton;
		if (mCurrSelectedCategoryButton != null)
		{
			mCurrSelectedCategoryButton.Selected = true;
			mCurrUICategoryData = mCurrSelectedCategoryButton.ItemData;
		}
		return true;
	}
	
	/// <summary>
	/// Moves one category step forward or back. Passing the last step goes to Spa, and going before
	/// step 0 goes to Map; both end play. Otherwise the step's first available category becomes
	/// current. The status moves to DressIconPrepare, and the icon panel slides out so PlayUpdate
	/// can rebuild both panels. For example, with one step, PlayStart lands on 0 and the back key
	/// leads to Map.
	/// </summary>
	private void SwitchDressUICategoryStep (bool pToNext)
	{
		if (pToNext)
		{
			++mCurrDressUICategoryStepIndex; 
			
			// Step data is built only when moving forward into a valid step. Going back reuses the
			// cached entry.
			if (mCurrDressUICategoryStepIndex < mData.DressCategoryStepOrders.Length)
			{
				InitUICategoryStepData ();
			}
			
			if (mCurrDressUICategoryStepIndex >= mData.DressCategoryStepOrders.Length)
			{
				mGameMainController.WillSwitchNextScene (GameSceneId.Spa);
				PSDKDoneFromScene();
				PlayEnd ();
				return;
			}
		}
		else
		{
			--mCurrDressUICategoryStepIndex; 
			
			if (mCurrDressUICategoryStepIndex < 0)
			{
				mGameMainController.WillSwitchNextScene (GameSceneId.Map);
				PlayEnd ();
				return;
			}
		}
		
		var tAvailableUICategoryDatas =
			mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].AvailableUICategoryDatas;
		// A step with no available categories would throw here.
		mCurrUICategoryData = tAvailableUICategoryDatas[0];
		mCurrSelectedCategoryButton = null;
		
		mPlayStatus = PlayStatus.DressIconPrepare;
		
		UpdateDressPanel (true);
	}
	
	/// <summary>
	/// Starting Disappear is all this does. PlayUpdate notices when the panel is hidden and
	/// performs the rebuild.
	/// </summary>
	private void UpdateDressPanel (bool pUpdateCategory)
	{
		mUICategoryPanelShouldUpdated = pUpdateCategory;
		
		mUiDressIconTransition.Disappear ();
	}
	
	/// <summary>
	/// Slides the icon panel into view by springing it to a y offset of clipOffset.y minus half a
	/// row. For example, clipOffset.y 0 and row height 140 move it 70 down. Scrolling is disabled
	/// until the spring finishes, so a drag cannot fight it. The transition's end action runs after
	/// that.
	/// </summary>
	private IEnumerator DressIconPanelAppear (float pNormalizedTime,
	                                          Action pEndAction)
	{
		var tScrollView = mUiDressIconTransition.GetComponent<UIScrollView>();
		tScrollView.enabled = false;
		
		UIGrid tUiGrid = tScrollView.GetComponentInChildren<UIGrid> ();
		UIPanel tPanel = mUiDressIconTransition.GetComponent<UIPanel> ();
		Vector3 tPos = tPanel.transform.localPosition;
		tPos.y += tPanel.clipOffset.y - tUiGrid.cellHeight * 0.5f;
		SpringPanel tSpringPanel =
			SpringPanel.Begin (mUiDressIconTransition.gameObject, tPos, 13f);
		bool tFinished = false;
		tSpringPanel.onFinished = () => 
		{
			tFinished = true;
		};
		while (!tFinished)
		{
			yield return new WaitForEndOfFrame ();
		}
		
		if (pEndAction != null)
		{
			pEndAction ();
		}
		
		tScrollView.enabled = true;
	}
	
	/// <summary>
	/// Slides the icon panel out by springing it past its clip region. The offset is clipOffset.y
	/// minus the clip height minus one row; for example, clipOffset.y 0, clip height 600 and row
	/// height 140 move it 740 down.
	/// </summary>
	private IEnumerator DressIconPanelDisappear (float pNormalizedTime,
	                                             Action pEndAction)
	{
		var tScrollView = mUiDressIconTransition.GetComponent<UIScrollView>();
		tScrollView.enabled = false;
		
		UIGrid tUiGrid = tScrollView.GetComponentInChildren<UIGrid> ();
		UIPanel tPanel = mUiDressIconTransition.GetComponent<UIPanel> ();
		Vector3 tPos = tPanel.transform.localPosition;
		tPos.y += tPanel.clipOffset.y - tPanel.baseClipRegion.w - tUiGrid.cellHeight;
		SpringPanel tSpringPanel =
			SpringPanel.Begin (mUiDressIconTransition.gameObject, tPos, 13f);
		bool tFinished = false;
		tSpringPanel.onFinished = () => 
		{
			tFinished = true;
		};
		while (!tFinished)
		{
			yield return new WaitForEndOfFrame ();
		}
		
		if (pEndAction != null)
		{
			pEndAction ();
		}
		
		tScrollView.enabled = true;
	}
	
	/// <summary>
	/// Eases the character root to a y/z position and scale, and the character to a Y angle,
	/// keeping the current x. A call made during another stops that one at its next frame, then
	/// starts. A negative duration is derived and clamped to 1 to 2 seconds. For example, moving
	/// 0.4 units, no scale change and a 45-degree turn gives 0.1 + 0 + 0.5 = 0.6, clamped to 1
	/// second.
	/// </summary>
	private IEnumerator FocusSceneContent (Vector3 pPosition,
	                                       Vector3 pScale, 
	                                       float pCharacterAngle, 
	                                       float pDuration)
	{
		if (mContentIsFocusing)
		{
			mContentFocusForceStop = true;
		}
		while (mContentIsFocusing)
		{
			yield return new WaitForEndOfFrame ();
		}
		
		mContentIsFocusing = true;
		
		pPosition.x = mCharacterRootTrans.localPosition.x;
		
		Vector3 characterEulerAngles = mCharacterTrans.localEulerAngles;
		characterEulerAngles.y = TallenorGlobalDefs.WrapAngle (characterEulerAngles.y);
		pCharacterAngle = TallenorGlobalDefs.WrapAngle (pCharacterAngle);
		float angle = TallenorGlobalDefs.WrapAngle (pCharacterAngle - characterEulerAngles.y);
		
		if (pDuration < 0f)
		{
			pDuration = Vector3.Distance (pPosition, mCharacterRootTrans.localPosition) / 4f;
			pDuration += Vector3.Distance (pScale, mCharacterRootTrans.localScale);
			pDuration += Mathf.Abs(angle) / 90f;
			pDuration = Mathf.Clamp (pDuration, 1f, 2f);
		}
		
		float tTime = 0f;
		while (tTime < pDuration)
		{
			yield return new WaitForEndOfFrame ();
			
			tTime += Time.deltaTime;
			pPosition.x = mCharacterRootTrans.localPosition.x;
			// Each frame lerps from the current value by a growing fraction, which eases out ahead
			// of linear timing. The values are set exactly after the loop.
			mCharacterRootTrans.localPosition = Vector3.Lerp (mCharacterRootTrans.localPosition,
			                                                  pPosition,
			                                                  tTime / pDuration);
			mCharacterRootTrans.localScale = Vector3.Lerp (mCharacterRootTrans.localScale,
			                                               pScale,
			                                               tTime / pDuration);
			characterEulerAngles.y = Mathf.Lerp (characterEulerAngles.y,
			                                     pCharacterAngle,
			                                     tTime / pDuration);
			characterEulerAngles.x = mCharacterTrans.localEulerAngles.x;
			characterEulerAngles.z = mCharacterTrans.localEulerAngles.z;
			mCharacterTrans.localEulerAngles = characterEulerAngles;
			if (mContentFocusForceStop)
			{
				mContentFocusForceStop = false;
				mContentIsFocusing = false;
				yield break;
			}
		}
		
		pPosition.x = mCharacterRootTrans.localPosition.x;
		mCharacterRootTrans.localPosition = pPosition;
		mCharacterRootTrans.localScale = pScale;
		characterEulerAngles.y = pCharacterAngle;
		characterEulerAngles.x = mCharacterTrans.localEulerAngles.x;
		characterEulerAngles.z = mCharacterTrans.localEulerAngles.z;
		mCharacterTrans.localEulerAngles = characterEulerAngles;
		
		mContentIsFocusing = false;
	}
	
	private void ResumeDressPlayStatus ()
	{
		mPlayStatus = PlayStatus.DressPlay;
	}
	
	/// <summary>
	/// PlayStatus: None means not playing, the Prepare/Switch values wait on assets or the panel in
	/// PlayUpdate, and DressPlay accepts input.
	/// </summary>
	private enum PlayStatus
	{
		None,
		
		DressPrepare,
		DressIconPrepare,
		DressPlay,
		DressSkinSwitch,
		DressMakeUpMode,
	}
	
	/// <summary>
	/// Brush radius for a makeup step. Rouge uses the full mask width; the others use half, rounded
	/// up, so a width of 31 gives 16. Unknown types log an error and give 0.
	/// </summary>
	private float GetMakeUpBrushSize (MakeupStepType pType)
	{
		float brushSize = 0;
		switch (pType)
		{
			case MakeupStepType.LipGloss:
				brushSize = (mMakeupController.MakeupKit.CurrentBrush.MaskWidth + 1) / 2;
				break;
			case MakeupStepType.Rouge:
				brushSize = mMakeupController.MakeupKit.CurrentBrush.MaskWidth;
				break;
			case MakeupStepType.EyeShadow:
				brushSize = (mMakeupController.MakeupKit.CurrentBrush.MaskWidth + 1) / 2;
				break;
			case MakeupStepType.LipStick:
				brushSize = (mMakeupController.MakeupKit.CurrentBrush.MaskWidth + 1) / 2;
				break;
			case MakeupStepType.EyeLine:
				brushSize = (mMakeupController.MakeupKit.CurrentBrush.MaskWidth + 1) / 2;
				break;
			default:
				Debug.LogError("[Makeup] Error Makeup Type : " + pType);
				break;
		}
		return brushSize;
	}
	
	/// <summary>
	/// Builds the paint step for a makeup type. It picks the canvas layer, brush, erase and canvas
	/// masks, and takes the item's first material texture as the pattern through UseTexture;
	/// CleanUsingAssets pairs that with UnuseTexture. Lipstick and lip gloss share layer 1 and the
	/// same canvas mask. Unhandled types return default step data.
	/// </summary>
	private MakeupStepData GetMakeUpStepData (MakeupStepType pType, TallenorDressStyleCategoryItemData pItemData)
	{
		MakeupStepData msd = new MakeupStepData();
		switch (pType)
		{
			case MakeupStepType.LipGloss:
				msd.stepType = MakeupStepType.LipGloss;
				msd.layerId = 1;
				msd.brushMask = Resources.Load("brush/brush") as Texture2D;
				msd.eraseMask = Resources.Load("brush/brush") as Texture2D;
				msd.canvasMask = Resources.Load("Makeup/lipstick_mask") as Texture2D;
				msd.patternMask = (Texture2D)pItemData.linkedModelPackBundleData.UseTexture (
					pItemData.linkedModelItemInfo.materialInfos [0].commonPropertyInfo.textures [0]);
				
				msd.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				break;
			case MakeupStepType.Rouge:
				msd.stepType = MakeupStepType.Rouge;
				msd.layerId = 2;
				msd.brushMask = Resources.Load("brush/brush") as Texture2D;
				msd.eraseMask = Resources.Load("brush/brush") as Texture2D;
				msd.canvasMask = Resources.Load("Makeup/cheek_mask") as Texture2D;
				msd.patternMask = (Texture2D)pItemData.linkedModelPackBundleData.UseTexture (
					pItemData.linkedModelItemInfo.materialInfos [0].commonPropertyInfo.textures [0]);
				
				msd.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				break;
			case MakeupStepType.EyeShadow:
				msd.stepType = MakeupStepType.EyeShadow;
				msd.layerId = 3;
				msd.brushMask = Resources.Load("brush/brush_a10") as Texture2D;
				msd.eraseMask = Resources.Load("brush/brush_a10") as Texture2D;
				msd.canvasMask = Resources.Load("Makeup/eyeshadow_mask") as Texture2D;
				msd.patternMask = (Texture2D)pItemData.linkedModelPackBundleData.UseTexture (
					pItemData.linkedModelItemInfo.materialInfos [0].commonPropertyInfo.textures [0]);
				
				msd.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				break;
			case MakeupStepType.LipStick:
				msd.stepType = MakeupStepType.LipStick;
				msd.layerId = 1;
				msd.brushMask = Resources.Load("brush/brush") as Texture2D;
				msd.eraseMask = Resources.Load("brush/brush") as Texture2D;
				msd.canvasMask = Resources.Load("Makeup/lipstick_mask") as Texture2D;
				msd.patternMask = (Texture2D)pItemData.linkedModelPackBundleData.UseTexture (
					pItemData.linkedModelItemInfo.materialInfos [0].commonPropertyInfo.textures [0]);
				
				msd.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				break;
			case MakeupStepType.EyeLine:
				msd.stepType = MakeupStepType.EyeLine;
				msd.layerId = 4;
				msd.brushMask = Resources.Load("brush/brush") as Texture2D;
				msd.eraseMask = Resources.Load("brush/brush") as Texture2D;
				msd.canvasMask = Resources.Load("Makeup/eyeline_mask") as Texture2D;
				msd.patternMask = (Texture2D)pItemData.linkedModelPackBundleData.UseTexture (
					pItemData.linkedModelItemInfo.materialInfos [0].commonPropertyInfo.textures [0]);
				
				msd.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				break;
			default:
				break;
		}
		return msd;
	}
	
	/// <summary>
	/// Plays a clip on the legacy Animation component and returns control to the animation player
	/// after the clip's length. The clip must exist, or reading its length throws.
	/// </summary>
	IEnumerator PlayOperationAnimation(string pAnimationName)
	{
		mCharacterTrans.GetComponent<Animation>().Play(pAnimationName);
		AnimationClip tAnimationClip = mCharacterTrans.GetComponent<Animation>().GetClip(pAnimationName);
		yield return new WaitForSeconds(tAnimationClip.length);
		mCharacterAnimationPlayer.enabled = true;
		mCharacterAnimationPlayer.SwitchAnimation(true);
	}
	
	void StopAniPlayOperationAni(string pAnimationName)
	{
		mCharacterAnimationPlayer.StopAnimation();
		mCharacterAnimationPlayer.enabled = false;
		mCharacterTrans.GetComponent<Animation>().Play(pAnimationName);
	}
	
	/// <summary>
	/// As above, but first stops and disables the animation player, so the clip plays without
	/// interference.
	/// </summary>
	IEnumerator StopPlayOperationAnimation(string pAnimationName)
	{
		
		mCharacterAnimationPlayer.StopAnimation();
		mCharacterAnimationPlayer.enabled = false;
		mCharacterTrans.GetComponent<Animation>().Play(pAnimationName);
		AnimationClip tAnimationClip = mCharacterTrans.GetComponent<Animation>().GetClip(pAnimationName);
		yield return new WaitForSeconds(tAnimationClip.length);
		mCharacterAnimationPlayer.enabled = true;
		mCharacterAnimationPlayer.SwitchAnimation(true);
	}
	
	/// <summary>
	/// Finds the worn style item renderer whose category matches, ignoring case. The first match in
	/// the dictionary's order wins. Null is returned for an empty name or no match.
	/// </summary>
	private SkinnedMeshRenderer FindCurDressedStyleMeshRenderer (string categoryName)
	{
		if (string.IsNullOrEmpty(categoryName))
		{
			return null;
		}
		
		foreach (var kv in mDressController.mDressedSytleItemLinkedRenderers)
		{
			SkinnedMeshRenderer tItemRenderer = kv.Value;
			if (tItemRenderer != null)
			{
				var tItemData = mDressController.GetDressStyleCategoryItemData (tItemRenderer.gameObject);
				
				if (tItemData != null &&
				    tItemData.StyleItemInfo.category.Equals(categoryName, StringComparison.OrdinalIgnoreCase))
				{
					return tItemRenderer;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Copies the face's eye morph channels onto the eye and eyelash meshes. Face channels 2 to 5
	/// go to their channels 0 to 3, so face channel 3 drives channel 1. The face's 18 values are
	/// read once and cached. Face, eye color and eyelash items must be worn, or the lookups throw.
	/// The frame wait lets the dress update settle first.
	/// </summary>
	IEnumerator ResetEyelashAndEyeMorph()
	{
		if (mFaceMegaMorphVal == null)
		{
			var faceObj = FindCurDressedStyleMeshRenderer ("face").gameObject;
			var tFaceMegaMorph = faceObj.GetComponent<MegaMorph>();
			mFaceMegaMorphVal = new float[18];
			for(int i=0; i<mFaceMegaMorphVal.Length; i++)
			{
				mFaceMegaMorphVal[i] = tFaceMegaMorph.GetPercent(i);
			}
		}
		
		
		yield return new WaitForEndOfFrame();
		GameObject tEyeObj = FindCurDressedStyleMeshRenderer (mData.GetCategoryName (GameDressSubCategory.eyecolor)).gameObject;
		GameObject tEyelashObj = FindCurDressedStyleMeshRenderer (mData.GetCategoryName (GameDressSubCategory.eyelash)).gameObject;
		MegaMorph tEyeMegaMorph = tEyeObj.GetComponent<MegaMorph>();
		MegaMorph tEyelashMegaMorph = tEyelashObj.GetComponent<MegaMorph>();
		for (int i=2; i<6; i++)
		{
			tEyeMegaMorph.SetPercent(i-2, mFaceMegaMorphVal[i]);
			tEyelashMegaMorph.SetPercent(i-2, mFaceMegaMorphVal[i]);
		}
	}
	
	/// <summary>
	/// Set true while LoadSwitchMakeupStep is loading a brush step.
	/// </summary>
	bool mIsLoadMakeupStep = false;
	string mLastIconName = string.Empty;
	/// <summary>
	/// Loads the paint step for a dragged icon. The same icon name as last time returns at once.
	/// Otherwise the painter is cleared and the item is queued to load its assets. The coroutine
	/// waits for readiness plus 0.1 seconds, then builds the step data and brush size. The pending
	/// add is dropped once its assets have been taken for the step.
	/// </summary>
	IEnumerator LoadSwitchMakeupStep (GameUIDressIconSpriteButton iconItem)
	{
		if (mLastIconName == iconItem.name)
			yield break;
		mLastIconName = iconItem.name;
		Debug.LogWarning("wwwwwww=" + mLastIconName);

		mIsLoadMakeupStep = true;
		mLastIconItem = iconItem;
		mMakeupController.ClearMakeupData ();
		TallenorDressStyleCategoryItemData itemData = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
		mDressController.PrepareAddStyleItem (iconItem.name, itemData);
		
		while (!mDressController.AllWillAddedStyleItemsIsReady)
		{
			yield return new WaitForEndOfFrame ();
		}

		yield return new WaitForSeconds( 0.1f );

		string categoryName = itemData.StyleItemInfo.category;
		MakeupStepType makeupType = mData.GetMakeupType (categoryName);
		MakeupStepData makeupStepData = GetMakeUpStepData (makeupType, itemData);
		mMakeupController.SetMakeupData (makeupStepData);
		float brushSize = GetMakeUpBrushSize (makeupType);
		mMakeupController.UpdateBrushSize (brushSize);
		mDressController.removePrepareAddStyleItem(iconItem.name);
		mIsLoadMakeupStep = false;
	}
	
	void SetFromMakeup()
	{
		mData.FromMakeup = true;
	}

	/// <summary>
	/// A drag from a painted icon starts painting if the item is unlocked. It marks the category's
	/// guide as done, loads the step, and switches to the eye animation set.
	/// </summary>
	void OnStartDragItem (GameMakeupToolController pGoController)
	{
		GameObject tItemObj = pGoController.TargetButtonRecord.gameObject;
		if (!CheckItemHasRemainingCount(tItemObj))
		{
			return;
		}
		CleanSigns (true);
		var tIconItem = tItemObj.GetComponent<GameUIDressIconSpriteButton>();
		StartCoroutine(LoadSwitchMakeupStep(tIconItem));
		
		mCharacterAnimationPlayer.UpdateAnimationDatas (mData.CharacterSpaEyeAnimPlayerData,
		                                                true,
		                                                true);
	}
	
	/// <summary>
	/// The tool's work point is local to the tool. It is converted to world space, then to screen
	/// space with the camera drawing the tool's layer, which is the coordinate the painter expects.
	/// </summary>
	void OnUpdateDragItem (GameMakeupToolController pGoController)
	{
		Vector3 tWorkPos = pGoController.TargetButtonRecord.targetWorkPos;
		tWorkPos = pGoController.transform.TransformPoint(tWorkPos);
		Camera tMainCamera = NGUITools.FindCameraForLayer (pGoController.gameObject.layer);
		tWorkPos = tMainCamera.WorldToScreenPoint(tWorkPos);

		mMakeupController.ProcessMakeupUpdate(tWorkPos);
	}

	/// <summary>
	/// Ending a stroke restores the makeup pose and flags the category as done for the score.
	/// </summary>
	void OnEndDragItem (GameMakeupToolController pGoController)
	{
		mCharacterAnimationPlayer.UpdateAnimationDatas (mData.CharacterMakeupPoseAnimPlayerData,
		                                                true,
		                                                true);
		SetFromMakeup();
		TallenorDressStyleCategoryItemData tItemData = (TallenorDressStyleCategoryItemData)pGoController.TargetButtonRecord.GetComponent<GameUIDressIconSpriteButton>().ItemData;
		SetOptionResult(tItemData.StyleItemInfo.category);
	}

	/// <summary>
	/// Pressing the tool switches to the eye animation set and focuses on the current category.
	/// Release does nothing.
	/// </summary>
	void OnPressItem(GameMakeupToolController pGo, bool isPressed)
	{
		if (isPressed)
		{
			mCharacterAnimationPlayer.UpdateAnimationDatas (mData.CharacterSpaEyeAnimPlayerData,
			                                                true,
			                                                true);
			if (mCurrUICategoryData != null)
			{
				string categoryName = mCurrUICategoryData.Categories[0];
				TallenorDressGlobalCatetoryInfo info = mDressAssetManager.GetDressCategoryInfo(categoryName);
				StartCoroutine(FocusSceneContent (info.focusPos,
				                                  Vector3.one * info.focusScale,
				                                  info.focusAngle,
				                                  -1f));
			}
		}
	}

	/// <summary>
	/// Enables the given buttons' colliders after two frames.
	/// </summary>
	IEnumerator SetButtonsBoxCollider(GameMakeupDragButton[] buttons)
	{
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		for (int i=0; i<buttons.Length; i++)
		{
			buttons[i].GetComponent<BoxCollider>().enabled = true;
		}
	}

	/// <summary>
	/// Returns true only for unlocked icons. A locked icon starts either a reward-ad unlock (when
	/// its free offer is shown) or the product refresh and mini store, and returns false so the
	/// caller stops. The unlock result arrives later in the callback. There, every sibling's lock
	/// flag is refreshed, and on success the item is recorded as reward-unlocked and made
	/// draggable.
	/// </summary>
	bool CheckItemHasRemainingCount(GameObject pGo)
	{
		GameUIDressIconSpriteButton iconItem = pGo.GetComponent<GameUIDressIconSpriteButton>();
		if (!iconItem.Locked)
			return true;
		
		if (iconItem.IsGetFreeShowed)
		{
			GameUnlockItemController tUnlockItemController =
				iconItem.GetComponent<GameUnlockItemController>();
			if (tUnlockItemController == null)
			{
				tUnlockItemController =
					iconItem.gameObject.AddComponent<GameUnlockItemController>();
				tUnlockItemController.unlockEffectObjectPrefab = unlockEffectPrefab;
			}
			
			StartCoroutine(tUnlockItemController.ShowRewardAdsUnlockItem(
				(bool pResult) => {
					UIGrid tUiGrid = iconItem.GetComponentInParent<UIGrid>();
					if (tUiGrid != null)
					{
						GameUIDressIconSpriteButton[] tIconItems = tUiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
						foreach (GameUIDressIconSpriteButton tIconItem in tIconItems)
						{
							tIconItem.UpdateLockFlag();
						}
					}
					
					if (pResult)
					{
						iconItem.Locked = false;
						
						var tItemData = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
						mDressController.AddRewardUnlockDressItem(
							tItemData.StyleItemInfo.modelItem);

						GameMakeupDragButton tIcon = iconItem.GetComponent<GameMakeupDragButton>();
						if (tIcon != null)
						{
							tIcon.AllowDrag = true;
						}
					}
				}));
		}
		else
		{
			StartCoroutine(mStoreController.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Dresses,
			                                                                   true));
		}
		
		return false;
	}

	public void MakeUpTest()
	{
	}
	
	/// <summary>
	/// Sets the category's flag in whichever option dictionary holds it; CleanContent counts each
	/// true flag as 100 points. Empty names and unknown categories change nothing.
	/// </summary>
	private void SetOptionResult(string pCategory)
	{
		if (string.IsNullOrEmpty(pCategory)) return;
		
		if (mData.makeupMakeOptionResult.ContainsKey(pCategory))
		{
			mData.makeupMakeOptionResult[pCategory] = true;
		}
		if (mData.makeupDressOptionResult.ContainsKey(pCategory))
		{
			mData.makeupDressOptionResult[pCategory] = true;
		}
	}
	
	
	
	private string mCurMakeupModeIconName;

	/// <summary>
	/// Turns the brush tool into the picked icon. Any cleaner selection is reset, and the tool
	/// copies the icon's record sprite and target. The tool is placed at local (0, 145) scaled 1.3,
	/// then tweened to (-480, 145) over 0.4 seconds. An icon without GameUIButtonRecordScript logs
	/// an error and leaves the tool unchanged.
	/// </summary>
	void InitCurrentToolSpriteItem(GameUIDressIconSpriteButton pItem)
	{
		if (mCurMakeupCleanerController != null)
		{
			mCurMakeupCleanerController.ResetSelectStatus();
		}
		
		GameUIButtonRecordScript tRecordSprite = pItem.GetComponent<GameUIButtonRecordScript>();
		if (tRecordSprite == null)
		{
			Debug.LogError(" InitCurrentToolSpriteItem -> GameUIButtonRecordScript -> NULL");
			return;
		}
		
		mMakeupToolController.transform.localPosition = Vector3.up * 145;
		mMakeupToolController.TargetButtonRecord = tRecordSprite;
		
		mMakeupToolController.SelfUISprite.atlas = tRecordSprite.targetReplaceAtlas;
		mMakeupToolController.SelfUISprite.spriteName = tRecordSprite.SelfRecordUISprite.spriteName;
		mMakeupToolController.SelfUISprite.MakePixelPerfect();
		
		mMakeupToolController.transform.localScale = Vector3.one * 1.3f;
		iTween.MoveTo(mMakeupToolController.gameObject, iTween.Hash( "position", new Vector3(-480, 145, 0),
		                                                            "islocal", true, 
		                                                            "time", 0.4f,
		                                                            "easetype", iTween.EaseType.easeOutQuad ));
	}
}
