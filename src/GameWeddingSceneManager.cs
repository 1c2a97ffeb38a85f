/*
 * Runs a scripted crowning scene. Init loads the Wedding scene, and InitUI and InitContent set up
 * the camera, buttons, character and pony hair. CreateGroom then spawns the groom, waits for the
 * scene transition and sets mPlayStatus to Play, which starts PlayScene. PlayScene steps through
 * the camera clips "crown_sc02" to "crown_sc11", waiting each clip's length while the other actors
 * animate, and pauses at stage 07 until a crown is chosen from a panel that LoadBrideRing fills.
 * mPlayStatus is shared: MoveCameraPos tracks anchors only while it is Play, and clicks are
 * refused once it is None. CleanUI and CleanContent undo the setup and load the Empty scene.
 */
using System.Collections;
using System.Collections.Generic;
using RenreRia.SceneManagement;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// 魔幻王冠加冕仪式场景管理器
/// </summary>
public class GameWeddingSceneManager : GameSceneManagerBase
{
    /// <summary>
    /// 当前游戏内数据
    /// </summary>
    private GameData mData;

    /// <summary>
    /// 换装控制器
    /// </summary>
    private TallenorDressController mDressController;

    /// <summary>
    ///场景播放状态（内部使用）
    /// </summary>
    private PlayStatus mPlayStatus;

    /// <summary>
    /// 场景相机初始裁剪
    /// </summary>
    private float mMainCameraInitNearClipPlane;

    /// <summary>
    /// Groom instance spawned by CreateGroom under mWedding3DSceneRoot, and its Animation, which
    /// PlayScene drives with clips named "crown_scNN".
    /// </summary>
    private Transform mGroomTrans;
    private Animation mGroomAnim;

    /// <summary>
    /// Animation and TweenPositions of the player character. mTweenPositions is gathered again in
    /// PlayScene so that it includes the ring panel, and ShowRingPanel slides the whole set in or
    /// out.
    /// </summary>
    private Animation mIceAnim;
    private TweenPosition[] mTweenPositions;

    /// <summary>
    /// BrideRingPerfeb is the list item prefab that LoadBrideRing adds to the grid. BrideRingAnim
    /// and wandAnim are the crown and wand currently spawned by CreateBrideRing, and they are
    /// replaced on each new choice.
    /// </summary>
    public GameObject BrideRingPerfeb;
    private Animation BrideRingAnim;
    private Animation wandAnim;
    public GameObject ringPerfab;
    
    /// <summary>
    /// Effect prefab handed to each GameUnlockItemController that OnDressIconItemClicked creates.
    /// CleanUI clears it.
    /// </summary>
    public GameObject unlockEffectPrefab;

    /// <summary>
    /// Only Play starts anything: ChangePlayStatus launches PlayScene for it, and MoveCameraPos
    /// runs only while the status is Play. None makes ProcessButtonClick return false.
    /// </summary>
    private enum PlayStatus
    {
        None,             //无状态
        Init,             //场景初始化（内部使用）
        Play,             //故事播放阶段（内部使用）
        ShowRing,    //王冠选择阶段(内部使用)
    }

    /// <summary>
    /// 场景的名称
    /// </summary>
    private string WeddingLevelName = "Wedding";

    /// <summary>
    /// Hair mesh and material that InitContent attaches to both pony models and rebinds to their
    /// skeletons.
    /// </summary>
    public GameObject ponyHairMesh;
    public Material ponyMaterial;

    /// <summary>
    /// Clips played on the character's and pet's AudioSources during PlayScene. mIceAudioSource is
    /// found or added on the character, stopped by PlayEnd and destroyed by CleanContent.
    /// </summary>
    public AudioClip mIceDismountAudio;
    public AudioClip mIcePaceAudio;
    public AudioClip mPuppyPaceAudio;
    public AudioClip mPuppyBreatheAudio;
    public AudioClip mPuppyPantingAudio;
    public AudioClip mPonyPaceAudio;
    private AudioSource mIceAudioSource;

    /// <summary>
    /// 动画时间点（内部使用）
    /// </summary>
    private float[] mAnimStartTime = new float[]
        {
        237f, //01
        1028f,  //02
        1194f,    //03
    };

    /// <summary>
    /// Suffixes for camera clip names. StartDesignAnim prefixes "crown_sc", so index 1 ("02") plays
    /// "crown_sc02". PlayScene uses indices 1 to 10 in order, one per stage.
    /// </summary>
    private string[] AnimClipName = new string[]
                                    {
                                        "01",
                                        "02",
                                        "03",
                                        "04",
                                        "05",
                                        "06",
                                        "07",
                                        "08",
                                        "09",
                                        "10",
                                        "11"
                                    };

    /// <summary>
    /// Panel that holds the crown grid. It is set in PlayScene and used by the click and store
    /// handlers to reach the grid's buttons.
    /// </summary>
    private UIPanel mRingUIPanel;

    /// <summary>
    /// Camera pose as it was on entering, saved in InitUI and put back in CleanUI.
    /// </summary>
    private Vector3 CameraPos_Enter;
    private Quaternion CameraRot_Enter;

    /// <summary>
    /// Scene root that the groom is parented under, and the tagged objects whose position and
    /// look-at target MoveCameraPos copies onto the main camera every frame.
    /// </summary>
    private GameObject mWedding3DSceneRoot;

    private Animation mCameraAnim;
    private GameObject mCameraPosObj;
    private GameObject mCameraLookAtPosObj;

    /// <summary>
    /// Idle animation player on the character. It is switched off for the scripted clips and back
    /// on in CleanContent.
    /// </summary>
    private TallenorRoleIdleAnimationPlayer mTallenorRoleIdleAnimationPlayer;

    /// <summary>
    /// Gate for PlayScene. Stage 07 loops until the Next button sets this flag to true.
    /// </summary>
    private bool isChoosedBrideRing = false;
    private bool mBrideRingAnimPlayed = false;

    /// <summary>
    /// 场景主管理器
    /// </summary>
    public override ITallenorSceneManagerController MainController
    {
        set
        {
            // Only passes the value through to the base setter.
            base.MainController = value;
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void Init()
    {
        // Base setup runs first. The data and dress singletons are then cached for CreateGroom,
        // LoadBrideRing and the click handlers.
        base.Init();

        mData = GameData.SharedData;
        mDressController = TallenorDressController.SharedController;

        // Loads the 3D "Wedding" scene by name. CleanContent later replaces it with "Empty".
        SceneManager.LoadScene(this.WeddingLevelName);
    }

    /// <summary>
    /// 清理
    /// </summary>
    protected override void Clean()
    {
        // Adds nothing beyond the base cleanup.
        base.Clean();
    }

    /// <summary>
    /// 初始化场景元素类型
    /// </summary>
    protected override void InitSceneElementTypes()
    {
        base.InitSceneElementTypes();

        // Adds the UI and Content flags to whatever flags the base set, marking both as owned by
        // this manager.
        mOwnedSceneElementTypes |= SceneElementType.UI | SceneElementType.Content;
    }

    /// <summary>
    /// 初始化界面
    /// </summary>
    protected override void InitUI()
    {
        base.InitUI();

        // Renames the root, then saves the entry camera pose before overwriting it. The fixed pose
        // here is only a starting view, because MoveCameraPos overwrites position and rotation
        // every frame once playback begins.
        mUiRootTrans.gameObject.name = "UI Root (2D) - WeddingScene";

        CameraPos_Enter = this.mMainCamera.transform.position;
        CameraRot_Enter = this.mMainCamera.transform.localRotation;

        mMainCamera.transform.localPosition = new Vector3(-0.5527187f, -0.05010024f, 4.124373f);
        mMainCamera.transform.localEulerAngles = new Vector3(-4.34198f, -99.01151f, 0);

        // 点击事件
        var buttons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
        // Every sprite button found under the UI root is wired to the shared click and press
        // handlers. Each button's click sound is enabled only when the music setting is on.
        for(int i = 0; i<buttons.Length;i++)
        {
            buttons[i].onWidgetClicked += OnSpriteButtonClicked;
            buttons[i].onWidgetPressed += OnSpriteButtonPressed;
            UIPlaySound uiPlaySound = buttons[i].GetComponent<UIPlaySound>();
            if (uiPlaySound != null)
            {
                uiPlaySound.enabled = TallenorGlobalDefs.Settings_MusicIsOn;
            }
        }

        //取得界面下移除widgets
        mTweenPositions = mUiRootTrans.GetComponentsInChildren<TweenPosition>();
        // Playing each tween in reverse moves the panels to their hidden start.
        // ShowRingPanel(true) later plays them forward to slide them in.
        for (int i = 0; i < mTweenPositions.Length; i++)
        {
            mTweenPositions[i].PlayReverse();
        }

        // Stops the character from auto-rotating while the scripted animations run. CleanContent
        // turns it back on.
        mCharacterRootTrans.GetComponentInChildren<WindowAutoYaw>().enabled = false;

        // Subscribes to store results so that a purchase can refresh crown lock states. CleanUI
        // unsubscribes.
        mStoreController.onStoreEvent += OnMiniStoreFinished;
		// Pushes the dress-effect camera's depth to -1 for this scene. CleanUI sets it back to 0.
		GameObject.Find ("DressEffect Camera").GetComponent<Camera> ().depth = -1;
    }

    /// <summary>
    /// 界面清理
    /// </summary>
    protected override void CleanUI()
    {
        // Puts back the pose saved in InitUI, restores the effect camera depth, and releases
        // textures before the base UI cleanup.
        mMainCamera.transform.position = CameraPos_Enter;
        mMainCamera.transform.localRotation = CameraRot_Enter;
        GameObject.Find ("DressEffect Camera").GetComponent<Camera> ().depth = 0;
        CleanUIRootTextures();

        base.CleanUI();

        unlockEffectPrefab = null;
        // Must match the subscription in InitUI. Otherwise the store would keep calling into a
        // cleaned-up scene.
        mStoreController.onStoreEvent -= OnMiniStoreFinished;
    }

    /// <summary>
    /// 初始化场景内容
    /// </summary>
    protected override void InitContent()
    {
        base.InitContent();

        // Marks setup as in progress. Playback starts only when CreateGroom switches the status to
        // Play.
        mPlayStatus = PlayStatus.Init;

        mCharacterRootTrans.gameObject.SetActive(true);
        mCharacterTrans.gameObject.SetActive(true);

        // The tagged camera rig supplies the camera clips and the anchors that the main camera
        // follows.
        mWedding3DSceneRoot = GameObject.Find("WeddingSceneRoot");
        mCameraAnim = GameObject.FindWithTag("weddingCameraAnim").GetComponentInChildren<Animation>();

        mCameraPosObj = GameObject.FindWithTag("weddingCamera");
        mCameraLookAtPosObj = GameObject.FindWithTag("weddingCameraTarget");

        // Keeps the original near plane so CleanContent can restore it. The tiny value stops
        // geometry close to the animated camera from being cut away.
        mMainCameraInitNearClipPlane = mMainCamera.nearClipPlane;
        mMainCamera.nearClipPlane = 0.01f;

        mTallenorRoleIdleAnimationPlayer = mCharacterRootTrans.GetComponentInChildren<TallenorRoleIdleAnimationPlayer>();
        mTallenorRoleIdleAnimationPlayer.enabled = false;
        
        List<Transform> added = new List<Transform>();
        // Attaches the hair mesh to each pony. A new SkinnedMeshRenderer keeps the mesh's own bone
        // references, so each bone is looked up by name among the pony's transforms and the
        // renderer is rebound to the pony's skeleton. The hair then follows the pony's animation.
        SkinnedMeshRenderer ponyHair = AddDynamicChildObject<SkinnedMeshRenderer>(
            GameObject.Find("pony_skin").GetComponent<Animation>().gameObject, ponyHairMesh);
        SkinnedMeshRenderer secondPonyHair = AddDynamicChildObject<SkinnedMeshRenderer>(
            GameObject.Find("pony_skin_1").GetComponent<Animation>().gameObject, ponyHairMesh);

        ponyHair.material = ponyMaterial;
        secondPonyHair.material = ponyMaterial;

        foreach (Transform thisBone in ponyHair.bones)
        {
            foreach (Transform boneTrans in GameObject.Find("pony_skin").GetComponent<Animation>().transform.GetComponentsInChildren<Transform>())
            {
                if (boneTrans.name == thisBone.name)
                {
                    added.Add(boneTrans);
                    break;
                }
            }
        }
        // updateWhenOffscreen keeps the hair deforming even when its bounds would otherwise be
        // culled.
        ponyHair.bones = added.ToArray();
        ponyHair.updateWhenOffscreen = true;

        // The list is reused for the second pony, so it is emptied first. Otherwise the first
        // pony's bones would go into the second renderer.
        added.Clear ();
        foreach (Transform thisBone in secondPonyHair.bones)
        {
            foreach (Transform boneTrans in GameObject.Find("pony_skin_1").GetComponent<Animation>().transform.GetComponentsInChildren<Transform>())
            {
                if (boneTrans.name == thisBone.name)
                {
                    added.Add(boneTrans);
                    break;
                }
            }
        }
        secondPonyHair.bones = added.ToArray();
        secondPonyHair.updateWhenOffscreen = true;

        // Groom creation waits for the scene transition, so it runs as a coroutine, and playback
        // begins from there.
        StartCoroutine(CreateGroom());
    }

    protected override void CleanContent()
    {
        //recover amera
        mMainCamera.nearClipPlane = mMainCameraInitNearClipPlane;

        // Shadow components swapped by SetShadows are put back first, while the character and pet
        // are still reachable.
        ResumeShadows();

        //RecoverChar
        mCharacterRootTrans.GetComponentInChildren<WindowAutoYaw>().enabled = true;
        mCharacterTrans.gameObject.SetActive(false);
        mCharacterRootTrans.gameObject.SetActive(false);

        // Restores the idle player and pet animation player and auto-yaw that InitContent and
        // CreateGroom turned off.
        mTallenorRoleIdleAnimationPlayer.enabled = true;

        //recover Pet
        GamePetController.ShareController.CharacterAnimPlayer.enabled = true;
        if (GamePetController.ShareController.CurPetRootTrans.GetComponent<WindowAutoYaw>() != null)
        {
            GamePetController.ShareController.CurPetRootTrans.GetComponent<WindowAutoYaw>().enabled = true;
        }

        // The crown and wand are scene instances created by CreateBrideRing, so they are destroyed
        // here.
        if (BrideRingAnim != null)
        {
            GameObject.Destroy(BrideRingAnim.gameObject);
        }

        if (wandAnim != null)
        {
            GameObject.Destroy (wandAnim.gameObject);
        }

        // Removes the AudioSource that PlayScene found or added on the character.
        if (mIceAudioSource != null)
        {
            GameObject.Destroy(mIceAudioSource);
            mIceAudioSource = null;
        }
        // playBarkAudio loops forever. It was started through the string overload, and that is the
        // only way StopCoroutine by name can stop it.
        StopCoroutine("playBarkAudio");

        base.CleanContent();

        // Replaces the Wedding scene with the Empty scene as the last step of content cleanup.
        SceneManager.LoadScene("Empty");
    }

    protected override void PlayStart()
    {
        base.PlayStart();

        // Starts the ceremony background music. The second argument is passed as true.
        GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.Wedding_Ceremony), true);
    }

    /// <summary>
    /// 播放进行中
    /// </summary>
    protected override void PlayUpdate()
    {
        base.PlayUpdate();
    }

    /// <summary>
    /// 播放结束
    /// </summary>
    protected override void PlayEnd()
    {
        if (mIceAudioSource != null)
        {
            // The character's footstep audio may still be looping, so it is stopped before the
            // base ends playback.
            mIceAudioSource.Stop();
        }
        
        base.PlayEnd();
    }

    /// <summary>
    /// 处理按钮点击
    /// </summary>
    /// <param name="pButton"></param>
    protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
    {
        // Once the scene is leaving, any button returns false here without being handled.
        if (mPlayStatus == PlayStatus.None)
        {
            return false;
        }

        var tResult = true;
        switch (pButton.ButtonId)
        {
            // 下一步
            case GameButtonId.Common_Next:
                {
                    // Next is the only way to release the stage 07 wait in PlayScene. A default
                    // "000" crown is created only if none exists yet, and then isChoosedBrideRing
                    // is set.
                    CytarenSdk.Instance.ShowInterstitial();

                    if (BrideRingAnim == null)
                    {
                        StartCoroutine(CreateBrideRing("000"));
                    }
                    PSDKAnimationScene("Coronation_Select_V_crown");
                    isChoosedBrideRing = true;
                }
                break;
            // 返回地图
            case GameButtonId.Common_Map:
                {
                    // Leaving for the map sets the status to None before switching scenes. This
                    // also ends the MoveCameraPos loop.
                    CytarenSdk.Instance.ShowInterstitial();

                    PSDKAnimationScene("Coronation_Ceremony_Click_Map");
                    PSDKBackToMapFromScene(string.Empty);
                    mPlayStatus = PlayStatus.None;
                    this.EnterGameScene(GameSceneId.Map);
                }
                break;

            // 点击游戏按钮
            case GameButtonId.Map_Dance:
                {
                    // The Map_Dance button skips the rest of the ceremony and goes straight to the
                    // Dance scene.
                    PSDKAnimationScene("Coronation_Ceremony_Click_Skip");

                    mPlayStatus = PlayStatus.None;
                    this.EnterGameScene(GameSceneId.Dance);
                }
                break;
            default:
                {
                    tResult = false;
                }
                break;
        }

        // Buttons not handled here fall through to the base handler, which decides the final
        // result.
        if (!tResult)
        {
            tResult = base.ProcessButtonClick(pButton);
        }

        return tResult;
    }

    /// <summary>
    /// 处理返回键按下事件
    /// </summary>
    public override bool ProcessBackEvent()
    {
        // The base gets the first chance to consume the back key. Otherwise the manager leaves for
        // the map the same way the map button does and ends playback.
        if (base.ProcessBackEvent())
        {
            return true;
        }

        mPlayStatus = PlayStatus.None;
        PSDKAnimationScene("Coronation_Ceremony_Click_Map");
        PSDKBackToMapFromScene(string.Empty);
        this.EnterGameScene(GameSceneId.Map);

        this.PlayEnd();

        return true;
    }

    /// <summary>
    /// 切换播放状态
    /// </summary>
    private void ChangePlayStatus(PlayStatus pPlayStatus)
    {
        mPlayStatus = pPlayStatus;

        // Only Play has an action. Any other status is just stored.
        switch (mPlayStatus)
        {
            case PlayStatus.Play:
                {
                    StartCoroutine(PlayScene());
                }
                break;

        }
    }

    /// <summary>
    /// Plays the ceremony in stages. Each stage starts a camera clip through StartDesignAnim and
    /// waits that clip's length before the next. For example, stage 02 plays "crown_sc02", and if
    /// that clip is 8 s long, the next stage starts 8 s later. The default crown is created first.
    /// StartCoroutine runs it up to its first yield, so BrideRingAnim and wandAnim are set before
    /// stage 06 uses them.
    /// </summary>
    private IEnumerator PlayScene()
    {
        // Chride Ring Create
        StartCoroutine(CreateBrideRing("000"));

        Animation cabAni = GameObject.Find("Dumache").GetComponent<Animation>();
        Animation ponyAni = GameObject.Find("pony_skin").GetComponent<Animation>();
        Animation secondPonyAni = GameObject.Find("pony_skin_1").GetComponent<Animation>();
        Animation bishopAni = GameObject.Find("bishop").GetComponent<Animation>();

        // The character is hidden during the ride stages and shown again at stage 04, when it
        // dismounts.
        mCharacterTrans.gameObject.SetActive(false);

        // Starts the per-frame camera follow. It runs while mPlayStatus stays Play.
        StartCoroutine(MoveCameraPos());

        float tAnimClipLength = StartDesignAnim(AnimClipName[1]);
        ponyAni.Play("run");
        secondPonyAni.Play("run");
        ponyAni["run"].speed = 2f;
        secondPonyAni["run"].speed = 2f;
        cabAni.clip = cabAni.GetClip("crown_sc02");
        cabAni.Play();
        // The cab sound follows the game's music flag and is stopped after stage 03.
        if (mGameMainController.MusicIsOn)
            cabAni.GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(tAnimClipLength);

        // Firework audio is turned off before stage 03 starts.
        GameFireWorkRandomTool[] fireWorkTools = FindObjectsOfType<GameFireWorkRandomTool>();
        for(int i = 0; i<fireWorkTools.Length;i++)
        {
            fireWorkTools[i].TurnOffAudio();
        }
        tAnimClipLength = StartDesignAnim(AnimClipName[2]);
        cabAni.clip = cabAni.GetClip("crown_sc03");
        cabAni.Play();
        AnimationClip groomClip = mGroomAnim.GetClip("crown_sc03");
        mGroomAnim.clip = groomClip;
        mGroomAnim.Play();
        ponyAni.Play("crown_sc03");
        secondPonyAni.Play("crown_sc03");
        yield return new WaitForSeconds(tAnimClipLength);
        cabAni.GetComponent<AudioSource>().Stop();

        tAnimClipLength = StartDesignAnim(AnimClipName[3]);
        cabAni.Play("crown_sc04");
        groomClip = mGroomAnim.GetClip("crown_sc04");
        mGroomAnim.clip = groomClip;
        mGroomAnim.Play();

        // At stage 04 the character reappears with auto-yaw off. Its AudioSource is reused if
        // present, otherwise added, and it then plays the dismount sound once.
        mCharacterTrans.gameObject.SetActive(true);
        if (mCharacterRootTrans.GetComponent<WindowAutoYaw>() != null)
        {
            mCharacterRootTrans.GetComponent<WindowAutoYaw>().enabled = false;
        }

        mIceAnim = mCharacterTrans.GetComponent<Animation>();
        mIceAudioSource = mIceAnim.gameObject.GetComponent<AudioSource>();
        if (mIceAudioSource == null)
        {
            mIceAudioSource = mIceAnim.gameObject.AddComponent<AudioSource>();
        }
        mIceAnim.clip = mIceAnim.GetClip("crown_sc04");
        mIceAnim.Play();

        if (TallenorGlobalDefs.Settings_MusicIsOn)
        {
            mIceAudioSource.clip = mIceDismountAudio;
            mIceAudioSource.loop = false;
            mIceAudioSource.Play();
        }

        yield return new WaitForSeconds(tAnimClipLength);
        // After the dismount clip, both the cab and its parent are hidden.
        cabAni.gameObject.SetActive(false);
        cabAni.transform.parent.gameObject.SetActive(false);
        tAnimClipLength = StartDesignAnim(AnimClipName[4]);

        // From stage 05 on, the pet is shown. Each pet clip is played only if that pet's Animation
        // has it, because pets may lack some clips.
        GamePetController.ShareController.SetPetActive(true);
        Animation petAni = GamePetController.ShareController.CurPetTrans.GetComponent<Animation>();
        if (petAni.GetClip("crown_sc05") != null)
        {
            petAni.clip = petAni.GetClip("crown_sc05");
            petAni.Play();
        }
        AudioSource tPetAudioSource = petAni.gameObject.GetComponent<AudioSource>();
        if (tPetAudioSource == null)
        {
            tPetAudioSource = petAni.gameObject.AddComponent<AudioSource>();
        }
        // Puppy has no statements of its own and falls into the Kitty case, so both play the
        // looping breathing clip. Pony plays its pace clip.
        switch (GamePetController.ShareController.CurPetType)
        {
            case PetType.Pony:
                if (TallenorGlobalDefs.Settings_MusicIsOn)
                {
                    tPetAudioSource.clip = mPonyPaceAudio;
                    tPetAudioSource.loop = true;
                    tPetAudioSource.Play();
                }
                
                break;
            case PetType.Puppy:

            case PetType.Kitty:
                if (TallenorGlobalDefs.Settings_MusicIsOn)
                {
                    tPetAudioSource.clip = mPuppyBreatheAudio;
                    tPetAudioSource.loop = true;
                    tPetAudioSource.Play();
                }
                break;
        }
        // The pet sound starts muted. TurnOnAudio fades it to full over 2 s and then back to 0
        // over 5 s, but only if the game's music flag is on. Otherwise it stays silent.
        tPetAudioSource.volume = 0;

        if (GameMainController.SharedController != null && GameMainController.SharedController.MusicIsOn)
            StartCoroutine(TurnOnAudio(tPetAudioSource));

        groomClip = mGroomAnim.GetClip("crown_sc05");
        mGroomAnim.clip = groomClip;
        mGroomAnim.Play();
        mIceAnim.clip = mIceAnim.GetClip("crown_sc05");
        mIceAnim.Play();

        if (TallenorGlobalDefs.Settings_MusicIsOn)
        {
            mIceAudioSource.clip = mIcePaceAudio;
            mIceAudioSource.loop = true;
            mIceAudioSource.Play();
        }

        yield return new WaitForSeconds(tAnimClipLength);

        // Builds the crown selection panel under the bottom anchor at y 132 and loads its textures
        // and the title texture from Resources.
        GameObject ringObj = GameObject.Instantiate(ringPerfab);
        ringObj.transform.SetParent(GameObject.Find("Anchor(bottom)").transform);
        ringObj.transform.localPosition = new Vector3(0, 132, 0);
        ringObj.transform.localScale = Vector3.one;
        ringObj.transform.localEulerAngles = Vector3.zero;
        ringObj.GetComponent<UITexture>().mainTexture = Resources.Load("coronation_dk", typeof(Texture)) as Texture;

        GameObject.Find("title_bg").GetComponent<UITexture>().mainTexture = Resources.Load("Title", typeof(Texture)) as Texture;

        // The grid is filled over several frames by LoadBrideRing while the next stages keep
        // playing.
        mRingUIPanel = GameObject.FindWithTag("UIPanel_DressIcon").GetComponentInChildren<UIPanel>();
        StartCoroutine(LoadBrideRing(mRingUIPanel));

        // The panel spawned above brings its own "next" button, which InitUI never saw, so it is
        // wired up here.
        GameUISpriteIDButton[] buttons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i].name == "next")
            {
                buttons[i].onWidgetClicked += OnSpriteButtonClicked;
                buttons[i].onWidgetPressed += OnSpriteButtonPressed;
                UIPlaySound uiPlaySound = buttons[i].GetComponent<UIPlaySound>();
                if (uiPlaySound != null)
                {
                    uiPlaySound.enabled = TallenorGlobalDefs.Settings_MusicIsOn;
                }
            }
        }

        // Collects the tweens again so that the new panel is included, and hides it until stage
        // 07.
        mTweenPositions = mUiRootTrans.GetComponentsInChildren<TweenPosition>();
        for (int i = 0; i < mTweenPositions.Length; i++)
        {
            mTweenPositions[i].PlayReverse();
        }

        tAnimClipLength = StartDesignAnim(AnimClipName[5]);
        if ( petAni.GetClip("crown_sc06") != null)
        {
            petAni.clip = petAni.GetClip("crown_sc06");
            petAni.Play();
        }
        groomClip = mGroomAnim.GetClip("crown_sc06");
        mGroomAnim.clip = groomClip;
        mGroomAnim.Play();
        bishopAni.Play("crown_sc06");

        // Bride Ring v011
        BrideRingAnim.Play("crown06");
        wandAnim.Play ("wand06");

        mIceAnim.clip = mIceAnim.GetClip("crown_sc06");
        mIceAnim.Play();

        // At stage 07 the looping footstep sounds stop, and the pet moves to a fixed local offset.
        yield return new WaitForSeconds(tAnimClipLength);
        mIceAudioSource.Stop();
        tPetAudioSource.Stop();
        tAnimClipLength = StartDesignAnim(AnimClipName[6]);
        petAni.transform.localPosition = new Vector3(0f, 0f, 0.2f);
        bishopAni.Play("crown_sc07");
        
        // Bride Ring v012
        BrideRingAnim.Play ("crown07");
        wandAnim.Play ("wand07");

        groomClip = mGroomAnim.GetClip("crown_sc07");
        mGroomAnim.clip = groomClip;
        mGroomAnim.Play();
        mIceAnim.clip = mIceAnim.GetClip("crown_sc07");
        mIceAnim.Play();

        // The panel slides in 0.1 s into stage 07. The coroutine then polls every frame until Next
        // sets isChoosedBrideRing. After that it still waits the full stage 07 clip length,
        // counted from when the choice was made.
        yield return new WaitForSeconds(0.1f);
        ShowRingPanel(true);

        while (!isChoosedBrideRing)
        {
            yield return new WaitForEndOfFrame();
        }

        ShowRingPanel(false);

        yield return new WaitForSeconds(tAnimClipLength);
        tAnimClipLength = StartDesignAnim(AnimClipName[7]);
        bishopAni.Play("crown_sc08");

        // Bride Ring v013
        BrideRingAnim.Play ("crown08");
        wandAnim.Play("wand08");


        groomClip = mGroomAnim.GetClip("crown_sc08");
        mGroomAnim.clip = groomClip;
        mGroomAnim.Play();
        mIceAnim.clip = mIceAnim.GetClip("crown_sc08");
        mIceAnim.Play();

        yield return new WaitForSeconds(tAnimClipLength);
        tAnimClipLength = StartDesignAnim(AnimClipName[8]);
        groomClip = mGroomAnim.GetClip("crown_sc09");
        mGroomAnim.clip = groomClip;
        mGroomAnim.Play();

        // Bride Ring v014
        BrideRingAnim.Play ("crown09");
        wandAnim.Play ("wand09");


        bishopAni.Play("crown_sc09");
        mIceAnim.clip = mIceAnim.GetClip("crown_sc09");
        mIceAnim.Play();

        // The crown is reparented onto "doll Head" 1.933 s into stage 09, with a fixed local pose.
        // The second wait covers the rest of the clip, so the stage still lasts the clip's full
        // length.
        yield return new WaitForSeconds(1.933f);

        BrideRingAnim.transform.parent = GameObject.Find ("doll Head").transform;
        BrideRingAnim.transform.localPosition = new Vector3 (0.05660001f, 0.0416f, -0.1127f);
        BrideRingAnim.transform.localEulerAngles = new Vector3 (0, -180f, -125.9f);

        yield return new WaitForSeconds (tAnimClipLength - 1.933f);

        tAnimClipLength = StartDesignAnim(AnimClipName[9]);
        mIceAnim.clip = mIceAnim.GetClip("crown_sc10");
        mIceAnim.Play();

        groomClip = mGroomAnim.GetClip("crown_sc10");
        mGroomAnim.clip = groomClip;
        mGroomAnim.Play();

        wandAnim.Play ("wand10");

        yield return new WaitForSeconds(tAnimClipLength);

        tAnimClipLength = StartDesignAnim(AnimClipName[10]);
        // Stage 11 moves the pet to another fixed offset. After 2 s the Puppy alone switches to
        // the panting clip and starts the random repeat in playBarkAudio, and the flower particles
        // start.
        petAni.transform.localPosition = new Vector3(0.0441f, 0.018f, -0.1109f);
        if (petAni.GetClip("crown_sc11") != null)
        {
            petAni.clip = petAni.GetClip("crown_sc11");
            petAni.Play();
        }
        mIceAnim.clip = mIceAnim.GetClip("crown_sc11");
        mIceAnim.Play();

        groomClip = mGroomAnim.GetClip("crown_sc11");
        mGroomAnim.clip = groomClip;
        mGroomAnim.Play();

        bishopAni.Play("crown_sc11");
        wandAnim.Play ("wand11");

        yield return new WaitForSeconds(2);

        switch (GamePetController.ShareController.CurPetType)
        {
            case PetType.Puppy:
                if (TallenorGlobalDefs.Settings_MusicIsOn)
                {
                    tPetAudioSource.clip = mPuppyPantingAudio;
                    tPetAudioSource.loop = false;
                    // Full volume is set only when the music setting is on, so with the setting
                    // off the earlier mute stays.
                    tPetAudioSource.volume = 1;
                }
                
                if (GameMainController.SharedController!= null && GameMainController.SharedController.MusicIsOn)
                    StartCoroutine("playBarkAudio",tPetAudioSource);
                break;
        }

        GameObject.Find("Flower_particle").GetComponent<ParticleSystem>().Play();
        if (TallenorGlobalDefs.Settings_MusicIsOn)
            GameObject.Find("Flower_particle").GetComponent<AudioSource>().Play();

        // 2 s of the stage 11 clip have already passed, so this waits the remainder. The pet sound
        // is then stopped, and after one more second the scene moves to Dance.
        yield return new WaitForSeconds(tAnimClipLength-2);
        tPetAudioSource.Stop();
        yield return new WaitForSeconds(1); 

        mPlayStatus = PlayStatus.None;
        this.EnterGameScene(GameSceneId.Dance);
    }

    /// <summary>
    /// Plays the camera clip "crown_sc" + suffix and returns its length in seconds. For example,
    /// "05" plays "crown_sc05". The length serves as the wait time for the current stage.
    /// </summary>
    private float StartDesignAnim(string pAnimName)
    {
        string tAnimName = "crown_sc" + pAnimName;

        mCameraAnim.clip = mCameraAnim.GetClip(tAnimName);
        mCameraAnim.Play();

        return mCameraAnim[tAnimName].clip.length;
    }

    public  void TurnOffAudio(AudioSource pAudioSource)
    {
        // Uses iTween to fade the source's volume to 0 over 5 s.
        iTween.AudioTo(pAudioSource.gameObject, iTween.Hash("volume", 0, "time", 5f));
    }

    private  IEnumerator TurnOnAudio(AudioSource pAudioSource)
    {
        
        // Fades in to 1 over 2 s, waits those 2 s, then starts the 5 s fade-out. The sound swells
        // briefly and then dies away.
        iTween.AudioTo(pAudioSource.gameObject, iTween.Hash("volume", 1, "time", 2f));
        yield return new WaitForSeconds(2);
        TurnOffAudio(pAudioSource);
    }

    /// <summary>
    /// Replays the current clip every 1, 2 or 3 s (Random.Range with ints excludes the upper
    /// bound). It never ends on its own and is stopped by name in CleanContent.
    /// </summary>
    private IEnumerator playBarkAudio(AudioSource pAudioSource)
    {
        while (true)
        {
            int time = Random.Range(1, 4);
            yield return new WaitForSeconds(time);
            pAudioSource.Play();
        }
    }

    private IEnumerator MoveCameraPos()
    {
        // Waiting for the end of the frame applies the camera pose after that frame's animation
        // has moved the anchors. The loop exits on the first check after the status leaves Play.
        while (mPlayStatus == PlayStatus.Play)
        {
            yield return new WaitForEndOfFrame();
            mMainCamera.transform.position = mCameraPosObj.transform.position;
            mMainCamera.transform.LookAt(mCameraLookAtPosObj.transform.position);

        }
    }

    /// <summary>
    /// Looks up the current groom outfit's data, spawns its prefab under the scene root and tints
    /// the "head" and "body" meshes with its skin colour.
    /// </summary>
    private IEnumerator CreateGroom()
    {
        GroomDreesType tCurrentGroomDreesType = mData.CurrentGroomDress;
        Dictionary<GroomDreesType, GroomData> tCurrGroomDatas = mData.GetGroomDatas();
        GroomData tCurrentGroomData = tCurrGroomDatas[tCurrentGroomDreesType];

        this.mGroomTrans = AddDynamicChildObject<Transform>(this.mWedding3DSceneRoot, Resources.Load(tCurrentGroomData.groomPerfab) as GameObject);
        SetSkinnedMeshRendererMainTextureColor(mGroomTrans, "head", tCurrentGroomData.groomSkinColor);
        SetSkinnedMeshRendererMainTextureColor(mGroomTrans, "body", tCurrentGroomData.groomSkinColor);
        this.mGroomAnim = mGroomTrans.GetComponentInChildren<Animation>();

       
        // Waits for the scene transition to finish, then enables the map and skin buttons' sprites
        // and colliders.
        while (!mGameMainController.SceneSwitchTransitionFinished)
        {
            yield return new WaitForEndOfFrame();
        }

        GameObject.Find("map").GetComponent<UISprite>().enabled = true;
        GameObject.Find("map").GetComponent<BoxCollider>().enabled = true;
        GameObject.Find("skin").GetComponent<UISprite>().enabled = true;
        GameObject.Find("skin").GetComponent<BoxCollider>().enabled = true;

        // The pet is activated so its animation player and auto-yaw can be turned off and
        // SetShadows can reach its shadow. It is then hidden again until stage 05.
        GamePetController.ShareController.SetPetActive(true);
        GamePetController.ShareController.CharacterAnimPlayer.enabled = false;
        if (GamePetController.ShareController.CurPetRootTrans.GetComponent<WindowAutoYaw>() != null)
        {
            GamePetController.ShareController.CurPetRootTrans.GetComponent<WindowAutoYaw>().enabled = false;
        }

        SetShadows();

        GamePetController.ShareController.SetPetActive(false);

        // Switching to Play starts PlayScene and lets MoveCameraPos run.
        mPlayStatus = PlayStatus.Play;
        ChangePlayStatus(mPlayStatus);
    }

    /// <summary>
    /// For the groom, character and pet, this disables the default shadow follower, forces the
    /// shadow mesh visible and pins it with a GameShadowTool. The tool is added if missing, follows
    /// the same root, and sits at height 0.0005. ResumeShadows undoes this.
    /// </summary>
    private void SetShadows()
    {
        TallenorSceneObjectShadow shadow = this.mGroomAnim.GetComponentInChildren<TallenorSceneObjectShadow>();
        if (shadow != null)
        {
            shadow.enabled = false;
            shadow.GetComponent<MeshRenderer>().enabled = true;
            GameShadowTool groomShadowTool = shadow.GetComponent<GameShadowTool>();
            if (groomShadowTool == null)
            {
                groomShadowTool = shadow.gameObject.AddComponent<GameShadowTool>();
            }
            groomShadowTool.targetTrans = shadow.followingRootTrans;
            groomShadowTool.targetPosY = 0.0005f;
        }
        shadow = this.mCharacterTrans.GetComponentInChildren<TallenorSceneObjectShadow>();
        if (shadow != null)
        {
            shadow.enabled = false;
            shadow.GetComponent<MeshRenderer>().enabled = true;
            GameShadowTool characterShadowTool = shadow.GetComponent<GameShadowTool>();
            if (characterShadowTool == null)
            {
                characterShadowTool = shadow.gameObject.AddComponent<GameShadowTool>();
            }
            characterShadowTool.targetTrans = shadow.followingRootTrans;
            characterShadowTool.targetPosY = 0.0005f;
        }

        shadow = GamePetController.ShareController.CurPetTrans.GetComponentInChildren<TallenorSceneObjectShadow>();
        if (shadow != null)
        {
            shadow.enabled = false;
            shadow.GetComponent<MeshRenderer>().enabled = true;
            GameShadowTool petShadowTool = shadow.GetComponent<GameShadowTool>();
            if (petShadowTool == null)
            {
                petShadowTool = shadow.gameObject.AddComponent<GameShadowTool>();
            }
            petShadowTool.targetTrans = shadow.followingRootTrans;
            petShadowTool.targetPosY = 0.0005f;
        }
    }

    /// <summary>
    /// Turns each shadow follower back on and removes the GameShadowTool. The character and pet are
    /// briefly activated because GetComponentInChildren skips inactive objects. Their previous
    /// active states are then restored.
    /// </summary>
    private void ResumeShadows()
    {
        TallenorSceneObjectShadow shadow = this.mGroomAnim.GetComponentInChildren<TallenorSceneObjectShadow>();
        if (shadow != null)
        {
            shadow.enabled = true;

            GameShadowTool groomShadowTool = shadow.GetComponent<GameShadowTool>();
            if (groomShadowTool != null)
            {
                GameObject.Destroy(groomShadowTool);
            }
        }

        bool charActiveSelf = mCharacterTrans.gameObject.activeSelf;
        mCharacterTrans.gameObject.SetActive(true);
        shadow = this.mCharacterTrans.GetComponentInChildren<TallenorSceneObjectShadow>();
        if (shadow != null)
        {
            shadow.enabled = true;
            GameShadowTool characterShadowTool = shadow.GetComponent<GameShadowTool>();
            if (characterShadowTool != null)
            {
                GameObject.Destroy(characterShadowTool);
            }
        }
        mCharacterTrans.gameObject.SetActive(charActiveSelf);

        bool petActiveSelf = GamePetController.ShareController.CurPetRootTrans.gameObject.activeSelf;
        GamePetController.ShareController.SetPetActive(true);
        shadow = GamePetController.ShareController.CurPetTrans.GetComponentInChildren<TallenorSceneObjectShadow>();
        if (shadow != null)
        {
            shadow.enabled = true;
            GameShadowTool petShadowTool = shadow.GetComponent<GameShadowTool>();
            if (petShadowTool != null)
            {
                GameObject.Destroy(petShadowTool);
            }
        }
        GamePetController.ShareController.SetPetActive(petActiveSelf);
    }

    /// <summary>
    /// Forward slides the tweened panels into view and reverse hides them. This relies on
    /// mTweenPositions having been gathered again in PlayScene.
    /// </summary>
    void ShowRingPanel(bool pShow)
    {
        for (int i = 0; i < mTweenPositions.Length; i++)
        {
            if (pShow)
            {
                mTweenPositions[i].PlayForward();
            }
            else
            {
                mTweenPositions[i].PlayReverse();
            }
        }
    }

    /// <summary>
    /// load bride ring pack
    /// </summary>
    private IEnumerator LoadBrideRing(UIPanel pUIpanel)
    {
        // Finds the Crown subcategory by comparing category names in the Dressup map, then waits
        // frame by frame until that category's icon atlases are ready.
        UIGrid uiGrid = pUIpanel.GetComponentInChildren<UIGrid>();

        Dictionary<GameDressSubCategory, string> subUICategoryInfos = mData.DressUISubCategoryInfos(GameDressMainCategory.Dressup);
        TallenorUIDressCategoryData tUiCategoryData = null;

        foreach (string categoryInfo in subUICategoryInfos.Values)
        {
            if (categoryInfo == mData.GetCategoryName(GameDressSubCategory.Crown))
            {
                tUiCategoryData = TallenorDressAssetManager.SharedManager.DressUICategoryData(categoryInfo);
                break;
            }
        }

        if (tUiCategoryData == null)
        {
            Debug.LogError("undefined");
        }

        while (!this.mDressController.UiCategoryIconUiAtlasesIsReady(tUiCategoryData))
        {
            yield return new WaitForEndOfFrame();
        }

        // One grid button is created per item whose icon and atlas icon names are both set.
        // ringIndex restarts at 0 for each pack, so the first item of every pack is forced to
        // Selected.
        List<TallenorDressCategoryItemPackData> categoryDatas = tUiCategoryData.CategoryItemPackDatas;

        foreach (TallenorDressCategoryItemPackData categoryData in categoryDatas)
        {
            Dictionary<string, TallenorDressIconCategoryItemData> categoryItemDatas = categoryData.ItemDatas;
            int ringIndex = 0;
            foreach (TallenorDressIconCategoryItemData itemData in categoryItemDatas.Values)
            {
                ringIndex++;
                if (!string.IsNullOrEmpty(itemData.itemInfo.icon) && !string.IsNullOrEmpty(itemData.itemInfo.iconInUiAtlas))
                {
                    GameObject itemObj = TallenorGlobalDefs.AddChild(uiGrid.gameObject, BrideRingPerfeb);

                    if (itemObj != null)
                    {
                        GameUIDressIconSpriteButton item = itemObj.GetComponent<GameUIDressIconSpriteButton>();
                        item.onWidgetClicked += OnDressIconItemClicked;
                        item.onWidgetPressed += OnDressIconItemPressed;
                        item.ItemData = itemData;
                        // Unlocked items get a "_" prefix on their name. CreateBrideRing matches
                        // by substring, so the prefix does not change which crown is chosen.
                        item.name = (item.Locked ? "" : "_") + itemData.itemInfo.name;

                        item.selectTarget.atlas = itemData.linkedIconPackBundleData.UseUiAtlas(itemData.itemInfo.iconInUiAtlas);
                        item.selectTarget.spriteName = itemData.itemInfo.icon + "_xz";

                        item.selectTarget.MakePixelPerfect();

                        item.Selected = mDressController.StyleItemIsDressed(itemData.itemInfo.name);

                        // Crown locks apply only while the GroomDress scene is not yet released.
                        // An icon listed in CrownLockData with the value false is locked, and a
                        // missing icon is unlocked.
                        if (!GameData.SharedData.IsSceneReleasedAllowEnter(GameSceneId.GroomDress))
                        {
                            bool limited = GameData.SharedData.CrownLockData.ContainsKey(item.ItemData.itemInfo.icon);
                            if (limited)
                            {
                                limited = !GameData.SharedData.CrownLockData[item.ItemData.itemInfo.icon];
                            }
                            item.Locked = limited;
                        }
                        if(ringIndex == 1)
                        {
                            item.Selected = true;
                        }

                        // Yields one frame per created item, and the free-unlock label is sized
                        // after that frame.
                        yield return new WaitForEndOfFrame();

                        if (item.getFreeTarget != null)
                        {
                            item.getFreeTarget.SetDimensions(100, 25);
                        }
                        UIPlaySound buttonSound = item.GetComponent<UIPlaySound>();
                        if (buttonSound != null)
                        {
                            buttonSound.enabled = TallenorGlobalDefs.Settings_MusicIsOn;
                        }
                    }
                }
            }

        }
        // The grid is repositioned once, after all items have been added.
        uiGrid.repositionNow = true;
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// For a locked item, this offers either a reward-ad unlock, when its free option is shown, or
    /// the mini store. An unlocked item becomes the only selected button, and its name is passed to
    /// CreateBrideRing.
    /// </summary>
    private void OnDressIconItemClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem)
    {
        GameUIDressIconSpriteButton[] dressIconSpriteButtons = mRingUIPanel.GetComponentsInChildren<GameUIDressIconSpriteButton>();
        GameUIDressIconSpriteButton iconItem = (GameUIDressIconSpriteButton)pItem;
        if (iconItem.Locked)
        {
            if (iconItem.IsGetFreeShowed)
            {
                GameUnlockItemController unlock = iconItem.GetComponent<GameUnlockItemController>();
                if (unlock == null)
                {
                    unlock = iconItem.gameObject.AddComponent<GameUnlockItemController>();
                    unlock.unlockEffectObjectPrefab = unlockEffectPrefab;
                }
                // The callback refreshes every button's lock flag in the grid. On success it
                // unlocks the item and records the unlock as true in CrownLockData, which
                // LoadBrideRing reads.
                StartCoroutine(unlock.ShowRewardAdsUnlockItem((bool pResult) =>
                {
                    UIGrid uiGrid = iconItem.GetComponentInParent<UIGrid>();
                    if (uiGrid != null)
                    {
                        GameUIDressIconSpriteButton[] btns = uiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
                        foreach (GameUIDressIconSpriteButton btn in btns)
                        {
                            btn.UpdateLockFlag();
                        }
                    }

                    if (pResult)
                    {
                        iconItem.Locked = false;
                        TallenorDressStyleCategoryItemData itemData = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
                        mData.CrownLockData[iconItem.ItemData.itemInfo.icon] = true;
  
                    }

                }));
            }
            else
            {
                StartCoroutine(mStoreController.UpdateProductInfosAndShowMiniStore(GameStoreProductId.SceneLimitation_Dance, true));
            }

            return;
        }

        for (int i = 0; i < dressIconSpriteButtons.Length; i++)
        {
            if (dressIconSpriteButtons[i] == iconItem)
            {
                dressIconSpriteButtons[i].Selected = true;
            }
            else
            {
                dressIconSpriteButtons[i].Selected = false;
            }
        }

        PSDKAnimationScene("Coronation_Ceremony_Select_crown");
        StartCoroutine(CreateBrideRing(pItem.name));
    }

    private void OnDressIconItemPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown)
    {

    }

    /// <summary>
    /// After a successful purchase, each style button's lock is recomputed. A button stays locked
    /// only if its model pack is locked and the item is not reward-unlocked.
    /// </summary>
    private void OnMiniStoreFinished(GameStoreController.EventState pState)
    {
        switch (pState)
        {
            case GameStoreController.EventState.BuySuccessful:
                {
                    UIGrid grid = mRingUIPanel.GetComponentInChildren<UIGrid>();

                    if (grid != null)
                    {
                        GameUIDressIconSpriteButton[] btns = grid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
                        foreach (GameUIDressIconSpriteButton btn in btns)
                        {
                            TallenorDressIconCategoryItemData iconItemData = btn.ItemData;
                            if (iconItemData is TallenorDressStyleCategoryItemData)
                            {
                                TallenorDressStyleCategoryItemData styleItemData = (TallenorDressStyleCategoryItemData)iconItemData;

                                TallenorDressStyleItemInfo styleInfo = styleItemData.StyleItemInfo;
                                btn.Locked = TallenorDressAssetManager.SharedManager.DressModelPackIsLocked(styleInfo.modelPack) &&
                                             !this.mDressController.DressItemIsRewardUnlocked(styleItemData.StyleItemInfo.modelItem);

                            }
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Replaces the crown and wand. Any existing pair is destroyed, and the pair is chosen by the
    /// first code that the item name contains, checked from "000" to "004". For example,
    /// "_crown002" contains "002" and loads "crown_003" and "wand_003".
    /// </summary>
    IEnumerator CreateBrideRing(string pItem)
    {
        if (BrideRingAnim != null)
        {
            GameObject.Destroy(BrideRingAnim.gameObject);           
            GameObject.Destroy(wandAnim.gameObject);
        }

        GameObject crownObj = null;
        GameObject wandObj = null;
        if (pItem.Contains("000"))
        {
            crownObj = GameObject.Instantiate(Resources.Load("crown_001")) as GameObject;
            wandObj = GameObject.Instantiate(Resources.Load("wand_001")) as GameObject;
        }
        else if (pItem.Contains("001"))
        {
            crownObj = GameObject.Instantiate(Resources.Load("crown_002")) as GameObject;
            wandObj = GameObject.Instantiate(Resources.Load("wand_002")) as GameObject;
        }
        else if (pItem.Contains("002"))
        {
            crownObj = GameObject.Instantiate(Resources.Load("crown_003")) as GameObject;
            wandObj = GameObject.Instantiate(Resources.Load("wand_003")) as GameObject;
        }
        else if (pItem.Contains("003"))
        {
            crownObj = GameObject.Instantiate(Resources.Load("crown_004")) as GameObject;
            wandObj = GameObject.Instantiate(Resources.Load("wand_004")) as GameObject;
        }
        else if (pItem.Contains("004"))
        {
            crownObj = GameObject.Instantiate(Resources.Load("crown_005")) as GameObject;
            wandObj = GameObject.Instantiate(Resources.Load("wand_005")) as GameObject;
        }

        // Both objects go under "CoronationGameObject" with their local transforms reset, so their
        // animations play relative to that anchor.
        crownObj.transform.SetParent(GameObject.Find("CoronationGameObject").transform);
        crownObj.transform.localPosition = Vector3.zero;
        crownObj.transform.localEulerAngles = Vector3.zero;
        crownObj.transform.localScale = Vector3.one;

        wandObj.transform.SetParent(GameObject.Find("CoronationGameObject").transform);
        wandObj.transform.localPosition = Vector3.zero;
        wandObj.transform.localEulerAngles = Vector3.zero;
        wandObj.transform.localScale = Vector3.one;

        BrideRingAnim = crownObj.GetComponent<Animation>();
        wandAnim = wandObj.GetComponent<Animation>();

        yield return new WaitForEndOfFrame();
       
    }

    /// <summary>
    /// Returns the first dressed renderer whose style category matches the given name, ignoring
    /// case. It returns null for an empty name or when nothing matches.
    /// </summary>
    private SkinnedMeshRenderer FindCurDressedStyleMeshRenderer(string categoryName)
    {
        if (string.IsNullOrEmpty(categoryName))
        {
            return null;
        }

        foreach (KeyValuePair<string, SkinnedMeshRenderer> kp in mDressController.mDressedSytleItemLinkedRenderers)
        {
            SkinnedMeshRenderer iter = kp.Value;

            if (iter != null)
            {
                TallenorDressStyleCategoryItemData styleData = mDressController.GetDressStyleCategoryItemData(iter.gameObject);
                if (styleData != null && styleData.StyleItemInfo.category.Equals(categoryName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return iter;
                }
            }
        }

        return null;
    }
}
