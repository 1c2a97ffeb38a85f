/*
 * Base for game scenes: caches the game controller's character and scene transforms when the main
 * controller is assigned, snapshots and restores their local transforms, routes UI button and back
 * events, and reports activity counts and timed sessions to the reward controller. When the scene
 * may not be entered yet, PlayStart starts a coroutine that waits for the scene transition and
 * then keeps a lock mask up until it reports a map visit or an unlocking purchase. The
 * mSceneIsLocking flag it sets blocks touches and picks the "_duration_locked" or
 * "_duration_unlocked" suffix for the timing calls. Tracked dynamic children are destroyed in
 * Clean.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using UnityEngine;

/// <summary>
/// Every lock check, timing name and rate-us entry keys on SceneId, so it must be set before
/// PlayStart runs.
/// </summary>
public abstract class GameSceneManagerBase : TallenorSceneManagerBase {
    //==================================================================================================
    //  common data for all scenes
    //==================================================================================================
    public GameSceneId SceneId { get; set; }

    /// <summary>
    /// After storing the controller in the base, caches the game controller, its character root,
    /// character and scene root transforms and the character's idle animation player, but only when
    /// the value is a GameMainController; the store controller is taken from its shared instance in
    /// every case. RecordInitSceneInfos reads these cached transforms, so this assignment must come
    /// before it for the snapshot to include them.
    /// </summary>
    public override ITallenorSceneManagerController MainController {
        set {
            base.MainController = value;
            if (mMainController != null) {
                if (mMainController is GameMainController) {
                    mGameMainController = mMainController as GameMainController;
                    mCharacterRootTrans = mGameMainController.SceneCharacterRootTrans;
                    mCharacterTrans = mGameMainController.SceneCharacterTrans;
                    mSceneRootTrans = mGameMainController.SceneRootTrans;
                    if (mCharacterTrans != null) {
                        mCharacterAnimationPlayer = mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
                    }
                }
            }
            mStoreController = GameStoreController.SharedController;
        }
    }
    protected GameMainController mGameMainController;
    protected GameStoreController mStoreController;
    /// <summary>
    /// Non-null only while a mask made by CheckCreateSceneLockMask is live;
    /// OnSceneLockMaskProcessFinished clears it, and ProcessBackEvent forwards the back key to it
    /// while it is processing.
    /// </summary>
    private GameSceneLockMask mGameSceneLockMask;
    /// <summary>
    /// Filled from GameData's scene-name map and then given a lock-state suffix, so after
    /// PlayUpdate it holds the timing event name rather than the bare scene name.
    /// </summary>
    public string mSceneName;

    /// <summary>
    /// scene root node
    /// </summary>
    protected Transform mCharacterRootTrans;
    /// <summary>
    /// scene root node
    /// </summary>
    protected Transform mCharacterTrans;
    /// <summary>
    /// scene root node
    /// </summary>
    protected Transform mSceneRootTrans;
    /// <summary>
    /// scene introduced animationPlayer
    /// </summary>
    protected TallenorRoleIdleAnimationPlayer mCharacterAnimationPlayer;
    /// <summary>
    /// Local position, scale and rotation captured by RecordInitSceneInfos and written back by
    /// ResumeInitSceneInfos; the two groups below do the same for the character and the main
    /// camera. A transform that was null when recorded leaves its group at default values.
    /// </summary>
    private Vector3 mCharacterRootOriginPos;
    private Vector3 mCharacterRootOriginScale;
    private Quaternion mCharacterRootOriginRotation;

    private Vector3 mCharacterOriginPos;
    private Vector3 mCharacterOriginScale;
    private Quaternion mCharacterOriginRotation;

    private Vector3 mMainCameraOriginPos;
    private Vector3 mMainCameraOriginScale;
    private Quaternion mMainCameraOriginRotation;

    /// <summary>
    /// True while the scene is treated as locked: set from ShouldLockScene when the lock coroutine
    /// starts and cleared only after a purchase unlocks the scene; it blocks UI and scene touches.
    /// </summary>
    protected bool mSceneIsLocking;
    protected string sceneLockMaskObjectPrefabName = "common_scene_lock_mask";

    //record time lock
    private bool mRecordedActivitiesTimeCount;

    /// <summary>
    /// Created on first use by AddDynamicChildObject; holds each object it cloned until
    /// RemoveDynamicChildObject or CleanDynamicChildObjects destroys it.
    /// </summary>
    private List<GameObject> mDynamicGenerateObjects;

    public GameObject sceneLeftMirrorBackgroundPrefab;   //background texture             
    public GameObject sceneRightMirrorBackgroundPrefab;

    /// <summary>
    /// Loop flag for the lock-mask coroutine: it polls each frame while this is true, and only the
    /// mask callback sets it false, after a map visit or an unlocking purchase.
    /// </summary>
    bool mIsNeedCreatLockMask = false;
    /// <summary>
    /// Keeps the loop from instantiating a second mask while one is up; reset when the mask
    /// finishes so the loop can show a fresh mask if the scene is still locked.
    /// </summary>
    bool mLockMaskCreated = false;

    /// <summary>
    /// Resets the per-play flags so the timed session starts again on the next first PlayUpdate and
    /// touches stay open until the lock check runs.
    /// </summary>
    protected override void Init() {
        base.Init();
        mRecordedActivitiesTimeCount = false;
        mSceneIsLocking = false;
    }

    /// <summary>
    /// Tracked dynamic children are destroyed before the base clean-up runs.
    /// </summary>
    protected override void Clean() {
        CleanDynamicChildObjects();
        base.Clean();
    }

    protected override void CleanUI() {
        base.CleanUI();
    }

    /// <summary>
    /// Unloads the atlas texture of each UISprite under the UI root with Resources.UnloadAsset;
    /// GetComponentsInChildren is called without includeInactive, so inactive sprites are not
    /// visited, and the sprites keep their atlas references.
    /// </summary>
    public void CleanUIRootTextures() {
        if (mUiRootTrans != null) {
            UISprite[] sprites = mUiRootTrans.GetComponentsInChildren<UISprite>();
            for (int i = 0; i < sprites.Length; i++) {
                if (sprites[i].atlas != null && sprites[i].atlas.texture != null) {
                    Resources.UnloadAsset(sprites[i].atlas.texture);
                }
            }
        }
    }

    /// <summary>
    /// UI buttons are ignored while the scene is locked or while the store refreshes product
    /// information, which the Common_Store button starts.
    /// </summary>
    protected virtual bool AllowUITouch {
        get {
            return !mSceneIsLocking && !mStoreController.StoreProductInfoIsUpdating;
        }
    }

    /// <summary>
    /// Scene touches need both the unlocked state and the base class's own permission.
    /// </summary>
    protected override bool AllowSceneTouch {
        get {
            return !mSceneIsLocking && base.AllowSceneTouch;
        }
    }

    /// <summary>
    /// A scene is locked when GameData says it may not be entered yet; overrides can change the
    /// rule.
    /// </summary>
    protected virtual bool ShouldLockScene {
        get {
            return !GameData.SharedData.IsSceneAllowEnter(SceneId);
        }
    }

    protected virtual bool SceneIsLocking {
        get {
            return mSceneIsLocking;
        }
    }

    protected override void RecordInitSceneInfos() {
        base.RecordInitSceneInfos();
        if (mCharacterRootTrans != null) {
            mCharacterRootOriginPos = mCharacterRootTrans.localPosition;
            mCharacterRootOriginScale = mCharacterRootTrans.localScale;
            mCharacterRootOriginRotation = mCharacterRootTrans.localRotation;
        }
        if (mCharacterTrans != null) {
            mCharacterOriginPos = mCharacterTrans.localPosition;
            mCharacterOriginScale = mCharacterTrans.localScale;
            mCharacterOriginRotation = mCharacterTrans.localRotation;
        }
        if (mMainCamera != null) {
            mMainCameraOriginPos = mMainCamera.transform.localPosition;
            mMainCameraOriginScale = mMainCamera.transform.localScale;
            mMainCameraOriginRotation = mMainCamera.transform.localRotation;
        }
    }

    /// <summary>
    /// Restores the character root, character and camera first and the base state last, the reverse
    /// of the order used by RecordInitSceneInfos.
    /// </summary>
    protected override void ResumeInitSceneInfos() {
        if (mCharacterRootTrans != null) {
            mCharacterRootTrans.localPosition = mCharacterRootOriginPos;
            mCharacterRootTrans.localScale = mCharacterRootOriginScale;
            mCharacterRootTrans.localRotation = mCharacterRootOriginRotation;
        }
        if (mCharacterTrans != null) {
            mCharacterTrans.localPosition = mCharacterOriginPos;
            mCharacterTrans.localScale = mCharacterOriginScale;
            mCharacterTrans.localRotation = mCharacterOriginRotation;
        }
        if (mMainCamera != null) {
            mMainCamera.transform.localPosition = mMainCameraOriginPos;
            mMainCamera.transform.localScale = mMainCameraOriginScale;
            mMainCamera.transform.localRotation = mMainCameraOriginRotation;
        }
        base.ResumeInitSceneInfos();
    }

    //==================================================================================================
    //  process UI button events callback
    //==================================================================================================

    protected virtual void OnSpriteButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton) {
        // Clicks are dropped while AllowUITouch is false; only widgets implementing
        // IGameUIButtonIdentifier reach ProcessButtonClick.
        if (!AllowUITouch) {
            return;
        }
        if (pButton is IGameUIButtonIdentifier) {
            ProcessButtonClick((IGameUIButtonIdentifier)pButton);
        }
    }
    protected virtual void OnSpriteButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown) {
        if (!AllowUITouch) {
            return;
        }
        if (pButton is IGameUIButtonIdentifier) {
            ProcessButtonPress((IGameUIButtonIdentifier)pButton, pIsDown);
        }
        // The pressed state is mirrored onto the widget whether or not it carries a button id, but
        // never while touches are blocked.
        pButton.Pressed = pIsDown;
    }
    protected virtual void OnSwitchSpriteButtonClicked(TallenorUIWidget<TallenorUISwitchSpriteButtonData> pButton) {
        if (!AllowUITouch) {
            return;
        }
        if (pButton is IGameUIButtonIdentifier) {
            ProcessButtonClick((IGameUIButtonIdentifier)pButton);
        }
    }
    /// <summary>
    /// Switch buttons only track their pressed state here; no press handler is called for them.
    /// </summary>
    protected virtual void OnSwitchSpriteButtonPressed(TallenorUIWidget<TallenorUISwitchSpriteButtonData> pButton, bool pIsDown) {
        if (!AllowUITouch) {
            return;
        }
        pButton.Pressed = pIsDown;
    }

    /// <summary>
    /// Handles the buttons shared by all scenes and returns true when it did; an override can call
    /// this first and handle its own ids when it returns false.
    /// </summary>
    protected virtual bool ProcessButtonClick(IGameUIButtonIdentifier pButton) {
        bool ret = true;
        switch (pButton.ButtonId) {

        //Common buttons
        case GameButtonId.Common_Home:
            EnterGameScene(GameSceneId.Main);
            break;
        case GameButtonId.Common_Music:
			// Flips the controller's music flag, then reports Sound_On or Sound_Off under the
			// event name Cover_Page for the main scene and Map for every other scene.
			mMainController.MusicIsOn = !mMainController.MusicIsOn;
            {
                string musicAction;
                if (mMainController.MusicIsOn) {
                    musicAction = "Sound_On";
                } else {
                    musicAction = "Sound_Off";
                }

                string sceneName;
                if (SceneId == GameSceneId.Main) {
                    sceneName = "Cover_Page";
                } else {
                    sceneName = "Map";
                }
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                {
                    parameters.Add("Clicks", musicAction);
                }
                TallenorAdRewardController.SharedController.ActivitiesNumberCount(sceneName, parameters);
            }

            // GameObject.Find only sees active objects, so WelcomeVoice and PhotoVoice must both
            // be active in the hierarchy here; their AudioSources are enabled or disabled to
            // follow the new music state.
            if (mGameMainController.MusicIsOn) {
                
                GameObject.Find("WelcomeVoice").GetComponent<AudioSource>().enabled = true;
                GameObject.Find("PhotoVoice").GetComponent<AudioSource>().enabled = true;
                
            } else {
                GameObject.Find("WelcomeVoice").GetComponent<AudioSource>().enabled = false;
                GameObject.Find("PhotoVoice").GetComponent<AudioSource>().enabled = false;
            }

            break;

        case GameButtonId.Common_Map:
            // The interstitial is shown and the back-to-map event logged before EnterGameScene
            // notifies the controller of the switch, so the event reads CurSceneName first.
            CytarenSdk.Instance.ShowInterstitial();
            PSDKBackToMapFromScene();
            EnterGameScene(GameSceneId.Map);
            break;

        case GameButtonId.Common_Store:
            // Refreshes product information in a coroutine and then opens the store; while
            // StoreProductInfoIsUpdating is set, AllowUITouch blocks further clicks.
            StartCoroutine(mStoreController.UpdateProductInfosAndEnterStore(true));
            break;
        default:
            ret = false;
            break;
        }
        return ret;
    }

    public virtual void UpdateStoreProductItemPriceLabels() {
        mStoreController.UpdateStoreProductItemPriceLabels();
    }

    /// <summary>
    /// No ids are handled here, so it always returns false; presses are handled by overrides.
    /// </summary>
    protected virtual bool ProcessButtonPress(IGameUIButtonIdentifier pButton, bool pIsPressDown) {
        switch (pButton.ButtonId) {
        default:
            break;
        }
        return false;
    }

    protected bool IsUIButtonClick { get; set; }

    /// <summary>
    /// Returns true when the back key is consumed. Checks run in order: on Android the plugin's
    /// OnBackPressed gets first chance, then the key is swallowed during a scene transition, then a
    /// processing lock mask takes it, then the store, and only after those the base handler.
    /// </summary>
    public override bool ProcessBackEvent() {
        if (Application.platform == RuntimePlatform.Android) {
           if(TabTale.Plugins.PSDK.PSDKMgr.Instance.OnBackPressed())
                return true;
        }
        
        if (!mGameMainController.SceneSwitchTransitionFinished) {
            return true;
        }
        if (mGameSceneLockMask != null && mGameSceneLockMask.SceneLockMaskIsProcessing) {
            mGameSceneLockMask.ProcessBackEvent();
            return true;
        }
        return GameStoreController.SharedController.ProcessBackEvent() || base.ProcessBackEvent();
    }

    //==================================================================================================
    //  process scene logics
    //==================================================================================================
    protected override void PlayStart() {
        base.PlayStart();
        // A coroutine's first step runs at once, so mSceneIsLocking is already set when this
        // returns, before a later PlayUpdate reads it.
        StartCoroutine(CheckCreateSceneLockMask());
    }
    protected override void PlayUpdate() {
        base.PlayUpdate();

        // Starts the scene's timed session once per Init, on the first update; a SceneId absent
        // from GameData's name map or mapped to an empty name starts none. A name N becomes
        // N_duration_locked while locked and N_duration_unlocked otherwise, and PlayEnd ends the
        // name built the same way.
        if (!mRecordedActivitiesTimeCount) {
            mRecordedActivitiesTimeCount = true;
            
            if (GameData.SharedData.mSceneName.ContainsKey(SceneId)) {
                mSceneName = GameData.SharedData.mSceneName[SceneId];
                if (!string.IsNullOrEmpty(mSceneName)) {
                    if (mSceneIsLocking) {
                        mSceneName += "_duration_locked";
                    } else {
                        mSceneName += "_duration_unlocked";
                    }
                    TallenorAdRewardController.SharedController.ActivitiesTimeCountNotWithPara(mSceneName);
                }
            }

        }
    }
    protected override void PlayEnd() {
        base.PlayEnd();
        // Hides the app shelf and the pet, then ends the timed session with the suffix of the
        // current lock state, which matches the start name unless a purchase already switched the
        // session.
        GameMainController.SharedController.ShowOrHideAppShelf(false);
        GamePetController.ShareController.SetPetActive(false);

        // A SceneId with no entry leaves the name null and skips the check below.
        GameData.SharedData.mSceneName.TryGetValue(SceneId, out mSceneName);

        if (GameData.SharedData.mSceneName.ContainsKey(SceneId)) {
            mSceneName = GameData.SharedData.mSceneName[SceneId];
            if (mSceneName != string.Empty) {
                if (mSceneIsLocking) {
                    mSceneName += "_duration_locked";
                } else {
                    mSceneName += "_duration_unlocked";
                }
                TallenorAdRewardController.SharedController.EndActivitiesTimeCountNotWithPara(mSceneName);
            }
        }

        // A scene other than Main, Map, GroomDress and Wedding that GameData reports as released
        // and enterable is added to RateusSceneList once; the Contains check keeps duplicates out.
        if (SceneId != GameSceneId.Main && SceneId != GameSceneId.Map &&
            SceneId != GameSceneId.GroomDress && SceneId != GameSceneId.Wedding &&
            GameData.SharedData.IsSceneReleasedAllowEnter(SceneId) && !GameData.SharedData.RateusSceneList.Contains(SceneId)) {

            GameData.SharedData.RateusSceneList.Add(SceneId);
        }
    }

    /// <summary>
    /// Sets mSceneIsLocking, then returns at once if the scene is open or a mask already exists.
    /// Otherwise it waits frame by frame for the scene transition, then polls at every end of frame
    /// while mIsNeedCreatLockMask holds, instantiating the mask prefab whenever the scene is still
    /// not enterable and no mask is up. Trace: a mask closed by a button other than Common_Map or
    /// an unlocking purchase makes the callback reset mLockMaskCreated, and the next frame creates
    /// a fresh mask.
    /// </summary>
    protected virtual IEnumerator CheckCreateSceneLockMask() {
        mSceneIsLocking = ShouldLockScene;
        if (!mSceneIsLocking) {
            yield break;
        }
        if (mGameSceneLockMask != null) {
            yield break;
        }
        while (!mGameMainController.SceneSwitchTransitionFinished) {
            yield return new WaitForEndOfFrame();
        }
        mIsNeedCreatLockMask = true;
        while (mIsNeedCreatLockMask) {
            if (!GameData.SharedData.IsSceneAllowEnter(SceneId) && !mLockMaskCreated) {
                mLockMaskCreated = true;
                // The prefab is loaded by name from Resources; if no GameObject comes back,
                // mLockMaskCreated stays true and this loop makes no further attempt.
                GameObject lockMaskObject = Instantiate(Resources.Load(sceneLockMaskObjectPrefabName)) as GameObject;
                if (lockMaskObject != null) {
                    mGameSceneLockMask = lockMaskObject.GetComponent<GameSceneLockMask>();
                    mGameSceneLockMask.OwenerSceneId = SceneId;
                    mGameSceneLockMask.onSceneLockMaskProcessFinished += OnSceneLockMaskProcessFinished;
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }
    /// <summary>
    /// Called by the mask with the button that closed it. The mask reference is dropped and assets
    /// are released in every case, and mLockMaskCreated is reset at the end so a still-running
    /// polling loop may create another mask.
    /// </summary>
    protected virtual void OnSceneLockMaskProcessFinished(GameButtonId pButtonId) {
        mGameSceneLockMask = null;
        mGameMainController.RequestCleanAssets();
        if (pButtonId == GameButtonId.Common_Map) {
            
            CytarenSdk.Instance.ShowInterstitial();
            
            // When isFristLockGroomScene and isFristOpenInvitation are both set, sets
            // FirstFromCover and clears isFristLockGroomScene both in memory and in PlayerPrefs,
            // where 0 is written.
            if (GameData.SharedData.isFristLockGroomScene && GameData.SharedData.isFristOpenInvitation) {
                GameData.SharedData.FirstFromCover = true;
                GameData.SharedData.isFristLockGroomScene = false;
                PlayerPrefs.SetInt("isFristLockGroomScene", 0);
            }
            mIsNeedCreatLockMask = false;
            EnterGameScene(GameSceneId.Map);

        } else {
            if (pButtonId == GameButtonId.Store_Mini_BuySucceed) {
                // A purchase unlocks only if the lock rule now passes; then the loop stops and the
                // timed session moves from N_duration_locked to N_duration_unlocked, so PlayEnd
                // later ends the unlocked name.
                if (!ShouldLockScene) {
                    mSceneIsLocking = false;
                    mIsNeedCreatLockMask = false;
                    GameData.SharedData.mSceneName.TryGetValue(SceneId, out mSceneName);
                    if (!string.IsNullOrEmpty(mSceneName)) {
                        mSceneName = GameData.SharedData.mSceneName[SceneId] + "_duration_locked";
                        TallenorAdRewardController.SharedController.EndActivitiesTimeCountNotWithPara(mSceneName);
                        mSceneName = GameData.SharedData.mSceneName[SceneId] + "_duration_unlocked";
                        TallenorAdRewardController.SharedController.ActivitiesTimeCountNotWithPara(mSceneName);
                    }
                }
            }
        }
        mLockMaskCreated = false;
    }

    /// <summary>
    /// Tells the main controller the next scene, then runs this scene's PlayEnd, so each switch
    /// made through here ends the timed session and updates the rate-us list.
    /// </summary>
    protected virtual void EnterGameScene(GameSceneId pSceneId) {
        GameMainController.SharedController.WillSwitchNextScene(pSceneId);
        PlayEnd();
    }

    //==================================================================================================
    //  common methods: dynamic add childObject
    //==================================================================================================
    /// <summary>
    /// clone pPrefab and attach to pParent node if pPrefab is not null
    /// </summary>
    protected T AddDynamicChildObject<T>(GameObject pParent, GameObject pPrefab = null) where T : Component {
        // The returned component comes from GetComponentInChildren, which also checks the new
        // object itself and gives null when no active match exists; the object is tracked either
        // way.
        if (mDynamicGenerateObjects == null) {
            mDynamicGenerateObjects = new List<GameObject>();
        }
        GameObject go = TallenorGlobalDefs.AddChild(pParent, null, pPrefab);
        mDynamicGenerateObjects.Add(go);
        return go.GetComponentInChildren<T>();
    }
    /// <summary>
    /// Only objects this scene created and still tracks are destroyed; null or untracked objects
    /// are left alone.
    /// </summary>
    protected void RemoveDynamicChildObject(GameObject pObject) {
        if (pObject == null) {
            return;
        }
        if (mDynamicGenerateObjects == null) {
            return;
        }
        if (!mDynamicGenerateObjects.Contains(pObject)) {
            return;
        }
        mDynamicGenerateObjects.Remove(pObject);
        GameObject.Destroy(pObject);
    }
    protected void CleanDynamicChildObjects() {
        if (mDynamicGenerateObjects == null) {
            return;
        }
        // Unity defers Destroy to the end of the frame, so these objects still exist until then
        // even though the list is cleared now.
        foreach (GameObject go in mDynamicGenerateObjects) {
            GameObject.Destroy(go);
        }
        mDynamicGenerateObjects.Clear();
    }

    //==================================================================================================
    //  common methods: audio
    //==================================================================================================
    public void PlayAudio(TallenorRoleIdleAnimAudioData pAudioData) {
        // Plays through an AudioSource on this object, added on first use with playOnAwake off.
        // Nothing plays when the global music setting is off, the data or resource name is
        // missing, or the source is disabled.
        if (!TallenorGlobalDefs.Settings_MusicIsOn) {
            return;
        }
        if (GetComponent<AudioSource>() == null) {
            this.gameObject.AddComponent<AudioSource>();
            GetComponent<AudioSource>().playOnAwake = false;
        }
        if (GetComponent<AudioSource>() == null || pAudioData == null || !GetComponent<AudioSource>().enabled) {

            return;
        }
        if (string.IsNullOrEmpty(pAudioData.AudioResourceName)) {

            return;
        }
        //logic about play one audio repeatedly
        if (GetComponent<AudioSource>().clip != null && GetComponent<AudioSource>().clip.name == pAudioData.AudioResourceName) {
            // When the same clip is already looping and looping is asked for again, it keeps
            // playing untouched; in other cases the code below unloads the current clip and plays
            // the named clip afresh with the requested loop flag.
            if (GetComponent<AudioSource>().loop && pAudioData.AudioIsLoop) {
                return;
            } else {
                if (GetComponent<AudioSource>().loop) {
                    GetComponent<AudioSource>().loop = false;
                } else {
                    GetComponent<AudioSource>().loop = true;

                    if (!GetComponent<AudioSource>().isPlaying) {
                        GetComponent<AudioSource>().Play();
                    }
                }
            }
        }

        // The previous clip is unloaded and detached before loading, so if the new load fails the
        // source is left with no clip.
        if (GetComponent<AudioSource>().clip != null) {
            Resources.UnloadAsset(GetComponent<AudioSource>().clip);
            GetComponent<AudioSource>().clip = null;
        }

        AudioClip audioClip = Resources.Load(pAudioData.AudioResourceName, typeof(AudioClip)) as AudioClip;

        if (audioClip == null) {
            return;
        }
        GetComponent<AudioSource>().clip = audioClip;
        GetComponent<AudioSource>().loop = pAudioData.AudioIsLoop;
        GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// Stops and unloads the clip only if the source is playing and its clip has the given resource
    /// name; any other clip keeps playing.
    /// </summary>
    public void StopAudio(TallenorRoleIdleAnimAudioData pAudioData) {
        if (GetComponent<AudioSource>() == null || pAudioData == null) {

            return;
        }
        if (!GetComponent<AudioSource>().isPlaying) {

            return;
        }
        if (string.IsNullOrEmpty(pAudioData.AudioResourceName)) {

            return;
        }

        if (GetComponent<AudioSource>().clip.name == pAudioData.AudioResourceName) {
            GetComponent<AudioSource>().Stop();
            //release resource
            Resources.UnloadAsset(GetComponent<AudioSource>().clip);
            GetComponent<AudioSource>().clip = null;
        }
    }

    //==================================================================================================
    //  common methods: generate image background on left/right side of screen
    //==================================================================================================
    /// <summary>
    /// generate texture system to enable scene's full-screen
    /// </summary>
    /// <param name="pLeft">topleft is used if true, otherwise topright used. texture uv rect is also extended correspondingly</param>
    protected UITexture GenerateMirrorBackgroundUiTexture(Vector3 pScale, int pDepth = 0, bool pLeft = true, string pTextureResName = null) {
        //regenerate object
        GameObject prefab = pLeft ? sceneLeftMirrorBackgroundPrefab : sceneRightMirrorBackgroundPrefab;
        // Builds one half of a mirrored backdrop: the left or right prefab is cloned under the
        // background root, and a missing prefab, clone or UITexture makes the method return null.
        if (prefab == null) {
            return null;
        }
        GameObject mirrorBackroundGo = TallenorGlobalDefs.AddChild(mBackgroundRootTrans.gameObject, prefab);
        if (!mirrorBackroundGo) {
            return null;
        }
        //scale and position adjust
        pScale.x *= pLeft ? 1.0f : -1.0f;

        // The right side's x scale is negated to mirror it, and x is halved: pScale (1000, 800, 1)
        // gives (500, 800, 1) on the left and (-500, 800, 1) on the right.
        mirrorBackroundGo.transform.localScale = new Vector3(pScale.x / 2.0f, pScale.y, pScale.z);

        UITexture uiTexture = mirrorBackroundGo.GetComponent<UITexture>();
        if (!uiTexture) {
            return null;
        }
        //must reset to null, otherwise possible overriden
        uiTexture.mainTexture = null;
        uiTexture.depth = pDepth;
        uiTexture.width = 2;
        uiTexture.height = 2;

        if (!string.IsNullOrEmpty(pTextureResName)) {
            Texture tex = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture>(pTextureResName);
            if (tex != null) {
                uiTexture.mainTexture = tex;
                TallenorGlobalDefs.NormalizeUITextureUVRect(uiTexture, false);

                // Offsets each half from the centre: with the example above, left x = 1000 * -0.5
                // = -500 and right x = -1000 * -0.5 = 500; the offset is applied only when a
                // texture loaded.
                float x = pScale.x * -0.5f;
                uiTexture.transform.localPosition = new Vector3(x, 0, 0);
            }
        }
        return uiTexture;
    }

    /// <summary>
    /// Drops texture and atlas references on the active UITextures and UISprites under pGo without
    /// unloading the assets themselves.
    /// </summary>
    protected void CleanObjectTextures(GameObject pGo) {
        UITexture[] texTextures = pGo.GetComponentsInChildren<UITexture>();
        UISprite[] texSprites = pGo.GetComponentsInChildren<UISprite>();
        for (int i=0; i<texTextures.Length; i++) {
            texTextures[i].mainTexture = null;
        }
        for (int i = 0; i < texSprites.Length; i++) {
            texSprites[i].atlas = null;
        }
    }

    /// <summary>
    /// Finds pNodeName under pParentTrans with Transform.Find and tints the first
    /// SkinnedMeshRenderer beneath it; reading .material gives that renderer its own material
    /// instance, so other renderers sharing the material keep their colour.
    /// </summary>
    protected void SetSkinnedMeshRendererMainTextureColor(Transform pParentTrans, string pNodeName, Color pColor) {
        if (pParentTrans == null) {
            return;
        }
        if (string.IsNullOrEmpty(pNodeName)) {
            return;
        }
        Transform nodeTrans = pParentTrans.Find(pNodeName);
        if (nodeTrans != null) {
            SkinnedMeshRenderer smr = nodeTrans.GetComponentInChildren<SkinnedMeshRenderer>();
            if (smr != null) {
                smr.material.color = pColor;
            }
        }
    }

    #region PSDK
    /// <summary>
    /// An empty step name logs nothing; otherwise one Animation_Scene event is reported with the
    /// step under Steps.
    /// </summary>
    protected void PSDKAnimationScene(string pValName) {
        var parameters = new Dictionary<string, string>();
        if (string.IsNullOrEmpty(pValName)) {
            return;
        }
        parameters.Add("Steps", pValName);
        TallenorAdRewardController.SharedController.ActivitiesNumberCount("Animation_Scene", parameters);
    }

    protected void PSDKDoneFromScene() {
        
        var parameters = new Dictionary<string, string>();
        parameters.Add("From_Scene", GameMainController.SharedController.CurSceneName);
        TallenorAdRewardController.SharedController.ActivitiesNumberCount("Done", parameters);
    }

    /// <summary>
    /// The optional prefix is joined with an underscore: pName P with current scene S reports
    /// From_Scene as P_S, and an empty pName reports just S.
    /// </summary>
    protected void PSDKBackToMapFromScene(string pName = "") {
        var parameters = new Dictionary<string, string>();
        string name = !string.IsNullOrEmpty(pName) ? pName + "_" : string.Empty;
        parameters.Add("From_Scene", name + GameMainController.SharedController.CurSceneName);
        TallenorAdRewardController.SharedController.ActivitiesNumberCount("Back_to_Map", parameters);
    }

    /// <summary>
    /// The three Character_Selection helpers each report one event whose single parameter uses the
    /// category as key and Open, the chosen id or Close as value.
    /// </summary>
    protected void PSDKCharacterSelectionOpen(string pCategory) {
        var parameters = new Dictionary<string, string>();
        parameters.Add(pCategory, "Open");
        TallenorAdRewardController.SharedController.ActivitiesNumberCount("Character_Selection", parameters);
    }

    protected void PSDKCharacterSelectionId(string pCategory, string pId) {
        var parameters = new Dictionary<string, string>();
        parameters.Add(pCategory, pId);
        TallenorAdRewardController.SharedController.ActivitiesNumberCount("Character_Selection", parameters);
    }

    protected void PSDKCharacterSelectionClose(string pCategory) {
        var parameters = new Dictionary<string, string>();
        parameters.Add(pCategory, "Close");
        TallenorAdRewardController.SharedController.ActivitiesNumberCount("Character_Selection", parameters);
    }

    #endregion

}
