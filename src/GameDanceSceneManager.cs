/*
 * Runs the dance scene from load to the map. The bride, groom and pet play an entrance, and then a
 * rhythm dance where tap buttons are spawned from a JSON timeline. After that, the award effects
 * and a counting score panel are shown. A PlayStatus value selects each phase, and the coroutines
 * started from ChangePlayStatus hand control to one another in order: ShowStart, then Dance, then
 * GetAwards, then ShowScore. Scene-level overrides (Init, InitUI, InitContent, CleanContent,
 * CleanUI) build and restore the shared character, pet, shadows and camera. Back and button
 * handlers pause the dance, retry it or leave for the map. A one-second timer in PlayUpdate can
 * trigger a delayed screenshot at a random second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using RenreRia.EmbeddedAdvertising;
using RenreRia.DressOrganization;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

using SwitchSceneType = GameMainController.SwitchSceneType;

[AddComponentMenu("Game/Global/Scene Manager - Main")]
public class GameDanceSceneManager : GameSceneManagerBase {
	public string DanceLevelName = "Dance";

	public GameObject danceNamePrefab;

	/// <summary>
	/// Phases of the scene. Only ShowStart, ShowScore, Dance and GetAwards start work when entered
	/// through ChangePlayStatus; the other values just record where the flow is and gate input,
	/// back handling and the polling coroutines.
	/// </summary>
	private enum PlayStatus {
		None = 0,
		Init = 1,
		ShowStart = 2,
		ShowScore = 3,
		ShowScoreFinished = 4,
		SelectDanceHard = 5,
		Dance = 6,
		ShowFinishedScore = 7,
		GetAwards = 8,
		DanceFinished = 9,
	}

	/// <summary>
	/// Number of dancers; every per-dancer array (mCharacterAnimPlayers, mAnimFlowRoles) is sized
	/// from it, and with the value 1 only index 0, the player's character, exists.
	/// </summary>
	private int mDancerNumber = 1;
	private GameObject m3DSceneRoot;
	public GameObject dancerPrefab;
	public GameObject mPopupDanceTutorial;
	public GameObject mPopupDancePause;
	private GameObject mDanceTutorialObj;
	private GameObject mDancePauseObj;
	private bool mIsShowTimed = false;
	private bool mPaused = false;

	private Transform mCameraDanceTrans;
	private Transform mCameraDancePosTrans;
	private Transform mCameraDanceFocusTrans;

	/// <summary>
	/// Fixed list of dancer display names; nothing in this class reads it after construction.
	/// </summary>
	private string[] mDanceName = new string[]{"Anna","Betty","Cindy","Diana", "Emily", "Jenny", "Kate", "Lisa", "Susan", "Tracy", "Wendy"};
	private string mPlayerName;

	/// <summary>
	/// Animation clip names played in order on the bride and groom during the dance; StartDance
	/// copies this into mCurDanceOrder and steps through it one clip at a time.
	/// </summary>
	public string[] mDanceOrder1;
	public string[] mCurDanceOrder; 
	
	/// <summary>
	/// Timeline loaded from the dance JSON; each AppDatas entry holds a ShowTime and the single-
	/// and double-tap buttons to spawn at that time.
	/// </summary>
	private TallenorDanceButtonIndexData mDanceIndexData;
	private bool mIsDancing = false;
	/// <summary>
	/// Index of the next AppDatas entry whose buttons have not yet been spawned; it only moves
	/// forward during one dance run.
	/// </summary>
	private int mCurDanceBtnIndex = 0;
	/// <summary>
	/// Time.time when the dance began; all button and countdown times are measured from here.
	/// </summary>
	private float mStartDanceTime = 0;
	private GameObject mDancePositionObj;
	private GameObject mShowTime;
	private ParticleSystem[] mShowTimeParticles;

	private GameObject mScorePositionObj;
	private GameObject mFirstScore;
	private UILabel mTallenorScoreLabel;
	private UILabel mDancer1ScoreLabel;
	private UILabel mDancer2ScoreLabel;
	/// <summary>
	/// Running scores per dancer slot; only slot 0, the player, is written by AddScore, and it is
	/// also mirrored into mBrideDanceScore.
	/// </summary>
	private int[] mDancerScores = new int[3];

	private PlayStatus mPlayStatus = PlayStatus.None;

	private GameData mData;
	private GameObject mDanceNameObjects;
	private GameObject mCharacterShadowObject;

	private TallenorRoleIdleAnimationPlayer[] mCharacterAnimPlayers;
	private GameObject mPartyQueen;
	private GameObject mDanceRanking;
	private GameObject mFinalScoreMenuObj;
	private GameObject mRoleRingObj;
	private GameObject mAwardEffects;
	private GameObject mFireWorkEffects;
	private GameObject mCongratulationEffects;
	private GameObject mReadGoObj;
	private GameObject mRead321Obj;

	/// <summary>
	/// Passed as the negation into the spawned buttons' position setup; StartDance resets it to
	/// false at the start of every run.
	/// </summary>
	private bool isAngery = false;

	/// <summary>
	/// Hit counters fed by AddScore; mMissCount is reset to 0 by every scored hit, so it holds
	/// consecutive misses, not a total.
	/// </summary>
	private int mMissCount;
	private int mPerfectCount;
	private int mCoolCount;
	private int mGoodCount;
	private int mCombo;

	private TallenorSceneRoleAnimationFlowController mAnimFlowController;
	private List<TallenorSceneRoleAnimFlowClipInfo[]> mCurrAnimFlowInfos;
	private TallenorAnimationFlowRole[] mAnimFlowRoles;
	private TallenorSceneObjectFollow mCameraFollow;

	private GameObject mLHand;
	private GameObject mRHand;
	private GameObject mLHandTrail;
	private GameObject mRHandTrail;

	private NavMeshAgent mCharacterRootAgent;
	private bool mCharacterIsWalking = false;
	private bool mCharacterIsStoping = false;

	private UIAtlas mNeedMatchedUIAtlas;
	private TallenorUILockSwitchSpriteButtonWithStringID[] mRingButtons;
	private GameUISpriteIDButton mRingNextButton;

	private GameObject mDanceScene;

	private GameObject mDanceSceneEffect;

	private GameUISwitchSpriteIDButton mPauseDance;

	private GameObject mHomeBtn;

	private GameObject mComboObj;

	private UILabel ComboLabel;

	private bool mDanceResult = false;

	private GameScreenshotCapture mGameScreenshotCapture;

	private bool mIsScreenshotCapturing = false;

	private GameObject mEnvironmentRootObj;

	private bool mHasWaitingContent = false;

	private Vector3 mExpectedMovePoint;

	
	/// <summary>
	/// Fixed slot indices 0, 1 and 2; nothing in this class reads them after construction.
	/// </summary>
	private int tFristIndex = 0;
	private int tScondIndex = 1;
	private int tThirdIndex = 2;

	private Transform mGroomTrans;
	/// <summary>
	/// Renderers hidden for the dance because their category is listed in mData.danceHideCategorys;
	/// CleanContent reactivates each one so the dress is whole again on leaving.
	/// </summary>
	private List<SkinnedMeshRenderer> mHideCategorys;

	private GameObject EffectIce;
	private GameObject EffectScene;
	private GameObject EffectFloor;
	private TallenorDressController mDressController;

	private Transform mDanceStarTrans;

	private GameObject mBackground;
	private GameObject mBackground2;
	private GameObject mHall;

	private GameObject mDanceDragEffect;

	private Mesh mCurLongDressMesh;

	private SkinnedMeshRenderer mCurSkinMeshRender;

	private ParticleSystem[] mParticles;

	private GameObject mExplosionParticlesParentObj;
	private ParticleSystem[] mExplosionParticles;

	private GameObject mHeartsPartticleParentObj;
	private ParticleSystem[] mHeartParticles;

	private bool mFristShowTime = false;
	private bool mFristShowTimeEnd = false;

	private bool mSecondShowTime = false;
	private bool mSecondShowTimeEnd = false;

	private bool mReadGo = false;
	private bool mFristRead321 = false;
	private bool mSecondShowRead321 = false;
	private bool mThirdShowRead321 = false;

	/// <summary>
	/// Named event times in seconds after mStartDanceTime; InitContent registers the first 3-2-1
	/// countdown at 0.5 s.
	/// </summary>
	private Dictionary<string, float> mEventTimes;

	private string[] mBridemaidsdress = new string[]{
		"bridemaidsdress1",
		"bridemaidsdress2",
		"bridemaidsdress3"
	};
	
	private string[] mBridemaidshair = new string[]{
		"bridemaidshair1",
		"bridemaidshair2",
		"bridemaidshair3"
	};
	
	/// <summary>
	/// Outfit per bridesmaid: row i holds the dress name in column 0 and the hair name in column 1,
	/// filled in InitContent.
	/// </summary>
	private string[,] mBridemaidsCloth = new string[3, 2];

	private Dictionary<string, string> mBridemaidsDesigndCloth;
	
	private GameObject mDanceMask;

	public GameObject singleClickBtn;
	public GameObject doubleClickBtn;
	
	private Vector3 CameraPos_Enter;
	private Quaternion CameraRot_Enter;

	/// <summary>
	/// True until the player has retried once; ShowDressScore uses it to allow only one try-again
	/// per visit.
	/// </summary>
	private bool isFristDance = true;
	/// <summary>
	/// Whether the try-again button on the score panel is live; ShowDressScore decides it and the
	/// Dance_TryAgain handler ignores the click when it is false.
	/// </summary>
	private bool isTryAgainGame;
	private bool mIsEntranceAnimating;

	private GameObject mNo1ScoreTotalObj;


	/// <summary>
	/// Set while the mini store is open; back then closes the store lock mask, and
	/// FristShowTimeEndOpenMiniStore waits until OnSceneLockMaskProcessFinished clears it on a
	/// purchase.
	/// </summary>
	private bool isShowMiniStore = false;
	/// <summary>
	/// Seconds subtracted from the dance clock when deciding which buttons are due, so time spent
	/// outside the dance does not make buttons appear early; nothing in this class changes it from
	/// 0.
	/// </summary>
	private float MiniStoreShowTime = 0;
	
	private GameSceneLockMask mGameSceneLockMask;


	/// <summary>
	/// Score parts shown on the result panel; the total is the sum of the four parts, and
	/// mBrideScoreLevel is that total divided by the sum of the four high scores below.
	/// </summary>
	private int mBrideTotalScore = 0;
	private int mBrideDanceScore = 0;
	private int mBrideDressScore = 0;
	private int mBrideMakeupScore = 0;
	private int mBrideSPAScore = 0;
	private float mBrideScoreLevel = 0;

	/// <summary>
	/// Maximum scores used as the denominator of mBrideScoreLevel; for example, with
	/// mDanceHighScore 300 the denominator is 180 + 180 + 180 + 300 = 840, so the 0.45 award
	/// threshold is reached at a total of 378.
	/// </summary>
	private int mSpaHighScore = 180;
	private int mMakeupHighScore = 180;
	private int mDressupHighScore = 180;
	/// <summary>
	/// Overwritten when dance data loads with three times the number of timeline entries, so the
	/// inspector value only matters if loading fails.
	/// </summary>
	public int mDanceHighScore = 460;
	
	#region Screenshot Timer
	private bool mRecordTimerStarted = false;
	private float mRecordTickTime = 0;
	private float mRecordSeconds = 0;
	#endregion

	/// <summary>
	/// Dance timeline file under StreamingAssets; the Beginner button sets the normal file and the
	/// Master button the hard one before the dance starts.
	/// </summary>
	private string mDanceDataFile = "dance_normal.json";
	
	
	public string screenshotCaptureObjectPrefabName = "common_screenshot_capture";

	/// <summary>
	/// Whole seconds, counted by PlayUpdate from the start of the entrance; StartEntrance picks one
	/// at random as the moment for the screenshot.
	/// </summary>
	private float[] mRandomTimeGroup = new float[]{
		29,30,38,50,60,
		72,65,66,72,77,
		93,100,111,125
	};//随机拍照的时间

	/// <summary>
	/// -1 means no screenshot second has been chosen yet, which keeps PlayUpdate from counting.
	/// </summary>
	private float mRecordTime = -1;//截图拍照时间

	/// <summary>
	/// Besides storing the controller, ensures the character has an idle animation player, adding
	/// one if missing, and disables it so the scene's own animation calls are not overridden.
	/// </summary>
	public override ITallenorSceneManagerController MainController {
		set {
			
			base.MainController = value;

			if (mGameMainController != null) {
				mCharacterAnimPlayers = new TallenorRoleIdleAnimationPlayer[mDancerNumber];
				mCharacterAnimPlayers[0] = mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
				if (mCharacterAnimPlayers[0] == null) {
					mCharacterAnimPlayers[0] = mCharacterTrans.gameObject.AddComponent<TallenorRoleIdleAnimationPlayer>();
				}
				mCharacterAnimPlayers[0].enabled = false;
			}
		}
	}

	/// <summary>
	/// The status is stored before the side effect starts, because the started coroutines and the
	/// back handler read mPlayStatus right away. ShowDressScore is started by name so that
	/// StopCoroutine("ShowDressScore") in the try-again handler can stop it; Unity only stops
	/// coroutines by string when they were started by string.
	/// </summary>
	void ChangePlayStatus(PlayStatus pPlayStatus) {
		mPlayStatus = pPlayStatus;
		switch (mPlayStatus) {
		case PlayStatus.ShowStart:
			StartCoroutine(StartEntrance());
			break;
		case PlayStatus.ShowScore:
			StartCoroutine("ShowDressScore");
			break;
		case PlayStatus.Dance:
			InitDanceData();
			break;
		case PlayStatus.GetAwards:
			StartCoroutine(ShowAward());
			break;
		}
	}

	/// <summary>
	/// Clears CopyDressStartPrepared until CreateDancers sets it again, then loads the dance level
	/// by name.
	/// </summary>
	protected override void Init() {
		base.Init();
		
		mData = GameData.SharedData;
		mDressController = TallenorDressController.SharedController;
		mGameMainController.CopyDressStartPrepared = false;

		UnityEngine.SceneManagement.SceneManager.LoadScene(DanceLevelName);
	}
	
	protected override void Clean() {
		base.Clean();
	}

	protected override void InitSceneElementTypes() {
		base.InitSceneElementTypes();
		// Adds UI and Content to the element types this scene owns, so the base class runs
		// InitUI/InitContent and their clean-up counterparts for it.
		mOwnedSceneElementTypes |= 
			SceneElementType.UI | 
				SceneElementType.Content;
	}
	
	protected override bool IsSceneReadyForExit {
		get {

			return base.IsSceneReadyForExit;
		}
	}
	
	/// <summary>
	/// Resets the result, finds the scene objects, starts with the effects hidden, subscribes to
	/// button scores, picks the bridesmaid outfits, and then starts the camera entrance and the
	/// characters. The effect objects are looked up by name and may be absent, hence the null
	/// checks.
	/// </summary>
	protected override void InitContent() {
		base.InitContent();
		mDanceResult = false;

		ChangePlayStatus(PlayStatus.Init);

		m3DSceneRoot = GameObject.Find("3D_Scene_Root");
		
		mDanceScene = GameObject.FindWithTag("DanceScene");
		EffectIce = GameObject.Find ("Effect_Ice");
		EffectFloor = GameObject.Find ("Effect_Floor");
		EffectScene = GameObject.Find ("Effect_Scene");

		if (EffectIce != null) {
			EffectIce.SetActive(false);
		}
		if (EffectScene != null) {
			EffectScene.SetActive(false);
		}
		if (EffectFloor != null) {
			EffectFloor.SetActive(false);
		}
		if (mAwardEffects != null) {
			mAwardEffects.SetActive(false);
		}
		// Static event raised by the dance buttons; CleanContent removes this handler again so the
		// event does not keep calling into this manager after the scene ends.
		DanceSceneButton.sendScore += AddScore;
		string[] tBridemaidsdress = new string[mBridemaidsdress.Length];

		// A single random dress index is drawn once, so the loop below gives every bridesmaid slot
		// the same dress.
		int tDressIndex = UnityEngine.Random.Range (0, mBridemaidsdress.Length);
		for (int i = 0; i < mBridemaidsdress.Length; i++) {
			tBridemaidsdress [i] = mBridemaidsdress [tDressIndex];
		}

		string[] tBridemaidshair = new string[mBridemaidshair.Length];

		// Hair is rotated instead, so each bridesmaid has a different one. For example, with
		// tHairShift = 1, slots 0, 1 and 2 get hair 3, 1 and 2 (tHairIndex -1 wraps to 2).
		int tHairShift = UnityEngine.Random.Range (0, mBridemaidshair.Length);
		for (int i = 0; i < mBridemaidshair.Length; i++) {
			int tHairIndex = i - tHairShift;
			if (tHairIndex < 0) {
				tHairIndex = tHairIndex + mBridemaidshair.Length;
			}
			tBridemaidshair [i] = mBridemaidshair [tHairIndex];
		}

		for (int i = 0; i < tBridemaidsdress.Length; i++) {
			mBridemaidsCloth [i, 0] = tBridemaidsdress [i];
			mBridemaidsCloth [i, 1] = tBridemaidshair [i];
		}

		// A fresh dictionary each time content is built, so re-entering the scene does not hit a
		// duplicate-key exception on Add.
		mEventTimes = new Dictionary<string, float> ();
		
		mEventTimes.Add ("firsShowtRead321", 0.5f);
		
		// 2. Camera settings.
		mCameraDanceTrans = GameObject.FindWithTag("CameraDance").transform;
		mCameraDancePosTrans = GameObject.FindWithTag("CameraDance_Pos").transform;
		mCameraDanceFocusTrans = GameObject.FindWithTag("CameraDance_Focus").transform;

		// Plays the camera's first entrance clip while the main camera follows its position and
		// focus markers.
		StartCoroutine (PlayCameraEntrance ());
		
		// 3. Characters settings.
		InitCharacters();
	}

	/// <summary>
	/// While the camera's entrance clip plays, moves the main camera to the animated position
	/// marker every frame and aims it at the focus marker, so the clip drives the view without
	/// being on the main camera itself.
	/// </summary>
	IEnumerator PlayCameraEntrance(){
		
		mCameraDanceTrans.GetComponent<Animation> ().Play ("entrance_00");
		while (mCameraDanceTrans.GetComponent<Animation> ().isPlaying) {
			mMainCamera.transform.position = mCameraDancePosTrans.position;
			mMainCamera.transform.LookAt (mCameraDanceFocusTrans.position);
			yield return  new WaitForEndOfFrame ();
		}

		yield return new WaitForEndOfFrame ();
    }
	
	/// <summary>
	/// Undoes everything the scene changed on shared objects: status None first, so the coroutines
	/// that poll the status stop; then the result report, audio, trails, cape and hidden dress
	/// parts, the idle players, character transform, pet shadow and assets. The base clean-up runs
	/// before the switch to the Empty level.
	/// </summary>
	protected override void CleanContent() {
		
		ChangePlayStatus(PlayStatus.None);
		
		mData.DanceSceneResult(mDanceResult);
		
		
		StopAnimFlowAudio();
		mGameMainController.PlayBgMusic(mData.BgMusicResourceName(GameBgMusicType.CoverAndMap), true);
		
		if (mAnimFlowRoles != null) {
			mAnimFlowRoles = null;
		}

		if (singleClickBtn != null) {
			singleClickBtn = null;
		}
		
		if (doubleClickBtn != null) {
			doubleClickBtn = null;
		}


		if (mLHandTrail != null) {
			Destroy (mLHandTrail);
			mLHandTrail = null;
		}
		
		if (mRHandTrail != null) {
			Destroy (mRHandTrail);
			mRHandTrail = null;
		}

		// Capes are hidden for the dance in InitCharacters; they are turned back on here.
		foreach (Transform tBodyItem in mCharacterTrans.GetComponentsInChildren<Transform>()) {
			if (tBodyItem.name.Contains ("cape")) {
				tBodyItem.GetComponent<SkinnedMeshRenderer>().enabled = true;
			}
		}



		if (mCharacterAnimPlayers [0] != null) {
			mCharacterAnimPlayers [0].enabled = true;
		}
		if (mCharacterRootTrans != null) {
			mCharacterRootTrans.GetComponent<WindowAutoYaw>().enabled = true;
		}
		if (mCharacterTrans != null) {
			mCharacterTrans.localPosition = Vector3.zero;
			mCharacterTrans.localRotation = Quaternion.identity;
			mCharacterTrans.localScale = Vector3.one;
		}

		DanceSceneButton.sendScore -= AddScore;

		
		// Reactivates the dress parts hidden by InitCharacters; entries that have since been
		// destroyed are skipped.
		foreach (SkinnedMeshRenderer tHideRender in mHideCategorys) {
			if (tHideRender != null) {
				tHideRender.gameObject.SetActive (true);
			}
		}
		
		GamePetController.ShareController.CharacterAnimPlayer.enabled = true;
		GameObject.Find ("doll_yinying(Clone)").GetComponent<MeshRenderer> ().enabled = true;

		ResumeShadows ();
		TallenorGlobalDefs.CleanUnusedAssets();

		Resources.UnloadUnusedAssets ();
		GC.Collect ();
		
		base.CleanContent();		
		
		UnityEngine.SceneManagement.SceneManager.LoadScene("Empty");
	}
	
	/// <summary>
	/// Prepares the character, pet and groom for the dance. It disables automatic yaw and idle
	/// animation, hides capes and the listed dress categories, creates the name label and
	/// animation-flow role, spawns the groom from the current groom data, fixes shadow heights, and
	/// attaches hidden trails to both finger bones. The bride and pet start 5 units to the left and
	/// are moved to the origin at step 2 of StartEntrance.
	/// </summary>
	private void InitCharacters() {

		GamePetController.ShareController.SetPetActive (true);
		GamePetController.ShareController.CharacterAnimPlayer.enabled = false;
		
		mCharacterRootTrans.gameObject.SetActive(true);
		mCharacterTrans.localPosition = new Vector3(0f, 0f, 0f);
		mCharacterTrans.localRotation = Quaternion.identity;		
		mCharacterTrans.localScale = Vector3.one;

		mCharacterRootTrans.GetComponent<WindowAutoYaw>().enabled = false;

		mCharacterTrans.gameObject.SetActive(true);

		foreach (Transform tBodyItem in mCharacterTrans.GetComponentsInChildren<Transform>()) {
			if (tBodyItem.name.Contains ("cape")) {
				tBodyItem.GetComponent<SkinnedMeshRenderer>().enabled = false;
			}
		}

		mHideCategorys = new List<SkinnedMeshRenderer> ();

		foreach (string tTempCategory in mData.danceHideCategorys) {

			SkinnedMeshRenderer tTempRenderer = FindCurDressedStyleMeshRenderer (tTempCategory);

			if (tTempRenderer != null) {
				tTempRenderer.gameObject.SetActive(false);
				mHideCategorys.Add (tTempRenderer);

			}
		}
		
		mPlayerName = string.Empty;
		
		mAnimFlowRoles = new TallenorAnimationFlowRole[mDancerNumber];
		mDanceNameObjects = new GameObject();
		
		mCharacterTrans.position = Vector3.zero;
		mAnimFlowRoles[0] = new TallenorAnimationFlowRole(mCharacterTrans.gameObject, mData.CharacterRootBoneName);
		mDanceNameObjects = TallenorGlobalDefs.AddChild(m3DSceneRoot, null, danceNamePrefab);
		mPlayerName = mData.CurrentPlayerDatas(mData.CurrentPlayerType).playerName;
		mDanceNameObjects.GetComponentInChildren<UILabel>().text = string.Empty;
		
		mDanceNameObjects.transform.localPosition = new Vector3(mDanceNameObjects.transform.localPosition.x,mDanceNameObjects.transform.localPosition.y, 0.5f);
		

		// The groom prefab and skin colour come from the groom data selected by CurrentGroomDress,
		// with the colour applied to the head and body meshes.
		GroomData tGroomData = mData.GetGroomDatas () [mData.CurrentGroomDress];

		mGroomTrans = AddDynamicChildObject<Transform> (this.m3DSceneRoot, Resources.Load (tGroomData.groomPerfab) as GameObject);
		SetSkinnedMeshRendererMainTextureColor (mGroomTrans, "head", tGroomData.groomSkinColor);
		SetSkinnedMeshRendererMainTextureColor (mGroomTrans, "body", tGroomData.groomSkinColor);
		
		mGroomTrans.localPosition = new Vector3(0f, 0f, 0f);
		mGroomTrans.name = "groom";
		// Puts the character's shadow just above the floor at y 0.001, so it does not z-fight with
		// the floor.
		if (mCharacterTrans.Find ("doll_yinying(Clone)") != null) {
			mCharacterTrans.Find ("doll_yinying(Clone)").GetComponent<MeshRenderer> ().enabled = true;
			mCharacterTrans.Find ("doll_yinying(Clone)").GetComponent<TallenorSceneObjectShadow> ().mShadowPositionY = 0.001f;
			mCharacterTrans.Find ("doll_yinying(Clone)").localPosition = new Vector3 (mCharacterTrans.Find ("doll_yinying(Clone)").localPosition.x,
			                                                                                   0.001f,
			                                                                                   mCharacterTrans.Find ("doll_yinying(Clone)").localPosition.z);
		}


		if (mGroomTrans.Find ("doll_yinying(Clone)") != null) {
			mGroomTrans.Find ("doll_yinying(Clone)").GetComponent<MeshRenderer> ().enabled = true;
		}
		mLHand = GameObject.Find ("doll L Finger4");
		mRHand = GameObject.Find ("doll R Finger4");

		// Both trails come from the TrailBox prefab parented to the finger bones found by name;
		// they stay inactive until the dance turns them on.
		mLHandTrail =TallenorGlobalDefs.AddChild (mLHand, Resources.Load ("TrailBox", typeof(GameObject)) as GameObject);
		mRHandTrail =TallenorGlobalDefs.AddChild (mRHand, Resources.Load ("TrailBox", typeof(GameObject)) as GameObject);

		mLHandTrail.SetActive (false);
		mRHandTrail.SetActive (false);

		mAnimFlowRoles[0].RoleObject.transform.localPosition = new Vector3(-5f, 0f, 0f);
		mGroomTrans.GetComponent<Animation> ().Play ("entrance_00");
		
		GamePetController.ShareController.CurPetTrans.localPosition = new Vector3(-5f, 0f, 0f);

		SetShadows ();
		StartCoroutine(CreateDancers());
	}
	
	/// <summary>
	/// Waits one frame per extra dancer, none with a single dancer, then marks copy-dress as
	/// prepared and moves to ShowStart, which starts the entrance.
	/// </summary>
	private IEnumerator CreateDancers() {
		for (int i = 1; i < mDancerNumber; i++) {
			yield return new WaitForEndOfFrame();
		}

		mGameMainController.CopyDressStartPrepared = true;
		ChangePlayStatus(PlayStatus.ShowStart);
	}
	
	/// <summary>
	/// Plays a dancer's entrance clip and then its entrance-cycle clip. The entrance-data arrays
	/// are indexed from 0 for dancer 1, hence pIndex - 1.
	/// </summary>
	private IEnumerator PlayCharacterEntanceAnimation(int pIndex) {

		int tIndex = pIndex - 1;
		mCharacterAnimPlayers[pIndex].StopAnimation();
		mCharacterAnimPlayers[pIndex].enabled = false;
		mAnimFlowRoles[pIndex].RoleObject.GetComponent<Animation>().Play(mData.mCharacterDanceEntanceAnimDatas[tIndex].AnimName);
		
		
		float animDuration = mAnimFlowRoles[pIndex].RoleObject.GetComponent<Animation>().GetClip(mData.mCharacterDanceEntanceAnimDatas[tIndex].AnimName).length;
		yield return new WaitForSeconds(animDuration);
		mAnimFlowRoles[pIndex].RoleObject.GetComponent<Animation>().Play(mData.mCharacterDanceEntanceCycleAnimDatas[tIndex].AnimName);
	}

	/// <summary>
	/// Entrance sequence. It waits for the scene transition, picks the random screenshot second and
	/// arms the one-second timer, then plays camera steps entrance_01 to entrance_05. Each step
	/// waits for the camera clip's length and also plays the same-named clip on bride, groom and
	/// pet where they have it. Afterwards it hides the home button and, unless the scene is locked,
	/// goes to the tutorial on a first visit or straight to the dance.
	/// </summary>
	private IEnumerator StartEntrance() {
		while (!mGameMainController.SceneSwitchTransitionFinished) {
			yield return new WaitForEndOfFrame();
		}
		
		if (GamePetController.ShareController.CurPetRootTrans.GetComponent<WindowAutoYaw> () != null) {
			GamePetController.ShareController.CurPetRootTrans.GetComponent<WindowAutoYaw>().enabled = false;
		}

		mRecordTime = mRandomTimeGroup[UnityEngine.Random.Range (0, mRandomTimeGroup.Length)];
		Debug.LogWarning ("xxxx " + mRecordTime);
		mRecordTimerStarted = true;
		// The first tick comes one second from now; PlayUpdate then counts whole seconds until
		// mRecordSeconds reaches mRecordTime.
		mRecordTickTime = Time.time + 1.0f;

		GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.Dance_Entrance), true);
		float tAnimClipLength = 0;
		
		// Keeps the main camera on the animated markers until the status leaves ShowStart.
		StartCoroutine (MoveCameraPos ());
		
		for (int i = 1; i < 6; i++) {

			if (i == 2) {
				mAnimFlowRoles[0].RoleObject.transform.localPosition = Vector3.zero;
				GamePetController.ShareController.CurPetTrans.localPosition = Vector3.zero;
				StartCoroutine (PlayDanceEffectForPrincess ());
			}
			Vector3 tPetPos = GamePetController.ShareController.CurPetTrans.localPosition;
			// Keeps the pet just below floor level during every entrance step.
			tPetPos.y = -0.0011f;
			GamePetController.ShareController.CurPetTrans.localPosition = tPetPos;

			tAnimClipLength = StartDesignAnim (i.ToString());
			string name = "entrance_0" + i.ToString ();
			if (mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().GetClip(name) != null) {
				mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().Play(name);
			}
			if (mGroomTrans.GetComponent<Animation>().GetClip(name) != null) {
				mGroomTrans.GetComponent<Animation>().Play(name);
			}
			if (GamePetController.ShareController.CurPetTrans.GetComponent<Animation> ().GetClip (name) != null) {
				GamePetController.ShareController.CurPetTrans.GetComponent<Animation> ().clip=
				GamePetController.ShareController.CurPetTrans.GetComponent<Animation> ().GetClip (name);
				
				GamePetController.ShareController.CurPetTrans.GetComponent<Animation> ().Play ();
			}
			yield return new WaitForSeconds (tAnimClipLength);
		}
		
		mHomeBtn.SetActive (false);
		iTween.MoveTo (mHomeBtn, iTween.Hash ("position", new Vector3 (-67, mHomeBtn.transform.localPosition.y, mHomeBtn.transform.localPosition.z), "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutElastic));

		mIsEntranceAnimating = false;

		// A locked scene stops here; OnStoreProcessEvent sets ShowStart again after a purchase or
		// restore unlocks it, which replays the entrance.
		if (!mSceneIsLocking) {

			mGroomTrans.localPosition = new Vector3(0f, 0f, 0f);
			mCharacterTrans.localPosition = new Vector3(0f, 0f, 0f);
			if (mData.isFristOpenInvitation) {
				ShowDanceTutorial ();
			} else {
				ChangePlayStatus (PlayStatus.Dance);
			}

		}
	}

	/// <summary>
	/// Plays "entrance_0" plus the step on the dance camera and returns that clip's length, which
	/// StartEntrance uses as the wait before the next step; for example, step "3" plays
	/// entrance_03.
	/// </summary>
	private float StartDesignAnim(string pAnimName) {
		
		string animName = "entrance_0" + pAnimName;
		mCameraDanceTrans.GetComponent<Animation>().Play(animName);
		
		return mCameraDanceTrans.GetComponent<Animation>()[animName].clip.length;
	}

	
	/// <summary>
	/// Polls mPlayStatus every frame, so it ends on its own once the status changes from ShowStart.
	/// </summary>
	IEnumerator MoveCameraPos(){
		while (mPlayStatus == PlayStatus.ShowStart) {
				mMainCamera.transform.position = mCameraDancePosTrans.position;
				mMainCamera.transform.LookAt (mCameraDanceFocusTrans.position);
				yield return  new WaitForEndOfFrame ();
			}
		}

	/// <summary>
	/// Puts bride and groom at the origin, plays photo_02_001 on both, waits for the bride's clip
	/// length, then plays photo_001 on both.
	/// </summary>
	IEnumerator BrideAndGroomEntranceAnim() {
		
		mGroomTrans.localPosition = new Vector3(0f, 0f, 0f);
		mCharacterTrans.localPosition = new Vector3(0f, 0f, 0f);
		
		mGroomTrans.GetComponent<Animation>().Play("photo_02_001");
		mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().Play("photo_02_001");
		AnimationClip tClip = mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().GetClip("photo_02_001");
		yield return new WaitForSeconds(tClip.length);
		
		mGroomTrans.GetComponent<Animation>().Play("photo_001");
		mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().Play("photo_001");
	}
	

	
	
	/// <summary>
	/// Opens the tutorial popup under the screen root, wires its buttons to the shared click
	/// handlers, and turns on a half-dark screen mask whose collider blocks touches behind it.
	/// </summary>
	private void ShowDanceTutorial() {
		
		mDanceTutorialObj = TallenorGlobalDefs.AddChild(GameMainController.SharedController.ScreenRootTrans.gameObject, mPopupDanceTutorial);
		iTween.ScaleFrom(mDanceTutorialObj, iTween.Hash("scale", Vector3.one * 0.01f, "time", 1f,  "easetype", iTween.EaseType.easeOutBack));
		
		GameUISpriteIDButton[] buttons = mDanceTutorialObj.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach (GameUISpriteIDButton item in buttons) {
			item.onWidgetClicked += OnSpriteButtonClicked;
			item.onWidgetPressed += OnSpriteButtonPressed;
			
		}
		if (mGameMainController != null) {
			mGameMainController.ScreenFadeMask(new Color(0f, 0f, 0f, 0.5f), 0.2f);
			mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = true;
		}		
	}
	/// <summary>
	/// Destroys the tutorial popup if present and clears the screen mask and its touch-blocking
	/// collider.
	/// </summary>
	private void HideDanceTutorial() {
		
		if (mDanceTutorialObj != null) {
			
			Destroy(mDanceTutorialObj);
			mDanceTutorialObj = null;
		}
		if (mGameMainController != null) {
			mGameMainController.ScreenFadeMask(new Color(0f, 0f, 0f, 0f), 0.0f);
			mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = false;
			
		}		
	}

	/// <summary>
	/// Computes the total score, plays the closing clip on bride, groom and the pet if it has one,
	/// and at a score level of 0.45 or more shows the award effects and creates a delayed
	/// screenshot capture. After 0.2 s, and 6.7 s more, it moves on to ShowScore.
	/// </summary>
	private IEnumerator ShowAward() {//获取各种奖
		CalculateBrideScore ();
		mAnimFlowRoles[0].RoleAnimation.Play("dance_xiemu");
		mGroomTrans.GetComponent<Animation>().Play("dance_xiemu");
		if (GamePetController.ShareController.CurPetTrans.GetComponent<Animation> ().GetClip ("dance_xiemu") != null) {
			GamePetController.ShareController.CurPetTrans.GetComponent<Animation> ().Play ("dance_xiemu");
		}
		if (mBrideScoreLevel >= 0.45f) {
			if (mAwardEffects != null) {
				// The effects carry their own AudioSource; it is muted when music is off so the
				// effect still shows silently.
				if (!mGameMainController.MusicIsOn && mAwardEffects.GetComponent<AudioSource> () != null) {
					mAwardEffects.GetComponent<AudioSource> ().mute = true;
				}
				mAwardEffects.SetActive (true);
			}
			if(mCongratulationEffects!=null){
				if (!mGameMainController.MusicIsOn && mCongratulationEffects.GetComponent<AudioSource> () != null) {
					mCongratulationEffects.GetComponent<AudioSource> ().mute = true;
				}
				mCongratulationEffects.SetActive(true);
			}
			if (mFireWorkEffects != null) {
				if (!mGameMainController.MusicIsOn && mFireWorkEffects.GetComponent<AudioSource> () != null) {
					mFireWorkEffects.GetComponent<AudioSource> ().mute = true;
				}
				mFireWorkEffects.SetActive (true);
			}
		}
		if(mBrideScoreLevel>=0.45f)
		{
			// A capture may already exist from the random-second timer in PlayUpdate; in that case
			// no second one is created.
			if (mGameScreenshotCapture != null) {
				Debug.LogWarning ("mGameScreenshotCapture is not null !!");
			}
			else {
				GameObject screenshotCaptureObject = Instantiate (Resources.Load (screenshotCaptureObjectPrefabName)) as GameObject;
				
				if (screenshotCaptureObject != null) {
					mGameScreenshotCapture = screenshotCaptureObject.GetComponent<GameScreenshotCapture>();
					mGameScreenshotCapture.delayShotCapture = true;
					mGameScreenshotCapture.onScreenshotProcessFinished += OnScreenshotProcessFinished;
					mIsScreenshotCapturing = true;
				}
			}

		}

		

		yield return new WaitForSeconds(0.2f);

		
		// The screen mask is faded only when no screenshot capture is running.
		if (mGameScreenshotCapture == null) {
			yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.clear, 0f));
		}
		yield return new WaitForSeconds(6.7f);
		ChangePlayStatus (PlayStatus.ShowScore);
		yield break;

	}

	/// <summary>
	/// Builds the score panel. It records how the player came from the dance, hides the award
	/// effects, plays the finished music, creates the panel, sets up try-again, and picks the groom
	/// picture. It then reveals the four part scores 0.3 s apart and counts the total up, plays a
	/// star animation and talk line by score band, and saves a new high score.
	/// </summary>
	private IEnumerator ShowDressScore() {//显示分数界面
		if (mData.IsFirstEndFromDance) {
			mData.IsFirstEndFromDance = false;
		} else {
			mData.IsEndFromDance = true;
		}
		if (mBrideScoreLevel >= 0.45f) {
			if (mAwardEffects != null) {
				mAwardEffects.SetActive (false);
			}
			if (mCongratulationEffects != null) {
				mCongratulationEffects.SetActive (false);
			}
			if (mFireWorkEffects) {
				mFireWorkEffects.SetActive (false);
			}
		}
		for (int i = 1; i < mDancerNumber; i++) {
			mCharacterAnimPlayers[i].enabled = true;
			mCharacterAnimPlayers[i].UpdateAnimationDatas(mData.CharacterDancePoseAnimPlayerData, true, true);
		}
		yield return new WaitForSeconds(0.3f);
		mGameMainController.PlayBgMusic(mData.BgMusicResourceName(GameBgMusicType.Dance_Finished), true);
		if (mGameScreenshotCapture == null) {
			yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.clear, 0.2f));
		}
		
		mFirstScore = mAnimFlowRoles[0].RoleObject;
		mScorePositionObj = GameObject.FindWithTag("DanceScorePos");
		
		
		mNo1ScoreTotalObj = TallenorGlobalDefs.AddChild (mScorePositionObj, Resources.Load ("UI - GameObject - ScoreTotal - NO1", typeof(GameObject)) as GameObject);


		
		// Try-again is offered when a reward ad is ready or all content is already owned, but
		// never after the player has retried once in this visit.
		isTryAgainGame = TallenorAdRewardController.SharedController.IsAdReady();
		if(GameData.SharedData.IsAllContentsObtained ())
		{
			isTryAgainGame = true;
		}
		if(!isFristDance)
		{
			isTryAgainGame=false;
		}
		// When try-again is not offered, the button gets the grey sprite and its collider is
		// disabled so it cannot be clicked.
		if(!isTryAgainGame){
			GameObject.Find ("try_again").GetComponent<GameUISpriteIDButton>().contentData.normalSprite="btn_try_again_rv_hui";
			GameObject.Find ("try_again").GetComponent<GameUISpriteIDButton>().contentData.selectedSprite="btn_try_again_rv_hui";
			GameObject.Find ("try_again").GetComponent<UISprite>().spriteName="btn_try_again_rv_hui";
			GameObject.Find ("try_again").GetComponent<UISprite>().MakePixelPerfect();
			GameObject.Find ("try_again").GetComponent<BoxCollider>().enabled=false;
		}else{
			GameObject.Find ("try_again").GetComponent<UISprite>().spriteName="btn_try_again_rv";
		}

		GameUISpriteIDButton[] buttons = mNo1ScoreTotalObj.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach (GameUISpriteIDButton item in buttons) {
			item.onWidgetClicked += OnSpriteButtonClicked;
			item.onWidgetPressed += OnSpriteButtonPressed;
		}
		if (TallenorGlobalDefs.Settings_MusicIsOn) {
			mNo1ScoreTotalObj.GetComponent<AudioSource> ().Play ();
		}

		GameObject tContentsObj = mNo1ScoreTotalObj.transform.Find ("UI - GameObject - Contents").gameObject;
		
		GameObject tHighScoreObj = tContentsObj.transform.Find ("UI - Sprite - NewHigh").gameObject;
		tHighScoreObj.SetActive (false);
		UILabel tDance = tContentsObj.transform.Find ("UI - Label - ScoreDance").GetComponent<UILabel> ();
		UILabel tDressUp = tContentsObj.transform.Find ("UI - Label - ScoreDressUp").GetComponent<UILabel> ();
		UILabel tMakeUp = tContentsObj.transform.Find ("UI - Label - ScoreMakeUp").GetComponent<UILabel> ();
		UILabel tSpa = tContentsObj.transform.Find ("UI - Label - ScoreSpa").GetComponent<UILabel> ();
		UILabel tTotal = tContentsObj.transform.Find ("UI - Label - ScoreTotal").GetComponent<UILabel> ();
		GameObject tPeopleTalk = GameObject.Find ("Texture - Talk - BG");
		// The groom portrait follows the current groom dress; any other dress value leaves the
		// texture unchanged.
		if (GameData.SharedData.CurrentGroomDress == GroomDreesType.Default) {
			GameObject.Find ("people").GetComponent<UITexture> ().mainTexture=Resources.Load ("ice_prince01",typeof(Texture)) as Texture;
		} else if (GameData.SharedData.CurrentGroomDress == GroomDreesType.Groom1) {
			GameObject.Find ("people").GetComponent<UITexture> ().mainTexture=Resources.Load ("ice_prince02",typeof(Texture)) as Texture;
		} else if (GameData.SharedData.CurrentGroomDress == GroomDreesType.Groom2) {
			GameObject.Find ("people").GetComponent<UITexture> ().mainTexture=Resources.Load ("ice_prince03",typeof(Texture)) as Texture;
		}

		tDance.text = mBrideDanceScore.ToString ();
		tDressUp.text = mBrideDressScore.ToString ();
		tMakeUp.text = mBrideMakeupScore.ToString ();
		tSpa.text = mBrideSPAScore.ToString ();
		tTotal.text = "0";
		tDance.enabled = false;
		tDressUp.enabled = false;
		tMakeUp.enabled = false;
		tSpa.enabled = false;
		tTotal.enabled = false;
		
		yield return new WaitForSeconds (1.0f);


		yield return new WaitForSeconds (0.3f);
		tDance.enabled = true;
		yield return new WaitForSeconds (0.3f);
		tDressUp.enabled = true;
		yield return new WaitForSeconds (0.3f);
		tMakeUp.enabled = true;
		yield return new WaitForSeconds (0.3f);
		tSpa.enabled = true;
		tTotal.enabled = true;
		float tBrideScore = mBrideTotalScore;
		float tCountScore = 0;
		AudioSource tAudioSource = tTotal.transform.GetComponentInChildren<AudioSource> ();
		if (TallenorGlobalDefs.Settings_MusicIsOn) {
			tAudioSource.Play ();
		}
		// Counts the total up in about 1.8 s whatever its size: each frame adds deltaTime × total
		// / 1.8, clamped to the total. For example, a total of 900 rises by 500 per second. A
		// total of 0 skips the loop.
		while (tCountScore < tBrideScore) {
			tCountScore += Time.deltaTime * tBrideScore / 1.8f;
			if (tCountScore > tBrideScore) {
				tCountScore = tBrideScore;
			}
			tTotal.text = ((int)tCountScore).ToString ();
			yield return new WaitForEndOfFrame ();
		}
		tAudioSource.Stop ();
		yield return new WaitForSeconds (0.3f);
		Animation tStarAni = tContentsObj.transform.Find ("UI - Obj - Stars").GetComponent<Animation> ();
		DanceShowPopelTalk tDanceShowPopelTalk=tContentsObj.GetComponentInChildren<DanceShowPopelTalk>();
		// Star bands are strictly greater-than: above 5000 five stars, above 4000 four, above 2000
		// three, above 1000 two, else one. Random.Range(0, 2) returns 0 or 1, so the top two bands
		// pick either talk line with equal chance.
		if (mBrideTotalScore > 5000) {
			tStarAni.Play ("Dance_UI_Star5");
			if(UnityEngine.Random.Range(0,2)==0){
				tDanceShowPopelTalk.setTalkActive(tDanceShowPopelTalk.mPerfectTalk);
			}else{
			tDanceShowPopelTalk.setTalkActive(tDanceShowPopelTalk.mAwesomeTalk);
			}
		} else if (mBrideTotalScore > 4000) {
			tStarAni.Play ("Dance_UI_Star4");
			if(UnityEngine.Random.Range(0,2)==0){
				tDanceShowPopelTalk.setTalkActive(tDanceShowPopelTalk.mPerfectTalk);
			}else{
				tDanceShowPopelTalk.setTalkActive(tDanceShowPopelTalk.mAwesomeTalk);
			}
		} else if (mBrideTotalScore > 2000) {
			tStarAni.Play ("Dance_UI_Star3");
			tDanceShowPopelTalk.setTalkActive(tDanceShowPopelTalk.mGoodTalk);
		} else if (mBrideTotalScore > 1000) {
			tStarAni.Play ("Dance_UI_Star2");
			tDanceShowPopelTalk.setTalkActive(tDanceShowPopelTalk.mGoodTalk);
		} else {
			tStarAni.Play ("Dance_UI_Star1");
			tDanceShowPopelTalk.setTalkActive(tDanceShowPopelTalk.mGoodTalk);
		}
		yield return new WaitForSeconds (1.0f);
		// GetInt returns 0 when no high score is stored, so the first positive total always counts
		// as a new high.
		int tHighScore = PlayerPrefs.GetInt ("HighScore");
		if (mBrideTotalScore > tHighScore) {
			tHighScoreObj.SetActive (true);
			if (TallenorGlobalDefs.Settings_MusicIsOn) {
				tHighScoreObj.GetComponent<AudioSource> ().Play ();
			}
			iTween.ScaleFrom (tHighScoreObj, iTween.Hash ("scale", Vector3.one * 10f, "time", 0.3f, "easetype", iTween.EaseType.easeOutCubic));
			yield return new WaitForSeconds (0.3f);

			PlayerPrefs.SetInt ("HighScore", mBrideTotalScore);
			mData.SaveRecord();
		}
		iTween.MoveTo (tPeopleTalk, iTween.Hash ("position", new Vector3 (260f, tPeopleTalk.transform.localPosition.y, tPeopleTalk.transform.localPosition.z), "islocal", true, "time", 1f, "easetype", iTween.EaseType.easeInOutElastic));
		yield return new WaitForSeconds (1.0f);
		if (mGameScreenshotCapture == null) {
			yield return StartCoroutine (mGameMainController.MainScreenMask.FadeMask (Color.clear, 0.2f));
		}
		ChangePlayStatus(PlayStatus.ShowScoreFinished);
		yield break;
	}

	/// <summary>
	/// Handler for go-on. With a total of 2000 or more it releases a waiting screenshot capture and
	/// marks the result as success. Below that it goes through OnScreenshotProcessFinished, which
	/// switches to the map.
	/// </summary>
	public void PlayGoOn(){
		mDanceMask.SetActive (false);

		if (mBrideTotalScore >= 2000) {
			if (mGameScreenshotCapture != null) {
				mGameScreenshotCapture.delayShotCapture = false;
			}
			
			mDanceResult = true;
			
		}else{
			
			OnScreenshotProcessFinished();
			
		}
	}

	/// <summary>
	/// Waits a frame, plays photo_001 on groom and bride, then photo_003 once the bride's clip has
	/// finished.
	/// </summary>
	private IEnumerator PlayAnimOnScoreLink() {
		yield return new WaitForEndOfFrame();

		mGroomTrans.GetComponent<Animation>().Play("photo_001");
		mCharacterTrans.GetComponent<Animation>().Play("photo_001");
		AnimationClip tAnimclip = mCharacterTrans.GetComponent<Animation>().GetClip("photo_001");
		yield return new WaitForSeconds(tAnimclip.length);

		mGroomTrans.GetComponent<Animation>().Play("photo_003");
		mCharacterTrans.GetComponent<Animation>().Play("photo_003");
	}
	
	/// <summary>
	/// Projects a dancer into UI world space. The screen point keeps only its x, so the result sits
	/// on the UI camera's horizontal line with y forced to 0. Dancers in role slots 1 and 2 are
	/// shifted 0.1 left and right.
	/// </summary>
	private Vector3 MainCameraWorldPosToUiCameraWorldPos(Transform pDancerTrans) {
		Vector3 tScreenPos = mMainCamera.WorldToScreenPoint(pDancerTrans.position);
		tScreenPos.y = 0;
		tScreenPos.z = 0;


		Camera tCamera = this.mMainController.SceneUIRootTrans.GetComponent<Camera>();
		Vector3 tPos = tCamera.ScreenToWorldPoint(tScreenPos);
		tPos.y = 0f;
		
		if (pDancerTrans == mAnimFlowRoles[1].RoleObject.transform) {
			tPos.x -= 0.1f;
		} else if (pDancerTrans == mAnimFlowRoles[2].RoleObject.transform) {
			tPos.x += 0.1f;
		}
		
		return tPos;
	}


	
	/// <summary>
	/// Finds the show-time and button-position anchors, shows the current score, and loads the
	/// selected timeline file from StreamingAssets asynchronously; the dance itself starts in
	/// DanceDataDownloadFinished.
	/// </summary>
	private void InitDanceData() {
		mShowTime = GameObject.FindWithTag("DanceShowTime");
		
		mTallenorScoreLabel.text = mDancerScores[0].ToString();

		mDancePositionObj = GameObject.FindWithTag("DanceButtonPos");
		
		
		TallenorDanceDataManager tManager = new TallenorDanceDataManager();
		string tFilePath = Path.Combine(Application.streamingAssetsPath, mDanceDataFile);
		
		StartCoroutine(tManager.DownloadDanceData(tFilePath, DanceDataDownloadFinished));
	}

	/// <summary>
	/// Callback from the loader. A null result or an empty AppDatas list only logs a warning, so
	/// the status stays Dance with no dance running. Otherwise it resets the run state, sets the
	/// dance high score to three per timeline entry, for example 120 entries give 360, and starts
	/// the dance.
	/// </summary>
	private void DanceDataDownloadFinished(TallenorDanceButtonIndexData pIndexData) {
		if (pIndexData == null) {
			Debug.LogWarning(this.GetType() + "->DanceDataDownloadFinished: index data download failed.");
			return;
		}
		
		if((pIndexData.AppDatas == null) || (pIndexData.AppDatas.Length <= 0)) {
			Debug.LogWarning(this.GetType() + "->DanceDataDownloadFinished: can NOT get app datas.");
			return;
		}
		
		mDanceIndexData = pIndexData;

		mIsDancing = false;
		mStartDanceTime = 0;
		mCurDanceBtnIndex = 0;

		mDanceHighScore = mDanceIndexData.AppDatas.Length * 3;
		StartCoroutine(StartDance());
	}
	/// <summary>
	/// Main dance loop. On a new run it clears the first-visit flags, slides in the pause button,
	/// starts the dance music and camera track, and resets the counters. Every 0.01 s it keeps the
	/// camera on its markers, advances the bride and groom through mCurDanceOrder, spawns due
	/// buttons and shows the 3-2-1 countdown. When the clip list is used up and the last clip has
	/// ended, it hides the dance UI and goes to GetAwards.
	/// </summary>
	private IEnumerator StartDance() {
		
		// The first-visit flags are cleared both in GameData and in PlayerPrefs so they stay
		// cleared after a restart.
		if (mData.isFristOpenInvitation) {
			mData.FirstFromDance = true;
			mData.isFristOpenInvitation = false;
			PlayerPrefs.SetInt ("isFristOpenInvitation", 0);

			mData.FirstFromCover = false;
			PlayerPrefs.SetInt ("FirstFromCover", 0);
		}

		iTween.MoveTo (mPauseDance.gameObject, iTween.Hash ("position", new Vector3 (67, mPauseDance.transform.localPosition.y, mPauseDance.transform.localPosition.z), "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutElastic));
		int[] tCurDanceOrderNumber = new int[2]{0,0};
		if (!mIsDancing) {
			mCurDanceOrder=mDanceOrder1;
			GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.Dance_Music), false);
			for (int i = 0; i < mDancerNumber; i++) {
				mCharacterAnimPlayers[i].StopAnimation();
				mCharacterAnimPlayers[i].enabled = false;
			}
			
			StartCoroutine (PlayCameraAnimation ());
			
			mIsDancing = true;
			mStartDanceTime = Time.time;
			mCurDanceBtnIndex = 0;
		
			mFristShowTime = false;
			mFristShowTimeEnd = false;
			
			mSecondShowTime = false;
			mSecondShowTimeEnd = false;

			mSecondShowRead321 = false;
			mThirdShowRead321 = false;
			
			mFristRead321 = false;
			mReadGo = false;
			isAngery = false;
			mMissCount = 0;
			mCombo = 0;
			mDanceResult = false;
			
			mDanceRanking.SetActive(true);
			mLHandTrail.SetActive(false);
			mRHandTrail.SetActive(false);
			
		}
		
		// The loop runs while clips remain or the last one is still playing. A new clip starts
		// only when the bride's animation has stopped, so each clip plays to its end before the
		// index moves on.
		while ((tCurDanceOrderNumber [0] < mCurDanceOrder.Length)  || mAnimFlowRoles [0].RoleObject.GetComponent<Animation> ().isPlaying) {
			
			mMainCamera.transform.position = mCameraDancePosTrans.position;
			mMainCamera.transform.LookAt (mCameraDanceFocusTrans.position);

			if (!mReadGoObj.GetComponent<Animation> ().isPlaying) {
					mReadGoObj.SetActive (false);
				}
				if (!mRead321Obj.GetComponent<Animation> ().isPlaying) {
					mRead321Obj.SetActive (false);
				}

				if (!mAnimFlowRoles [0].RoleObject.GetComponent<Animation> ().isPlaying) {
					mAnimFlowRoles [0].RoleObject.GetComponent<Animation> ().Play (mCurDanceOrder [tCurDanceOrderNumber [0]]);
					mGroomTrans.GetComponent<Animation> ().Play (mCurDanceOrder [tCurDanceOrderNumber [0]]);
					tCurDanceOrderNumber [0]++;
				}
				// Buttons are spawned one second before their ShowTime, measured on the dance
				// clock minus MiniStoreShowTime. For example, an entry with ShowTime 5 spawns once
				// 4 s have passed. The inner while lets several entries that fall due in the same
				// tick all spawn at once.
				while (mCurDanceBtnIndex < mDanceIndexData.AppDatas.Length && mDanceIndexData.AppDatas [mCurDanceBtnIndex].ShowTime - 1 <= Time.time - mStartDanceTime - MiniStoreShowTime) {
					
					if (mDanceIndexData.AppDatas [mCurDanceBtnIndex].oneButtonClickDatas != null)
							foreach (TallenorDanceOneButtonClickData tClickData in mDanceIndexData.AppDatas [mCurDanceBtnIndex].oneButtonClickDatas) {
								GameObject tBtnObj = TallenorGlobalDefs.AddChild (mDancePositionObj, singleClickBtn);
								DanceSceneButtonClick tButton = tBtnObj.GetComponent<DanceSceneButtonClick>();
								tButton.Init ();
								tButton.SetButtonPosition (tClickData, !isAngery);

							// With music off, the button's click sounds are disabled right after
							// it is created.
							if (!TallenorGlobalDefs.Settings_MusicIsOn) {
								foreach (UIPlaySound tPlay in tButton.GetComponentsInChildren<UIPlaySound>()) {
									tPlay.enabled = false;
								}
							}
							}
					if (mDanceIndexData.AppDatas [mCurDanceBtnIndex].twoButtonClickDatas != null)
							foreach (TallenorDanceTwoButtonClickData tTwoButtonClickData in mDanceIndexData.AppDatas [mCurDanceBtnIndex].twoButtonClickDatas) {
								GameObject tTwoButtonObj = TallenorGlobalDefs.AddChild (mDancePositionObj, doubleClickBtn);
								DanceSceneButtonDoubleClick tTwoButton = tTwoButtonObj.GetComponent<DanceSceneButtonDoubleClick> ();
								tTwoButton.init ();
								tTwoButton.setButtonPosition (tTwoButtonClickData, !isAngery);
							if (!TallenorGlobalDefs.Settings_MusicIsOn) {
								foreach (UIPlaySound tPlay in tTwoButton.GetComponentsInChildren<UIPlaySound>()) {
									tPlay.enabled = false;
								}
							}
							}
					mCurDanceBtnIndex++;
					}
				// The countdown shows once per run, after the time registered in mEventTimes;
				// mFristRead321 stops it from being restarted every tick.
				if (Time.time - mStartDanceTime >= mEventTimes ["firsShowtRead321"] && !mFristRead321) {
					mFristRead321 = true;
					mRead321Obj.SetActive (true);
					mRead321Obj.GetComponent<Animation>().Play ();
				}
				
				// WaitForSeconds uses scaled time, so with Time.timeScale at 0 from the pause
				// popup the loop stands still; Time.time does not advance either, so no buttons
				// fall due during a pause.
				yield return new WaitForSeconds (0.01f);
				
			}
		
		mDanceRanking.SetActive(false);
		mLHandTrail.SetActive (false);
		mRHandTrail.SetActive (false);
		mComboObj.SetActive (false);
		
		iTween.MoveTo(mPauseDance.gameObject, iTween.Hash("position", new Vector3(-67, mPauseDance.transform.localPosition.y, mPauseDance.transform.localPosition.z),"islocal", true, "time", 0.2f,  "easetype", iTween.EaseType.easeInOutElastic));

		yield return new WaitForEndOfFrame ();
		ChangePlayStatus(PlayStatus.GetAwards);
		yield break;
	}
	
	/// <summary>
	/// Plays camera clips dance_001 to dance_008 one after another, each to its end. Each clip
	/// starts the matching pet clip and the effect schedule in StartEffect. The heart particles
	/// play only during segment 4.
	/// </summary>
	private IEnumerator PlayCameraAnimation() {
		for (int danceIndex = 1; danceIndex < 9; danceIndex++) {

			mCameraDanceTrans.GetComponent<Animation>().Play("dance_00" + danceIndex);

			PlayPetAnimation(danceIndex);

			StartCoroutine ("StartEffect",danceIndex);

			if (danceIndex == 4&& mHeartsPartticleParentObj!=null) {
				ParticleSystem[] tSystem = mHeartsPartticleParentObj.GetComponentsInChildren<ParticleSystem> ();
				for(int i=0;i<tSystem.Length;i++){
					tSystem[i].Play();
				}
			}
			
			while (mCameraDanceTrans.GetComponent<Animation>().isPlaying) {
			
				yield return new WaitForEndOfFrame();
			}

			if (danceIndex == 4 && mHeartsPartticleParentObj != null) {
				ParticleSystem[] tSystem = mHeartsPartticleParentObj.GetComponentsInChildren<ParticleSystem> ();
				for(int i=0;i<tSystem.Length;i++){
					tSystem[i].Stop();
				}
			}
		}

	}


	/// <summary>
	/// Plays "dance_00" plus the index on the pet, only if the pet's Animation has a clip of that
	/// name.
	/// </summary>
	private void PlayPetAnimation(int index){

		if (GamePetController.ShareController.CurPetTrans.GetComponent<Animation> ().GetClip ("dance_00" + index) != null) {
			GamePetController.ShareController.CurPetTrans.GetComponent<Animation> ().clip = 
				GamePetController.ShareController.CurPetTrans.GetComponent<Animation> ().GetClip ("dance_00" + index);
			
			GamePetController.ShareController.CurPetTrans.GetComponent<Animation> ().Play ();
		}
	}

	/// <summary>
	/// Back handling, in priority order: the base class, the store, the mini-store mask, the
	/// tutorial (which starts the dance), the pause popup (which resumes). After that it depends on
	/// the status. The event is always reported as handled.
	/// </summary>
	public override bool ProcessBackEvent() {
		
		if (base.ProcessBackEvent()) {
			return true;
		}
		if (mStoreController.StoreIsProcessing) {
			GameStoreController.SharedController.ProcessBackEvent();
			return true;
		}

		if (isShowMiniStore) {
			GameStoreController.SharedController.onStoreProductButtonClickEvent-=OnStoreProductButtonClick;
			
			GameStoreController.SharedController.onStoreProcressButtonClickEvent-=OnStoreProcressButtonClick;


			UnityEngine.Object.FindObjectOfType<GameSceneLockMask>().ProcessBackEvent();
			
			return true;
		}
		
		if (mDanceTutorialObj != null) {
			HideDanceTutorial();
			ChangePlayStatus(PlayStatus.Dance);
			return true;
		}else if (mDancePauseObj != null) {
			mPaused = false;
			mPauseDance.IsOn = !mPaused;

			mGameMainController.ResumeBgMusic();
			Time.timeScale = 1;
			HidePausePopup();
			return true;
		}

		Debug.LogWarning(mPlayStatus);
		// On the score screen, back goes on as its go-on button does.
		if (mPlayStatus == PlayStatus.ShowScore) {
			PlayGoOn ();
			return true;
		}

		// During the entrance or the dance, back opens the pause popup. In any other status it
		// leaves for the map, and the screenshot check still runs after that.
		if (mPlayStatus == PlayStatus.Dance || mPlayStatus == PlayStatus.ShowStart) {
			ShowPausePopup ();
		} else {
			PSDKAnimationScene("Dance_Click_Home_through_Pause");
			PSDKBackToMapFromScene("DancePause");
			mGameMainController.WillSwitchNextScene(GameSceneId.Map);
						
			PlayEnd();
		}
		
		if (mIsScreenshotCapturing) {
			
			if (mGameScreenshotCapture != null) {
				mGameScreenshotCapture.ProcessBackEvent();
			}
			
			return true;
		}
		
		return true;
	}
	
	protected override bool AllowUITouch {
		get {
			// UI touches are accepted only while the scene is in ScenePlay and the base allows
			// them.
			return (mSceneStatus == SceneStatus.ScenePlay) && base.AllowUITouch;
		}
	}

	/// <summary>
	/// Effect schedule for each camera segment, run as its own coroutine so the waits overlap the
	/// camera clip. For example, segment 3 plays the floor at 0 s for 3.5 s, the ice at 3.5 s, and
	/// the scene lights at 9.5 s for 13 s. Segment 4 has no effect here.
	/// </summary>
	private IEnumerator StartEffect(int index){
		
		switch (index) {
			case 1:
					PlayDanceEffect(5f, 3);
					
				break;
			case 2:
					yield return new WaitForSeconds(5f);
					PlayDanceEffect(3.5f, 2);
					break;
            case 3:
					
					PlayDanceEffect (3.5f, 2);
					yield return new WaitForSeconds (3.5f);
					PlayDanceEffect (6f, 1);
					yield return new WaitForSeconds (6f);
					PlayDanceEffect (13f, 3);
					
					break;
			case 4:
					break;
			case 5:

					PlayDanceEffect(6f, 1);
					break;
			case 6:
					PlayDanceEffect(6f, 1);
					yield return new WaitForSeconds(6f);
					PlayDanceEffect (3.5f, 2);
					break;
			case 7:
					yield return new WaitForSeconds(4f);
					PlayDanceEffect (3.5f, 2);
					break;
			case 8:
					yield return new WaitForSeconds(6f);
					PlayDanceEffect (3.5f, 2);
					break;
		default:
			break;
		}

	}

	//特殊处理没有音效的动画
	private IEnumerator PlayDanceEffectForPrincess(){
		// The floor effect's position and active state are saved so they can be restored after
		// this one-off placement.
		Vector3 tFloorPos = EffectFloor.transform.localPosition;
		bool tFloorWasActive=EffectFloor.activeSelf;
		EffectFloor.transform.localPosition = new Vector3 (0.055f, 0.05f, -0.62f);
		EffectFloor.SetActive(true);
		if (EffectFloor.GetComponent<AudioSource> () != null && TallenorGlobalDefs.Settings_MusicIsOn) {
			EffectFloor.GetComponent<AudioSource> ().Play ();

		}
		EffectFloor.GetComponentInChildren<Animation>().Play();
		yield return new WaitForSeconds (3.5f);

		// Rewinds the floor animation so its next play starts from the first frame.
		if (EffectFloor.GetComponentInChildren<Animation> () != null) {
			EffectFloor.GetComponentInChildren<Animation> ().Rewind ();
		}
		EffectFloor.transform.localPosition = tFloorPos;
		EffectFloor.SetActive (tFloorWasActive);
	}


	//index：1，冰山 2，地板 3，灯光
    private void PlayDanceEffect(float time, int index){
		// Turns on the chosen effect, plays its AudioSource only when music is on, and starts its
		// particles or animations. Other index values do nothing but still pass through to
		// StopDanceEffect.
		switch (index) {
			case 1:
			EffectIce.SetActive(true);
			if (EffectIce.GetComponent<AudioSource> () != null && TallenorGlobalDefs.Settings_MusicIsOn) {
				EffectIce.GetComponent<AudioSource> ().Play ();
			}
			foreach (ParticleSystem tParticle in EffectIce.GetComponentsInChildren<ParticleSystem>()) {
				
				tParticle.Play();
			}
				
				break;
			case 2:
			EffectFloor.SetActive(true);
			if (EffectFloor.GetComponent<AudioSource> () != null && TallenorGlobalDefs.Settings_MusicIsOn) {
				EffectFloor.GetComponent<AudioSource> ().Play ();
			}
			EffectFloor.GetComponentInChildren<Animation>().Play();
				break;
			case 3:
			EffectScene.SetActive(true);
			if (EffectScene.GetComponent<AudioSource> () != null && TallenorGlobalDefs.Settings_MusicIsOn) {
				EffectScene.GetComponent<AudioSource> ().Play ();
			}
			// Scene lights animate the Animation components under EffectIce, and case 3 of
			// StopDanceEffect stops those same ones.
			foreach (Animation a in EffectIce.GetComponentsInChildren<Animation>()) {
				a.Play();
			}
				
				break;
		default:
				break;
		}
		
		// Index 1 (ice) is never stopped by StopDanceEffect, so the ice stays active once shown.
		StartCoroutine(StopDanceEffect(time,index));

    }

	//index：1，冰山 2，地板 3，灯光
    private IEnumerator StopDanceEffect(float time, int index){


		// For the floor and the scene lights, waits the given time and then turns the effect off;
		// the scene-light case also stops the Animation components it started on EffectIce.
		switch (index) {
			case 1:
					
					break;
			case 2:
					yield return new WaitForSeconds(time);
					EffectFloor.SetActive(false);
					break;
			case 3:
					
					yield return new WaitForSeconds(time);
					foreach (Animation am in EffectIce.GetComponentsInChildren<Animation>()) {
						am.Stop();
					}
					EffectScene.SetActive(false);
					
					break;
		default:
				break;
		
		
		}
		
    }

	/// <summary>
	/// Handles the dance buttons. Clicks are ignored while the status is None. Any button not
	/// listed falls through to the base class.
	/// </summary>
	protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton) {
		

		if (mPlayStatus == PlayStatus.None) {
			return false;
		}
		bool result = true;
		switch (pButton.ButtonId) {
		case GameButtonId.Dance_Photo:
				break;
		case GameButtonId.Dance_Start:
			break;
		case GameButtonId.Dance_TryAgain:
			if (!isTryAgainGame) {
				break;
			}
			// When the next scene is already open to the player, the retry runs at once; otherwise
			// a rewarded video must play and report success before the same reset runs. Both paths
			// stop the score coroutine, remove the score panel with its handlers, zero the
			// counters and scores, and start the dance again.
			if (mData.IsSceneReleasedAllowEnter (GameSceneId.GroomDress)) {
				isFristDance = false;
					StopCoroutine ("ShowDressScore");

			mDanceMask.SetActive(false);
			if (mNo1ScoreTotalObj != null) {
				GameUISpriteIDButton[] buttons = mNo1ScoreTotalObj.GetComponentsInChildren<GameUISpriteIDButton>();
				foreach (GameUISpriteIDButton item in buttons) {
					item.onWidgetClicked -= OnSpriteButtonClicked;
					item.onWidgetPressed -= OnSpriteButtonPressed;
				}
				Destroy (mNo1ScoreTotalObj);
			}

			mFinalScoreMenuObj.SetActive(false);
			mDanceNameObjects.SetActive(true);

			mGoodCount = 0;
			mCoolCount = 0;
			mPerfectCount = 0;
			mMissCount = 0;
			mCombo = 0;

			for (int i = 0; i < mDancerScores.Length; i++) {
				mDancerScores[i] = 0;
			}
			ChangePlayStatus(PlayStatus.Dance);
			}else{
			
			StartCoroutine(TallenorAdRewardController.SharedController.PlayRewardVideo(delegate(bool pResult) {
				if (pResult) {
					isFristDance = false;
					StopCoroutine ("ShowDressScore");

					mDanceMask.SetActive(false);
					if (mNo1ScoreTotalObj != null) {
						GameUISpriteIDButton[] buttons = mNo1ScoreTotalObj.GetComponentsInChildren<GameUISpriteIDButton>();
						foreach (GameUISpriteIDButton item in buttons) {
							item.onWidgetClicked -= OnSpriteButtonClicked;
							item.onWidgetPressed -= OnSpriteButtonPressed;
						}
						Destroy (mNo1ScoreTotalObj);
					}
					
					mFinalScoreMenuObj.SetActive(false);
					mDanceNameObjects.SetActive(true);
					
					mGoodCount = 0;
					mCoolCount = 0;
					mPerfectCount = 0;
					mMissCount = 0;
					mCombo = 0;
					
					for (int i = 0; i < mDancerScores.Length; i++) {
						mDancerScores[i] = 0;
					}
					ChangePlayStatus(PlayStatus.Dance);
				}


				}));
				}

			break;
		case GameButtonId.Dance_Pause:
			ShowPausePopup ();
			break;
		// Beginner picks the normal timeline and shows the tutorial on a first visit; Master picks
		// the hard timeline and skips the tutorial.
		case GameButtonId.Dance_Beginner:
			mDanceMask.SetActive(false);
			mDanceDataFile = "dance_normal.json";
			if (mData.isFristOpenInvitation) {
				ShowDanceTutorial();
			}else{
				ChangePlayStatus(PlayStatus.Dance);
			}
			break;
		case GameButtonId.Dance_Master:
			mDanceMask.SetActive(false);
			mDanceDataFile = "dance_hard.json";
			ChangePlayStatus(PlayStatus.Dance);
			break;
		case GameButtonId.Dance_Continue:
			// Continue undoes ShowPausePopup: clears the paused flag, resumes music and time, and
			// removes the popup.
			Debug.LogWarning("GameButtonId.Dance_Continue");
			mPaused = false;
			mPauseDance.IsOn = !mPaused;
			
			mGameMainController.ResumeBgMusic();
			Time.timeScale = 1;
			HidePausePopup();
			break;
		case GameButtonId.Dance_Map:

			// Map first resumes exactly as Continue does, so the game does not leave with
			// Time.timeScale at 0, then reports and switches to the map.
			mPaused = false;
			mPauseDance.IsOn = !mPaused;
			
			mGameMainController.ResumeBgMusic();
			Time.timeScale = 1;
			HidePausePopup();

			PSDKAnimationScene("Dance_Click_Home_through_Pause");
			PSDKBackToMapFromScene("DancePause");
			mGameMainController.WillSwitchNextScene(GameSceneId.Map);
				
			PlayEnd();
			break;
		case GameButtonId.Dance_Tutorial_Close:
			mDanceMask.SetActive(false);

			HideDanceTutorial();
			ChangePlayStatus(PlayStatus.Dance);
			break;
		case GameButtonId.Dance_GoOn:
				PlayGoOn();
				break;
		default:
			result = false;
			break;
		}
		if (!result) {
			result = base.ProcessButtonClick(pButton);
		}
		return result;
	}

	protected override void InitSceneGestureTypes() {
		base.InitSceneGestureTypes();
		// Adds tap, drag and pinch to the gestures this scene accepts.
		mValidGestureTypes |= (TallenorGestureType.Tap | TallenorGestureType.Drag | TallenorGestureType.Pinch);
	}

	protected override bool AllowSceneTouch {
		get {
			// Scene touches are blocked while a screenshot capture is in progress.
			return !mIsScreenshotCapturing && base.AllowSceneTouch;
		}
	}
	
	protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture) {
		if (base.ProcessSceneTapAfterBase(pTapGesture)) {
			return true;
		}

		// A tap leads to the awards only in the DanceFinished status; the finished score screen
		// ignores it, so its awards and score panel do not run a second time.
		if (mPlayStatus == PlayStatus.DanceFinished) {
			ChangePlayStatus(PlayStatus.GetAwards);
			return false;
		}
		
		return true;
	}
	
	protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture) {
		if (base.ProcessSceneDragAfterBase(pDragGesture)) {
			return true;
		}
		
		// Every drag phase is accepted with no scene effect.
		switch (pDragGesture.Phase) {
		case ContinuousGesturePhase.Started:
			break;
		case ContinuousGesturePhase.Updated:
			break;
		case ContinuousGesturePhase.Ended:
			break;
		case ContinuousGesturePhase.None:
		default:
			break;
		}
		
		return true;
	}
	
	protected override bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture) {
		if (base.ProcessScenePinchAfterBase(pPinchGesture)) {
			return true;
		}
		
		return true;
	}

	/// <summary>
	/// Called when the screenshot flow finishes, and by PlayGoOn for low scores. It drops the
	/// capture, asks for an asset clean-up, re-enables scene touch, and enters the map.
	/// </summary>
	private void OnScreenshotProcessFinished() {
		mGameScreenshotCapture = null;
		
		mGameMainController.RequestCleanAssets();
		mIsScreenshotCapturing = false;
		EnterGameScene(GameSceneId.Map);
	}
	/// <summary>
	/// Stops the explosion particle set or the heart particle set, depending on the flag.
	/// </summary>
	private void OnParticleFinished(bool pIsExplosion) {
		if (pIsExplosion) {
				foreach (ParticleSystem tParticle in mExplosionParticles) {
					tParticle.Stop();
				}
			} else {

				foreach (ParticleSystem tParticle in mHeartParticles) {
					tParticle.Stop();
				}

			}

	}
	
	/// <summary>
	/// Stops the particles, fades the screen to white, and then switches to the map.
	/// </summary>
	private IEnumerator OnSceneFinish(bool pIsExplosion) {
		OnParticleFinished(pIsExplosion);
		yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.white, 0.2f));
		mGameMainController.WillSwitchNextScene(GameSceneId.Map);
				
		PlayEnd();
	}
	
	/// <summary>
	/// Plays a clip from Resources on the character. It does nothing when music is off or the clip
	/// is missing, and adds a fully 2D AudioSource (spatialBlend 0) the first time.
	/// </summary>
	private void PlayAnimFlowAudio(string pAudioResName, bool pIsLooped = false) {
		
		if (!TallenorGlobalDefs.Settings_MusicIsOn) {
			return;
		}
		
		AudioSource tAudioSource = mCharacterTrans.GetComponent<AudioSource>();
		
		if (tAudioSource == null) {
			tAudioSource = mCharacterTrans.gameObject.AddComponent<AudioSource>();
			tAudioSource.spatialBlend = 0f;
		}
		
		AudioClip tAudioClip = Resources.Load(pAudioResName, typeof(AudioClip)) as AudioClip;
		if (tAudioClip == null) {
			return;
		}
		
		tAudioSource.clip = tAudioClip;
		
		tAudioSource.loop = pIsLooped;
		tAudioSource.Play();
	}
	
	/// <summary>
	/// Stops the character's clip, unloads that clip asset and clears it; it returns early if there
	/// is no character, no source or no clip.
	/// </summary>
	private void StopAnimFlowAudio() {
		
		if (mCharacterTrans == null) {
			return;
		}
		
		AudioSource tAudioSource = mCharacterTrans.GetComponent<AudioSource>();
		if (tAudioSource == null) {
			return;
		}
		
		if (tAudioSource.clip == null) {
			return;
		}
		
		tAudioSource.Stop();
		tAudioSource.loop = false;		
		Resources.UnloadAsset(tAudioSource.clip);
		tAudioSource.clip = null;
	}
	
	/// <summary>
	/// When the app returns from the background during the dance, the pause popup is shown so play
	/// does not go on unattended.
	/// </summary>
	private void OnApplicationPause(bool paused) {
		
		if ((mPlayStatus == PlayStatus.Dance) && !paused) {
				ShowPausePopup ();
				return;
		}
	}
	
	/// <summary>
	/// Opens the pause popup once; mPaused makes a second call do nothing. It pauses music, wires
	/// the popup buttons, dims and blocks the screen, and sets Time.timeScale to 0. The popup's
	/// scale tween ignores time scale so it still animates while paused.
	/// </summary>
	private void ShowPausePopup() {
		
		if (mPaused) {
			return;
		}
		mPaused = true;
		mPauseDance.IsOn = !mPaused;
		
		mGameMainController.PauseBgMusic();
		
		mDancePauseObj = TallenorGlobalDefs.AddChild(GameMainController.SharedController.ScreenRootTrans.gameObject, mPopupDancePause);
		mDancePauseObj.transform.localPosition = new Vector3(0f, 0f, -1f);
		iTween.ScaleFrom(mDancePauseObj, iTween.Hash("scale", Vector3.one * 0.01f, "time", 1f,  "easetype", iTween.EaseType.easeOutBounce, "ignoretimescale", true));
		
		GameUISpriteIDButton[] buttons = mDancePauseObj.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach (GameUISpriteIDButton item in buttons) {
			item.onWidgetClicked += OnSpriteButtonClicked;
			item.onWidgetPressed += OnSpriteButtonPressed;
			
		}
		if (mGameMainController != null) {
			mGameMainController.ScreenFadeMask(new Color(0f, 0f, 0f, 0.5f), 0.2f);
			mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = true;
		}		

		Time.timeScale = 0;
	}
	
	/// <summary>
	/// Unhooks and destroys the pause popup after clearing its textures and unloading unused
	/// assets, then clears the screen mask. It does not restore Time.timeScale; callers do that.
	/// </summary>
	private void HidePausePopup() {
		
		if (mDancePauseObj != null) {
			GameUISpriteIDButton[] buttons = mDancePauseObj.GetComponentsInChildren<GameUISpriteIDButton>();
			foreach (GameUISpriteIDButton item in buttons) {
				item.onWidgetClicked -= OnSpriteButtonClicked;
				item.onWidgetPressed -= OnSpriteButtonPressed;
				
			}
			UITexture[] tTextures = mDancePauseObj.GetComponentsInChildren<UITexture>();
			foreach (UITexture item in tTextures) {
				item.mainTexture=null;
				
			}
			Resources.UnloadUnusedAssets();
			Destroy(mDancePauseObj);
			mDancePauseObj = null;
		}
		
		if (mGameMainController != null) {
			mGameMainController.ScreenFadeMask(new Color(0f, 0f, 0f, 0f), 0f);
			mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = false;
		}		
	}

	/// <summary>
	/// A purchase or restore that unlocks a locked scene restarts the entrance through ShowStart.
	/// </summary>
	private void OnStoreProcessEvent(GameStoreController.EventState pState) {
		if (pState == GameStoreController.EventState.BuySuccessful || pState == GameStoreController.EventState.Restored) {
			if (mSceneIsLocking && !ShouldLockScene) {
				mSceneIsLocking = false;
				ChangePlayStatus(PlayStatus.ShowStart);
			}
		}
	}

	private void OnStoreProductButtonClick(string pBtnName) {
		
	}


	private void OnStoreProcressButtonClick(GameStoreController.EventState pStatus) {

		
	}

	/// <summary>
	/// Opens the mini store once. It clears the first-time flag in data and PlayerPrefs, subscribes
	/// to store events, and creates a lock mask owned by this scene. Then it waits while
	/// isShowMiniStore is set.
	/// </summary>
	private IEnumerator FristShowTimeEndOpenMiniStore() {
		mGameMainController.PauseBgMusic ();
		mData.isFristShowTimeEndOpenMiniStore = false;
		
		PlayerPrefs.SetInt ("isFristShowTimeEndOpenMiniStore", 0);
		
		GameStoreController.SharedController.onStoreProductButtonClickEvent+=OnStoreProductButtonClick;

		GameStoreController.SharedController.onStoreProcressButtonClickEvent+=OnStoreProcressButtonClick;

		GameObject sceneLockMaskObject = Instantiate(Resources.Load(sceneLockMaskObjectPrefabName)) as GameObject;
		
		if (sceneLockMaskObject != null) {
			mGameSceneLockMask = sceneLockMaskObject.GetComponent<GameSceneLockMask>();
			mGameSceneLockMask.OwenerSceneId = GameSceneId.Dance;
			mGameSceneLockMask.mSelfLockMaskType = GameSceneLockMaskType.ShowMiniStoreFirst;
			mGameSceneLockMask.onSceneLockMaskProcessFinished += OnSceneLockMaskProcessFinished;
		}
		while (isShowMiniStore) {
			yield return new WaitForEndOfFrame ();
		}
	}


	/// <summary>
	/// Unsubscribes the store events set up by FristShowTimeEndOpenMiniStore and drops the mask.
	/// The map button shows an interstitial and leaves for the map; a successful mini-store
	/// purchase clears isShowMiniStore so the waiting coroutine ends.
	/// </summary>
	protected override void OnSceneLockMaskProcessFinished(GameButtonId pButtonId) {
		GameStoreController.SharedController.onStoreProductButtonClickEvent-=OnStoreProductButtonClick;
		
		GameStoreController.SharedController.onStoreProcressButtonClickEvent-=OnStoreProcressButtonClick;
		
		mGameSceneLockMask = null;
		
		mGameMainController.RequestCleanAssets ();
		switch (pButtonId) {
		case GameButtonId.Common_Map:
			CytarenSdk.Instance.ShowInterstitial ();
			EnterGameScene(GameSceneId.Map);
			break;
		case GameButtonId.Store_Mini_BuySucceed:

			isShowMiniStore = false;
			break;
		}
	}

	/// <summary>
	/// Reads the SPA, makeup and dress-up scores from the score manager, adds the dance score
	/// collected by AddScore, and divides by the sum of the four high scores. For example, parts
	/// 150, 160, 170 and 300 with a dance maximum of 360 give 780 / 900, about 0.87.
	/// </summary>
	private void CalculateBrideScore() {
		int tAllScore = mSpaHighScore + mMakeupHighScore + mDressupHighScore + mDanceHighScore;

		mBrideSPAScore = GameScoreManager.SharedScore.SceneScore (GameSceneNames.SPA);

		mBrideMakeupScore = GameScoreManager.SharedScore.SceneScore (GameSceneNames.MakeUp);

		mBrideDressScore = GameScoreManager.SharedScore.SceneScore (GameSceneNames.DressUp);


		mBrideTotalScore = mBrideSPAScore+mBrideMakeupScore+mBrideDressScore+mBrideDanceScore;
		mBrideScoreLevel = (float)mBrideTotalScore / tAllScore;
	}

	/// <summary>
	/// Score callback from the dance buttons. A score of 0 is a miss: it breaks the combo and
	/// counts a miss only when pCanClick is true. Scores 10, 30 and 50 count as good, cool and
	/// perfect, add to the combo, and show the combo badge from the second hit on unless
	/// mIsShowTimed. For example, hits of 50, 30 and 10 give combo 3 and a score of 90.
	/// </summary>
	private void AddScore(int pScore, bool pCanClick){
		if (pScore == 0) {

			if(pCanClick)
			mMissCount ++;
			mCombo = 0;
			mComboObj.SetActive (false);
		} else {
			if(pScore == 10)
			mGoodCount++;
			if(pScore == 30)
			mCoolCount++;
			if(pScore == 50)
			mPerfectCount++;

			mMissCount = 0;
			mCombo ++;
			if(mCombo>1 && !mComboObj.activeSelf && !mIsShowTimed){
				mComboObj.SetActive(true);
			}
			ComboLabel.text = mCombo.ToString ();
		}
		mDancerScores [0] += pScore;
		mBrideDanceScore = mDancerScores [0];
		mTallenorScoreLabel.text = mDancerScores [0].ToString ();
	}

	/// <summary>
	/// Saves the camera pose so CleanUI can restore it, finds the UI objects by name, starts the
	/// overlays hidden, wires every sprite button and the pause switch to the shared handlers, and
	/// subscribes to store events.
	/// </summary>
	protected override void InitUI() {
		base.InitUI();
		CameraPos_Enter = mMainCamera.transform.position;
		CameraRot_Enter = mMainCamera.transform.localRotation;
		mFinalScoreMenuObj = GameObject.Find("UI Panel - Popup DanceContinue");
		mDanceRanking = GameObject.Find("UI - Texture - Score BG");

		mTallenorScoreLabel = GameObject.Find("Label - Tallenor - Score").GetComponent<UILabel>();

		mDanceRanking.SetActive(false);

		mReadGoObj = GameObject.Find("UI - Texture - Read GO");
		mRead321Obj = GameObject.Find("UI - Texture - 321");
		mHomeBtn = GameObject.Find ("UI - Sprite Button (map)");
		mDanceMask = GameObject.Find("UI - Texture - Mask");
		
		mCongratulationEffects = GameObject.Find ("CongratulationParticle");
		mFireWorkEffects = GameObject.Find ("Puppy_fireworks_001");
		if(mCongratulationEffects!=null){
			mCongratulationEffects.SetActive(false);
		}
		if (mFireWorkEffects != null) {
			mFireWorkEffects.SetActive(false);
		}
		mDanceMask.SetActive(false);
		
		mComboObj = GameObject.Find("Sprite - Combo");
		ComboLabel = GameObject.Find("Label - Number").GetComponent<UILabel>();

		// 1. Buttons.
		mPauseDance = mUiRootTrans.GetComponentInChildren<GameUISwitchSpriteIDButton>();

		mPauseDance.onWidgetClicked += OnSwitchSpriteButtonClicked;
		mPauseDance.onWidgetPressed += OnSwitchSpriteButtonPressed;

		GameUISpriteIDButton[] buttons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach (GameUISpriteIDButton item in buttons) {
			item.onWidgetClicked += OnSpriteButtonClicked;
			item.onWidgetPressed += OnSpriteButtonPressed;
		}
		
		mFinalScoreMenuObj.SetActive(false);
		
		// 2.
		mReadGoObj.SetActive(false);
		mRead321Obj.SetActive(false);
		mComboObj.SetActive(false);
		
		mStoreController.onStoreEvent += OnStoreProcessEvent;
		
		mHeartsPartticleParentObj = GameObject.Find("Particle_light_004");
	}
	
	/// <summary>
	/// Restores the camera pose saved in InitUI, zeroes the scores, unsubscribes from the store,
	/// drops the prefab references, and turns the pet's idle animation and shadow back on before
	/// the base clean-up.
	/// </summary>
	protected override void CleanUI() {
		mMainCamera.transform.position = CameraPos_Enter;
		mMainCamera.transform.localRotation = CameraRot_Enter;
		for (int i = 0; i < mDancerScores.Length; i++) {
			
			mDancerScores[i] = 0;
		}
		mStoreController.onStoreEvent -= OnStoreProcessEvent;
		singleClickBtn = null;
		doubleClickBtn = null;
		danceNamePrefab = null;
		dancerPrefab = null;
		mPopupDanceTutorial = null;
		mPopupDancePause= null;
		GamePetController.ShareController.CharacterAnimPlayer.enabled = true;
		GameObject.Find ("doll_yinying(Clone)").GetComponent<MeshRenderer> ().enabled = true;

		CleanUIRootTextures ();
		base.CleanUI();
	}
	
	public override void SwitchSceneSound(bool pEnabled) {
		base.SwitchSceneSound(pEnabled);
		
		// With music off, stops the environment sources that play on awake, since those start on
		// their own.
		if ((mEnvironmentRootObj != null) && !TallenorGlobalDefs.Settings_MusicIsOn) {
			AudioSource[] tAudioSources = mEnvironmentRootObj.GetComponentsInChildren<AudioSource>();
			if (tAudioSources != null) {
				foreach (AudioSource tAudioSource in tAudioSources) {
					if (tAudioSource.playOnAwake) {
						tAudioSource.Stop();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Besides the base update, runs the screenshot timer. Each time Time.time passes
	/// mRecordTickTime, it adds one second to the count. When the count equals the chosen
	/// mRecordTime, it creates a delayed capture if none exists. Time.time stops while paused, so
	/// paused time is not counted.
	/// </summary>
	protected override void PlayUpdate() {
		base.PlayUpdate();
		switch (mPlayStatus) {
		case PlayStatus.Dance:
			break;
		default:
			break;
		}


		if (!mRecordTimerStarted)
						return;
				if (mRecordTime != -1 && mRecordTickTime < Time.time) {
						mRecordTickTime = Time.time + 1.0f;
						mRecordSeconds++;

						// Both values are whole numbers, so the float equality matches exactly
						// once, on the chosen second.
						if (mRecordTime == mRecordSeconds) {
								Debug.LogWarning ("ssss ScreenShot");
								if (mGameScreenshotCapture == null) {
										
										GameObject screenshotCaptureObject = Instantiate (Resources.Load (screenshotCaptureObjectPrefabName)) as GameObject;
										
										if (screenshotCaptureObject != null) {
												mGameScreenshotCapture = screenshotCaptureObject.GetComponent<GameScreenshotCapture> ();
												mGameScreenshotCapture.delayShotCapture = true;
												mGameScreenshotCapture.onScreenshotProcessFinished += OnScreenshotProcessFinished;
												mIsScreenshotCapturing = true;
										}
								}
						}
				}
	}
	
	protected override void PlayStart() {

		PSDKAnimationScene("Dance_Scene_Started");
		
		base.PlayStart();
	}
	
	/// <summary>
	/// Sets the status to None before the base end, so the status-polling coroutines stop and
	/// button clicks are ignored.
	/// </summary>
	protected override void PlayEnd() {
		ChangePlayStatus(PlayStatus.None);
		base.PlayEnd();
	}

	/// <summary>
	/// Returns the first dressed renderer whose style category equals the name, ignoring case. It
	/// returns null for a null or empty name, or when nothing matches.
	/// </summary>
	private SkinnedMeshRenderer FindCurDressedStyleMeshRenderer(string categoryName) {
		if (string.IsNullOrEmpty(categoryName)) {
			return null;
		}

		foreach (KeyValuePair<string, SkinnedMeshRenderer> tPair in mDressController.mDressedSytleItemLinkedRenderers) {
			SkinnedMeshRenderer tRenderer = tPair.Value;
			if (tRenderer != null) {
				TallenorDressStyleCategoryItemData tItemData = mDressController.GetDressStyleCategoryItemData(tRenderer.gameObject);
				if (tItemData != null && tItemData.StyleItemInfo.category.Equals(categoryName, StringComparison.OrdinalIgnoreCase)) {
					return tRenderer;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Hands the pet's shadow to a GameShadowTool at height 0.0005, following the shadow's own
	/// root, and turns off the normal shadow script for the dance.
	/// </summary>
	private void SetShadows() {
		TallenorSceneObjectShadow tShadow = GamePetController.ShareController.CurPetTrans.GetComponentInChildren<TallenorSceneObjectShadow>();
		if (tShadow != null) {
			tShadow.enabled = false;
			tShadow.GetComponent<MeshRenderer>().enabled = true;
			GameShadowTool tShadowTool = tShadow.GetComponent<GameShadowTool>();
			if (tShadowTool == null) {
				tShadowTool = tShadow.gameObject.AddComponent<GameShadowTool>();
			}
			tShadowTool.targetTrans = tShadow.followingRootTrans;
			tShadowTool.targetPosY = 0.0005f;
		}
	}

	/// <summary>
	/// Undoes SetShadows. The pet is activated for the duration so GetComponentInChildren finds the
	/// shadow on an inactive pet. It then puts the pet back on the floor, re-enables the normal
	/// shadow, removes the tool, and restores the pet's earlier active state.
	/// </summary>
	private void ResumeShadows() {
		bool tPetWasActive = GamePetController.ShareController.CurPetRootTrans.gameObject.activeSelf;
		GamePetController.ShareController.SetPetActive(true);
		Vector3 tPos = GamePetController.ShareController.CurPetTrans.localPosition;
		tPos.y = 0f;
		GamePetController.ShareController.CurPetTrans.localPosition = tPos;
		TallenorSceneObjectShadow tShadow = GamePetController.ShareController.CurPetTrans.GetComponentInChildren<TallenorSceneObjectShadow>();
		if (tShadow != null) {
			tShadow.enabled = true;
			GameShadowTool tShadowTool = tShadow.GetComponent<GameShadowTool>();
			if (tShadowTool != null) {
				Destroy(tShadowTool);
			}
		}
		GamePetController.ShareController.SetPetActive(tPetWasActive);
	}

}
