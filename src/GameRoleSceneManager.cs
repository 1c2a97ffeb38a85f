/*
 * Runs the character-customisation scene, where the player picks face, skin and preset options for
 * the character through a two-panel NGUI menu: categories in one panel and item icons in the
 * other. PlayStart starts at step 0, and each step's icon list is built by LoadRoleData from the
 * GameData category definitions, filtered for compatibility and visibility. Changing step or
 * category starts a chain of panel transitions: the icon panel hides, the category panel may hide,
 * PlayUpdate rebuilds the icons once their atlases are ready, and then the panels reappear.
 * mPlayStatus gates scene touch while that chain runs. Clicking an icon either starts the unlock
 * or store flow, or applies skin color, a face preset or a morph value, and then eases the
 * character toward the category's focus pose.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RenreRia;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;
using RenreRia.SceneManagement;

public class GameRoleSceneManager : GameSceneManagerBase
{
    /// <summary>
    /// Prefab spawned once per available UI category into the category panel's grid by
    /// SwitchDressUiCategoryButtons.
    /// </summary>
    public GameObject uiCategoryButtonObjectPrefab;
    public GameObject uiIconItemObjectPrefab;
    /// <summary>
    /// Taller icon prefab used instead of uiIconItemObjectPrefab when the category's first name
    /// contains "dress"; its grid rows are 170 high instead of 120.
    /// </summary>
    public GameObject uiIconItemHeadObjectPrefab;
    /// <summary>
    /// Loaded through TallenorPlatformSpecialSettings in InitUI and assigned to every UI sprite
    /// under the UI root that has no atlas, and to each category button.
    /// </summary>
    public string needMatchedUIAtlasResourceName = "ice_uiatlas_home";
    public string backgroundResourceName = "bride_spa_background"; 
    /// <summary>
    /// First category name of the selected UI category; SetRoleOrientation uses it to look up the
    /// character focus pose after each click.
    /// </summary>
    private string mCurCategory = string.Empty;
    /// <summary>
    /// DressPlay accepts scene touch, RoleIconPrepare waits in PlayUpdate for panels to hide and
    /// atlases to load, and None blocks button handling after PlayEnd.
    /// </summary>
    private enum PlayStatus
    {
        None,
        DressPlay,
        RoleIconPrepare,
    }
    
    private UIPanel mRoleIconPanel;
    private UIPanel mRoleCategoryPanel;
    private TallenorUITransitionPlayer mUiRoleCategoryTransition;
    private TallenorUITransitionPlayer mUiRoleIconTransition;
    /// <summary>
    /// Resting local Y of the icon panel, captured in InitUI so that each rebuild can scroll the
    /// panel back to its top.
    /// </summary>
    private float mUiDressIconPanelOriginPosY;
    /// <summary>
    /// Same as the icon panel origin, but for the category panel; restored in
    /// SwitchDressUiCategoryButtons.
    /// </summary>
    private float mUiDressCategoryPanelOriginPosY;
    private UIAtlas mNeedMatchedUIAtlas;
    
    private PlayStatus mPlayStatus;
    
    private GameData mData;
    private TallenorDressController mDressController;
    
    private UITexture mBackground;
    private Transform mBackgroundTrans;
    
    /// <summary>
    /// Background edge ratio and the screen-space limits that FitToBackgroundEdges compares the
    /// background's top and bottom edges against.
    /// </summary>
    private float mBackgroundEdgeRatio;
    private float mBackgroundUpperEdgeScreenPosY;
    private float mBackgroundLowerEdgeScreenPosY;
    
    /// <summary>
    /// Drag start sets mContentFocusForceStop when a focus is in progress.
    /// </summary>
    private bool mContentIsFocusing;
    private bool mContentFocusForceStop;

    /// <summary>
    /// Chosen once at drag start: true when the first horizontal delta is larger than the vertical
    /// one, which turns the drag into Y rotation instead of a look-up or bow gesture.
    /// </summary>
    private bool mIsDragRotating;//拖动做旋转
    /// <summary>
    /// Vertical delta of the drag's first frame; its sign picks look-up (&gt;= 0) or bow (&lt; 0)
    /// for both the start and the return animation.
    /// </summary>
    private float mDeltaMoveY;
    /// <summary>
    /// Makes the look-up or bow animation start only once per drag, and tells the drag end that a
    /// return animation is owed.
    /// </summary>
    private bool mAniPlayed;
    
    /// <summary>
    /// Index into GameData.RoleCategoryStepOrders and mRoleUICategoryStepDatas; -1 before the first
    /// step, and it moves past either end only just before the scene switches away.
    /// </summary>
    private int mCurrRoleUICategoryStepIndex;
    
    /// <summary>
    /// Lazily sized to RoleCategoryStepOrders.Length; each slot is filled by LoadRoleData when its
    /// step is first reached going forward.
    /// </summary>
    private GameDressUICategoryStepData[] mRoleUICategoryStepDatas;
    
    
    private TallenorUIDressCategoryData mCurrUICategoryData;
    
    /// <summary>
    /// Set by UpdateDressPanel: true when a step change needs both panels rebuilt, false when a
    /// category click rebuilds only the icons.
    /// </summary>
    private bool mUICategoryPanelShouldReload;
    private bool mUICategoryPanelShouldRefresh;

    /// <summary>
    /// Material instances of the dressed "body" and "face" renderers found in InitContent; a skin
    /// color pick tints both.
    /// </summary>
    private Material mBodyMaterial;
    private Material mFaceMaterial;
    
    

    private TallenorDressAssetManager mDressAssetManager;
    
    public GameObject unlockEffectPrefab;
    /// <summary>
    /// Currently highlighted category and icon buttons; the previous selection is cleared before a
    /// new one is set.
    /// </summary>
    private GameUIDressCategoryFrameSpriteButton mCurrSelectedCategoryButton;
    private GameUIDressIconSpriteButton mCurrIconSpriteButton;
    /// <summary>
    /// Object tagged "Player", scaled by 10 while this scene is active and reset to unit scale in
    /// CleanContent.
    /// </summary>
    private GameObject mPlayerDoll;

    public override ITallenorSceneManagerController MainController
    {
        // After the base stores the controller, caches the shared character root and character
        // transforms and the idle animation player, which the content, drag and focus code rely
        // on.
        set
        {
            base.MainController = value;
            if(mGameMainController != null)
            {
                mCharacterRootTrans = mGameMainController.SceneCharacterRootTrans;
                mCharacterTrans = mGameMainController.SceneCharacterTrans;
                mCharacterAnimationPlayer = mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
            }
        }
    }
    /// <summary>
    /// Right-hand screen strip 376 units wide at a 768-pixel reference height, scaled with the
    /// actual height; for example, a 2048x1536 screen gives a scale of 2, so the strip is 752 wide
    /// starting at x = 1296. Drags that start inside it are left to the UI. It is computed when the
    /// component is created, so later resolution changes are not reflected.
    /// </summary>
    private Rect uiRect = new Rect(Screen.width - 376 * (Screen.height / 768f), 0f, 376 * (Screen.height / 768f), Screen.height);
    /// <summary>
    /// Grabs the shared data, dress controller and asset manager, and reactivates the character
    /// objects that CleanContent deactivates.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        
        mData = GameData.SharedData;
        mDressController = TallenorDressController.SharedController;
        
        mDressAssetManager = TallenorDressAssetManager.SharedManager;
        mCharacterRootTrans.gameObject.SetActive(true);
        mCharacterTrans.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Holds scene initialization back until the dress controller reports that all basic dress
    /// assets are prepared.
    /// </summary>
    protected override bool IsSceneReadyForInitialization
    {
        get
        {
            return mDressController.AllBasicDressPrepareIsReady && base.IsSceneReadyForInitialization;
        }
    }

    /// <summary>
    /// Declares that this scene owns its UI, content and background, so the base calls the matching
    /// Init/Clean overrides below.
    /// </summary>
    protected override void InitSceneElementTypes()
    {
        base.InitSceneElementTypes();
        
        mOwnedSceneElementTypes |= SceneElementType.UI | SceneElementType.Content | SceneElementType.Background;
    }
    
    /// <summary>
    /// Places the background at two thirds of the base distance; for example, a base distance of 15
    /// becomes 10.
    /// </summary>
    protected override void InitBackgroundDistance()
    {
        base.InitBackgroundDistance();
        mBackgroundDistance /= 1.5f;
    }
    
    /// <summary>
    /// Builds a background texture from backgroundResourceName at 1.2x scale, nudged 0.3 along
    /// local forward.
    /// </summary>
    protected override void InitBackground()
    {
        base.InitBackground();

        mBackground = GenerateBackgroundUiTexture(new Vector3(1.2f, 1.2f, 1f), 0, null, backgroundResourceName);
        
        mBackground.transform.localPosition = Vector3.forward * 0.3f;
    }
    
    /// <summary>
    /// Destroys the background this scene created before letting the base clean up its own
    /// background state.
    /// </summary>
    protected override void CleanBackground()
    {
        if(mBackground != null)
        {
            Destroy(mBackground.gameObject);
            mBackground = null;
        }
        
        base.CleanBackground();
    }

    /// <summary>
    /// Re-applies the dressed style items and resets the idle animation for this scene before the
    /// character is posed.
    /// </summary>
    protected override void InitContent()
    {
        base.InitContent();
        
        mDressController.UpdateStyleItems(true, true, true);
        mDressController.StopCharacterIdleAnimation(false);
        mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterRoleAnimPlayerData, true, true);
        
        // Fixed starting pose: the root is lowered and scaled 6x, and the character faces forward;
        // FocusSceneContent later eases from here.
        if(mCharacterRootTrans != null)
        {
            mCharacterRootTrans.localPosition = new Vector3(0.16f, -3.25f, 0f);
            mCharacterRootTrans.localScale = new Vector3(6f, 6f, 6f);
            mCharacterTrans.localEulerAngles = Vector3.zero;
        }
        
        // Reading .material makes Unity return a per-renderer material instance, so later skin
        // tinting changes only this character's body and face.
        SkinnedMeshRenderer bodyMeshRenderer = FindCurDressedStyleMeshRenderer("body"); 
        if (bodyMeshRenderer != null)
        {
            mBodyMaterial = bodyMeshRenderer.material;       
        }
        
        SkinnedMeshRenderer faceMeshRenderer = FindCurDressedStyleMeshRenderer("face"); 
        if (faceMeshRenderer != null)
        {
            mFaceMaterial = faceMeshRenderer.material;        
        }
         
        // The object tagged "Player" is enlarged only for this scene and restored in CleanContent.
        mPlayerDoll = GameObject.FindWithTag("Player");
        if(mPlayerDoll != null)
        {
            mPlayerDoll.transform.localScale = Vector3.one * 10f;
        }
    }
    
    /// <summary>
    /// Undoes InitContent: stops the idle animation, hides and resets the character transforms,
    /// drops the material references and restores the "Player" object's scale.
    /// </summary>
    protected override void CleanContent()
    {
        if(mDressController != null)
        {
            mDressController.StopCharacterIdleAnimation(true);
        }
        
        if(mCharacterTrans != null)
        {
            mCharacterTrans.gameObject.SetActive(false);
            mCharacterTrans.localEulerAngles = Vector3.zero;
        }

        if(mCharacterRootTrans != null)
        {
            mCharacterRootTrans.gameObject.SetActive(false);
            mCharacterRootTrans.localPosition = Vector3.zero;
            mCharacterRootTrans.localScale = Vector3.one;
        }

        if (mBodyMaterial != null)
        {
            mBodyMaterial = null;
        }
        
        if (mFaceMaterial != null)
        {
            mFaceMaterial = null;
        }
        
        if(mPlayerDoll != null)
        {
            mPlayerDoll.transform.localScale = Vector3.one;
            mPlayerDoll = null;
        }
        
        base.CleanContent();
    }

    /// <summary>
    /// Binds the scene's prebuilt UI: fills in missing atlases, finds the two panels by tag, hooks
    /// their transition callbacks and wires every sprite button.
    /// </summary>
    protected override void InitUI()
    {
        base.InitUI();
        
        mUiRootTrans.gameObject.name = "UI Root - Role";
        
        mNeedMatchedUIAtlas = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<UIAtlas>(needMatchedUIAtlasResourceName);

        UISprite[] sprites = mUiRootTrans.GetComponentsInChildren<UISprite>(true);
        // Only sprites with no atlas get the device-matched atlas; sprites that already have one
        // keep it.
        if(sprites != null && sprites.Length > 0)
        {
            foreach(var sprite in sprites)
            {
                if(sprite.atlas == null)
                {
                    sprite.atlas = mNeedMatchedUIAtlas;
                }
            }
        }
       
        // The category panel's transition player sits on a parent, and the icon panel's sits on
        // the tagged object itself, where the panel is a child.
        GameObject uiCategoryPanel = GameObject.FindWithTag("UIPanel_RoleCategory");
        mRoleCategoryPanel = uiCategoryPanel.GetComponent<UIPanel>();
        mUiDressCategoryPanelOriginPosY = mRoleCategoryPanel.transform.localPosition.y;
        mUiRoleCategoryTransition = uiCategoryPanel.FindInParents<TallenorUITransitionPlayer>();
        mUiRoleCategoryTransition.onUIAppeared += OnDressCategoryPanelAppeared;
        mUiRoleCategoryTransition.onUIDisappeared += OnDressCategoryPanelDisappeared;
        
        GameObject uiIconPanel = GameObject.FindWithTag("UIPanel_RoleIcon");
        mRoleIconPanel = uiIconPanel.GetComponentInChildren<UIPanel>();
        mUiDressIconPanelOriginPosY = mRoleIconPanel.transform.localPosition.y;
        mUiRoleIconTransition = uiIconPanel.GetComponent<TallenorUITransitionPlayer>();
        mUiRoleIconTransition.onUIAppeared += OnDressIconPanelAppeared;
        mUiRoleIconTransition.onUIDisappeared += OnDressIconPanelDisappeared;
        // Replaces the icon panel's default transitions with spring-based slides, so the panel
        // scrolls off and back instead of using the default animation.
        mUiRoleIconTransition.appearCoroutneFunc = DressIconPanelAppear;
        mUiRoleIconTransition.disappearCoroutneFunc = DressIconPanelDisappear;

        // Click sounds on buttons follow the music setting read at this moment.
        bool musicIsOn = mMainController.MusicIsOn;
        GameUISpriteIDButton[] sprIdBtns = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach(var sprIdBtn in sprIdBtns)
        {
            sprIdBtn.onWidgetClicked += OnSpriteButtonClicked;
            sprIdBtn.onWidgetPressed += OnSpriteButtonPressed;
            UIPlaySound sound = sprIdBtn.GetComponent<UIPlaySound>();
            if(sound != null)
            {
                sound.enabled = musicIsOn;
            }
        }
        
        GameUISwitchSpriteIDButton[] switchSprIdBtns = mUiRootTrans.GetComponentsInChildren<GameUISwitchSpriteIDButton>();
        foreach(var switchSprIdBtn in switchSprIdBtns)
        {
            switchSprIdBtn.onWidgetClicked += OnSwitchSpriteButtonClicked;
            switchSprIdBtn.onWidgetPressed += OnSwitchSpriteButtonPressed;
            UIPlaySound sound = switchSprIdBtn.GetComponent<UIPlaySound>();
            if(sound != null)
            {
                sound.enabled = musicIsOn;
            }
        }
        
        // Subscribed here and removed in CleanUI, so purchase results refresh icon locks only
        // while this UI exists.
        mStoreController.onStoreEvent += OnMiniStoreFinished;
    }

    /// <summary>
    /// Unsubscribes from the store before releasing unused model data and UI root textures.
    /// </summary>
    protected override void CleanUI()
    {
        mStoreController.onStoreEvent -= OnMiniStoreFinished;

        unlockEffectPrefab = null;
        mDressAssetManager.CleanAllUnusedModelDatas();
        CleanUIRootTextures();
        base.CleanUI();
    }
    
    /// <summary>
    /// Starts background music, then sets the step index to -1 so that
    /// SwitchRoleUICategoryStep(true) advances it to step 0 and loads it.
    /// </summary>
    protected override void PlayStart()
    {
        base.PlayStart();

        GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.PhotoAndRole), true);
        
        mPlayStatus = PlayStatus.DressPlay;
        mCurrRoleUICategoryStepIndex = -1;
        SwitchRoleUICategoryStep(true);
        
        mCharacterAnimationPlayer.enabled = true;
        mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterRoleAnimPlayerData, true, true);
    }
    
    /// <summary>
    /// Drives the rebuild chain started by UpdateDressPanel. Nothing happens until the current
    /// category's icon atlases are ready, the category panel has hidden (when a reload is
    /// requested) and the icon panel has hidden; then the icons are rebuilt and one panel is told
    /// to appear.
    /// </summary>
    protected override void PlayUpdate()
    {
        base.PlayUpdate();

        switch(mPlayStatus)
        {
            case PlayStatus.RoleIconPrepare:
                if(mDressController.UiCategoryIconUiAtlasesIsReady(mCurrUICategoryData))
                {
                    if(!mUICategoryPanelShouldReload || mUiRoleCategoryTransition.IsHided)
                    {
                        if(mUiRoleIconTransition.IsHided)
                        {
                            SwitchUiDressIconButtons(mRoleIconPanel, mCurrUICategoryData);
                            // On reload, only the category panel is shown here; its appeared
                            // callback then shows the icon panel and rebuilds the category
                            // buttons.
                            if(mUICategoryPanelShouldReload)
                            {
                                mUiRoleCategoryTransition.Appear();
                                mUICategoryPanelShouldReload = false;
                                mUICategoryPanelShouldRefresh = false;
                            }
                            else
                            {
                                if(mUICategoryPanelShouldRefresh)
                                {
                                    mUICategoryPanelShouldRefresh = false;
                                }
                                
                                mUiRoleIconTransition.Appear();
                            }
                            
                            // Back to DressPlay as soon as the appear call is issued, without
                            // waiting for the panel animations to finish.
                            ResumeDressPlayStatus();
                        }
                    }
                }
                break;
        }
    }
    
    /// <summary>
    /// Status None makes ProcessButtonClick ignore further buttons; the index is reset for the next
    /// PlayStart.
    /// </summary>
    protected override void PlayEnd()
    {
        mPlayStatus = PlayStatus.None;
        mCurrRoleUICategoryStepIndex = -1;
        base.PlayEnd();
    }
    
    protected override void InitSceneGestureTypes()
    {
        base.InitSceneGestureTypes();       
        
        // Adds tap, drag and pinch on top of the base gesture set.
        mValidGestureTypes |= TallenorGestureType.Tap | TallenorGestureType.Drag | TallenorGestureType.Pinch;
    }
    
    /// <summary>
    /// Scene gestures are accepted only in DressPlay, so drags are ignored while panels are being
    /// rebuilt.
    /// </summary>
    protected override bool AllowSceneTouch
    {
        get
        {
            return mPlayStatus == PlayStatus.DressPlay && base.AllowSceneTouch;
        }
    }
    
    protected override bool AllowUITouch
    {
        get
        {    
            Debug.Log("mPlayStatus is:"+mPlayStatus);
            return base.AllowUITouch;
        }
    }
    
    /// <summary>
    /// Returns true on both branches, so this scene always marks taps as handled.
    /// </summary>
    protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture)
    {
        if(base.ProcessSceneTapAfterBase(pTapGesture))
        {
            return true;
        }
          
        return true;
    }

    /// <summary>
    /// Handles drags outside the UI strip: a mostly horizontal start rotates the character, and a
    /// mostly vertical start plays a look-up or bow pose that returns to idle when the drag ends.
    /// Returning false for the UI strip leaves those drags to the UI.
    /// </summary>
    protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture)
    {
        if (base.ProcessSceneDragAfterBase(pDragGesture))
        {
            return true;
        }
        if(uiRect.Contains(pDragGesture.Position))
        {
            return false;
        }
        switch(pDragGesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                {
                    if(mContentIsFocusing)
                    {
                        mContentFocusForceStop = true;
                    }
                    // Example: a first delta of (12, 3) makes the drag a rotation; (2, -9) makes
                    // it a bow pose because the vertical delta is larger and negative.
                    mIsDragRotating = Mathf.Abs(pDragGesture.DeltaMove.x) > Mathf.Abs(pDragGesture.DeltaMove.y);
                    mDeltaMoveY = pDragGesture.DeltaMove.y;
                    mAniPlayed = false;
					break;
				}
            
            case ContinuousGesturePhase.Updated:
				{
                    if(mIsDragRotating)
                    {   
                        // Half a degree per horizontal pixel, inverted; a 10-pixel move to the
                        // right turns the character -5 degrees about Y.
                        mCharacterTrans.Rotate(0f, -pDragGesture.DeltaMove.x / 2f, 0f);
                    }
                    else
                    {
                        // The held pose is started only on the first update frame, and the idle
                        // player stays disabled until the return animation finishes.
                        if(!mAniPlayed)
                        {
                            if(mDeltaMoveY >= 0f)
                            {
                                StopAniPlayOperationAni(mData.mCharacterLookUp.AnimName);
                            }
                            else
                            {
                                StopAniPlayOperationAni(mData.mCharacterBow.AnimName);
                            }
                            mAniPlayed = true;
                        }
                    }
					break;
				}
            
            case ContinuousGesturePhase.Ended:
				{
                    // Reports the drag as used to the main controller's gesture prompt, whatever
                    // kind of drag it was.
                    mGameMainController.GesturePromptGestureUsed(this.SceneId, TallenorGestureType.Drag);
                    if(!mIsDragRotating)
                    {
                        // The return animation plays only when a pose was actually started; a
                        // vertical drag that ended before any update plays nothing.
                        if(mAniPlayed)
                        {
                            if(mDeltaMoveY >= 0f)
                            {
                                StartCoroutine(PlayOperationAnimation(mData.mCharacterReLookUp.AnimName));
                            }
                            else
                            {
                                StartCoroutine(PlayOperationAnimation(mData.mCharacterReBow.AnimName));
                            }
                        }
                    }
                    break;
				}
        }
        
        return true;
    }

    /// <summary>
    /// Plays the named clip on the character's Animation, waits for the clip's length, then
    /// re-enables the idle player and switches it back on.
    /// </summary>
    IEnumerator PlayOperationAnimation(string pAnimationName)
    {
        mCharacterTrans.GetComponent<Animation>().Play(pAnimationName); 
        var clip = mCharacterTrans.GetComponent<Animation>().GetClip(pAnimationName);
        yield return new WaitForSeconds(clip.length);
        mCharacterAnimationPlayer.enabled = true;
        mCharacterAnimationPlayer.SwitchAnimation(true);
    }

    /// <summary>
    /// Stops and disables the idle player first, so it does not override the operation clip started
    /// next.
    /// </summary>
    private void StopAniPlayOperationAni(string pAnimationName)
    {
        mCharacterAnimationPlayer.StopAnimation();
        mCharacterAnimationPlayer.enabled = false;
        mCharacterTrans.GetComponent<Animation>().Play(pAnimationName);
    }

    /// <summary>
    /// Back steps to the previous role step; from step 0 the scene switches to the map.
    /// </summary>
    public override bool ProcessBackEvent()
    {
        if(base.ProcessBackEvent())
        {
            return true;
        }
        SwitchRoleUICategoryStep(false);
        return true;
    }
    
    /// <summary>
    /// Handles the Next button while play is active. Other buttons, or a Next press that was not
    /// handled, fall through to the base class.
    /// </summary>
    protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
    {
        if(mPlayStatus == PlayStatus.None)
        {
            return false;
        }
        
        bool result = true;
        switch(pButton.ButtonId)
        {
            // Shows an interstitial, then queues the photo scene and ends play, the same exit as
            // finishing the last step.
            case GameButtonId.Common_Next:
                CytarenSdk.Instance.ShowInterstitial();
                GameMainController.SharedController.WillSwitchNextScene(GameSceneId.Photo);
                PSDKDoneFromScene();
                PlayEnd();
                break;
            
            default:
                {
                    result = false;
                    break;
                }
        }
        
        if(!result)
        {
            result = base.ProcessButtonClick(pButton);
        }
        
        return result;
    }
    
    /// <summary>
    /// Shifts the content root vertically so the background image's top or bottom edge, projected
    /// to the screen, does not cross the configured screen limits. It returns early when the
    /// background transform or the content root is missing.
    /// </summary>
    private void FitToBackgroundEdges()
    {
        if(mBackgroundTrans == null || mContentRootTrans == null)
            return;
        
        // Half of the background's scaled height, multiplied by the edge ratio, is the distance
        // from the image center to each edge that is checked.
        float delta = mBackgroundTrans.localScale.y * mBackground.height * mBackgroundEdgeRatio / 2f;
        
        Vector3 imageUpperEdgePos = mBackgroundTrans.localPosition;
        imageUpperEdgePos.y += delta;
        imageUpperEdgePos = mBackgroundRootTrans.TransformPoint(imageUpperEdgePos);
        // When the top edge is below the upper limit, it moves the content up by the world offset
        // between the edge and the limit and skips the lower check; only Y is changed.
        if(mMainCamera.WorldToScreenPoint(imageUpperEdgePos).y < mBackgroundUpperEdgeScreenPosY)
        {
            Vector3 upperEdgeFitOffset = TallenorGlobalDefs.GetWorldPos(mMainCamera, new Vector2(Screen.width / 2, mBackgroundUpperEdgeScreenPosY), imageUpperEdgePos.z) - imageUpperEdgePos;
            upperEdgeFitOffset.x = 0f;
            upperEdgeFitOffset.z = 0;
            mContentRootTrans.position += upperEdgeFitOffset;
            return;
        }
        
        Vector3 imageLowerEdgePos = mBackgroundTrans.localPosition;
        imageLowerEdgePos.y -= delta;
        imageLowerEdgePos = mBackgroundRootTrans.TransformPoint(imageLowerEdgePos);
        // The lower edge is checked the same way, but only when the upper edge already fits; when
        // it sits above the lower limit, the content moves down.
        if(mMainCamera.WorldToScreenPoint(imageLowerEdgePos).y > mBackgroundLowerEdgeScreenPosY)
        {
            Vector3 lowerEdgeFitOffset = TallenorGlobalDefs.GetWorldPos(mMainCamera, new Vector2(Screen.width / 2, mBackgroundLowerEdgeScreenPosY), imageLowerEdgePos.z) - imageLowerEdgePos;
            lowerEdgeFitOffset.x = 0f;
            lowerEdgeFitOffset.z = 0f;
            mContentRootTrans.position += lowerEdgeFitOffset;
        }
    }
    
    private void ResumeDressPlayStatus()
    {
        mPlayStatus = PlayStatus.DressPlay;
    }
    
    /// <summary>
    /// Moves one role step forward or back and starts the panel rebuild for it. Going forward loads
    /// the step's data, which may skip steps with no icons. Going back reuses the step data already
    /// loaded.
    /// </summary>
    private void SwitchRoleUICategoryStep(bool pToNext)
    {     
        if(pToNext)
        {
            mCurrRoleUICategoryStepIndex ++;
            // LoadRoleData can advance the index past empty steps, which is why the end check
            // below is made after it rather than merged with this one.
            if(mCurrRoleUICategoryStepIndex < mData.RoleCategoryStepOrders.Length)
            {
                LoadRoleData();
            }
            
            // Example: with 3 steps, moving forward from index 2 gives 3, so the scene goes to the
            // photo scene without loading anything.
            if(mCurrRoleUICategoryStepIndex >= mData.RoleCategoryStepOrders.Length)
            {
                mGameMainController.WillSwitchNextScene(GameSceneId.Photo);
                PSDKDoneFromScene();
                PlayEnd();
                return;
            }
        }
        else
        {
            mCurrRoleUICategoryStepIndex --;
            // Going back from step 0 gives -1, so the scene returns to the map.
            if(mCurrRoleUICategoryStepIndex < 0)
            {
                mGameMainController.WillSwitchNextScene(GameSceneId.Map);
                PlayEnd();
                return;
            }
        }
       
        List<TallenorUIDressCategoryData> availableUICategoryDatas = mRoleUICategoryStepDatas[mCurrRoleUICategoryStepIndex].AvailableUICategoryDatas;
        // Each step starts on its first available UI category and that category's first category
        // name; this assumes the step has at least one available category.
        mCurrUICategoryData = availableUICategoryDatas[0];
        mCurCategory = mCurrUICategoryData.Categories[0];
        // Dropped so that the next selection does not touch a button from the previous step's
        // category panel.
        mCurrSelectedCategoryButton = null;
        
        mPlayStatus = PlayStatus.RoleIconPrepare;
        UpdateDressPanel(true);

    }
    
    /// <summary>
    /// Records whether the category panel must be rebuilt too, then hides the icon panel. Its
    /// disappeared callback and PlayUpdate carry the rebuild on from there.
    /// </summary>
    private void UpdateDressPanel(bool pReloadCategory)
    {
        mUICategoryPanelShouldReload = pReloadCategory;
        mUiRoleIconTransition.Disappear();
    }
    
    /// <summary>
    /// Builds the icon lists for the current step. Each UI category of the Role main category is
    /// checked, and item packs and items that are incompatible with choices made in the previous
    /// step, that lack icons or that belong to hidden model packs are dropped. If nothing is left,
    /// it recurses into the next step.
    /// </summary>
    private void LoadRoleData()
    {
        if(mCurrRoleUICategoryStepIndex >= mData.RoleCategoryStepOrders.Length)
        {
            return;
        }
        
        if(mRoleUICategoryStepDatas == null)
        {
            mRoleUICategoryStepDatas = new GameDressUICategoryStepData[mData.RoleCategoryStepOrders.Length];
        }
        GameDressUICategoryStepData uiCategoryStepData = new GameDressUICategoryStepData();
        
        // Each step carries forward the slots dressed in the previous step, so the compatibility
        // checks below see earlier choices.
        if(mCurrRoleUICategoryStepIndex > 0)
        {
            
            uiCategoryStepData.AddDressedSlotInfo(mRoleUICategoryStepDatas[ mCurrRoleUICategoryStepIndex - 1].DressedSlotInfo);
        }
        
        Dictionary<GameDressSubCategory, string> uiSubCategoryInfos = mData.DressUISubCategoryInfos(GameDressMainCategory.Role);
        // Categories that are missing, hidden from the panel or without item packs are skipped.
        foreach(string categoryName in uiSubCategoryInfos.Values)
        {
            TallenorUIDressCategoryData uiCategoryData = TallenorDressAssetManager.SharedManager.DressUICategoryData(categoryName);
            if(uiCategoryData == null || !uiCategoryData.ShouldShowInPanel)
            {
                continue;
            }
            
            List<TallenorDressCategoryItemPackData> categoryItemPackDatas = uiCategoryData.CategoryItemPackDatas;
            if(categoryItemPackDatas == null || categoryItemPackDatas.Count < 1)
            {
                continue;
            }

            // One list per UI category, gathered across all of its compatible item packs.
            List<TallenorDressIconCategoryItemData> iconItems = new List<TallenorDressIconCategoryItemData>();
            foreach(var itemPack in categoryItemPackDatas)
            {                                  
                if(!uiCategoryStepData.IsCompatibleWithCategoryData(itemPack))
                {             
                    continue;
                }
                
                var itemDatas = itemPack.ItemDatas;
                foreach(var itemData in itemDatas.Values)
                {
                    // Items need both an icon name and an in-atlas icon name to be shown as a
                    // button.
                    if(string.IsNullOrEmpty(itemData.itemInfo.icon) || string.IsNullOrEmpty(itemData.itemInfo.iconInUiAtlas) || !uiCategoryStepData.IsCompatibleWithIconItemData(itemData))
                    {                       
                        continue;
                    }
                
                    if(itemData is TallenorDressStyleCategoryItemData && TallenorDressAssetManager.SharedManager.DressModelPackIsHidden( ((TallenorDressStyleCategoryItemData)itemData).StyleItemInfo.modelPack ))
                    {                 
                        continue;
                    }
                    
                    iconItems.Add(itemData);
                }
                
                // Called after each pack with the same growing list.
                uiCategoryStepData.AddAvailableIconItemDatas(uiCategoryData, iconItems);
            }
        }
        
        mRoleUICategoryStepDatas[mCurrRoleUICategoryStepIndex] = uiCategoryStepData;
        
        // Example: if step 1 has no showable items, the index moves to 2 and that step is loaded;
        // the bounds check at the top stops the recursion once every step is used.
        if(!uiCategoryStepData.HasAvailableIconItemData)
        {
            mCurrRoleUICategoryStepIndex ++;
            LoadRoleData();
        }
    }
    
    /// <summary>
    /// Rebuilds the category buttons for the current step. Old buttons are disabled and destroyed,
    /// one button is spawned per available category, the current category's button is selected, and
    /// the panel is scrolled back to its origin.
    /// </summary>
    private void SwitchDressUiCategoryButtons(UIPanel pUIPanel)
    {    
        UIGrid grid = pUIPanel.GetComponentInChildren<UIGrid>();
        GameUIDressCategoryFrameSpriteButton[] existingCategoryButtons = grid.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
        foreach(var btn in existingCategoryButtons)
        {
            // Disabling before Destroy keeps the old button from showing until Unity removes it at
            // the end of the frame.
            btn.gameObject.SetActive(false);
            Destroy(btn.gameObject);
        }
        
        // The index is checked against the length of DressCategoryStepOrders.
        if(mCurrRoleUICategoryStepIndex >= 0 && mCurrRoleUICategoryStepIndex < mData.DressCategoryStepOrders.Length)
        {
            bool musicIsOn = mMainController.MusicIsOn;
            List<TallenorUIDressCategoryData> availableUICategoryDatas = mRoleUICategoryStepDatas[mCurrRoleUICategoryStepIndex].AvailableUICategoryDatas;
            foreach(var cd in availableUICategoryDatas)
            {
                GameObject obj = grid.gameObject.AddChild(uiCategoryButtonObjectPrefab);
                if(obj == null)
                {
                    continue;
                }
                
                GameUIDressCategoryFrameSpriteButton btn = obj.GetComponent<GameUIDressCategoryFrameSpriteButton>();
                btn.onWidgetClicked += OnDressCategoryButtonClicked;
                btn.onWidgetPressed += OnDressCategoryButtonPressed;
                
                btn.ItemUiAtlas = mNeedMatchedUIAtlas;
                btn.ItemData = cd;
                
                UIPlaySound sound = btn.GetComponent<UIPlaySound>();
                if(sound != null)
                {
                    sound.enabled = musicIsOn;
                }
                
                // Matched by reference to mCurrUICategoryData, set by SwitchRoleUICategoryStep or
                // a category click.
                if(mCurrUICategoryData == cd)
                {
                    SwitchUICategoryButton(btn);
                }
            }
            
            Vector3 panelPos = pUIPanel.transform.localPosition;
            panelPos.y = mUiDressCategoryPanelOriginPosY;
            pUIPanel.transform.localPosition = panelPos;
            pUIPanel.clipOffset = Vector2.zero;
            
            // Tells the grid to lay out the new children on its next update.
            grid.repositionNow = true;
        }
    }
    
    /// <summary>
    /// Replaces the icon buttons with the given category's items for the current step. The old
    /// buttons' icon-pack bundle data is kept so it can be released after the new buttons exist.
    /// Each new button gets a RoleItemData with a role type from the category name and an index,
    /// and its lock and new flags from the asset manager. Finally, unused asset data is cleaned.
    /// </summary>
    private void SwitchUiDressIconButtons(UIPanel pUIPanel, TallenorUIDressCategoryData pUICategoryData)
    {
        UIGrid grid = pUIPanel.GetComponentInChildren<UIGrid>();
        
        List<TallenorAssetBundleRefData> lastCleanIconPackBundleRefDatas = new List<TallenorAssetBundleRefData>();
        GameUIDressIconSpriteButton[] existingIconItems = grid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
        foreach(var btn in existingIconItems)
        {
            // Old buttons hand back their bundle reference data and lose their item data before
            // being destroyed.
            if(btn.ItemData != null && btn.ItemData.linkedIconPackBundleData != null)
            {
                lastCleanIconPackBundleRefDatas.Add(btn.ItemData.linkedIconPackBundleData);
                btn.ItemData = null;
            }
            btn.gameObject.SetActive(false);
            Destroy(btn.gameObject);
        }
        
        // Detaching at once keeps the grid from laying out buttons that Destroy has not yet
        // removed.
        grid.transform.DetachChildren();
        if(pUICategoryData != null)
        {
            bool musicIsOn = mMainController.MusicIsOn;
            List<TallenorDressIconCategoryItemData> iconItemDatas = mRoleUICategoryStepDatas[mCurrRoleUICategoryStepIndex].GetAvailableIconItemDatas(pUICategoryData);
            for(int i = 0; i < iconItemDatas.Count; i++)
            {
                var iconItemData = iconItemDatas[i];
                
                GameObject obj = null;
                // Categories whose first name contains "dress" use the tall prefab with 170-high
                // rows; all others use 120-high rows.
                if(pUICategoryData.Categories[0].Contains("dress"))
                {
                    obj = grid.gameObject.AddChild(uiIconItemHeadObjectPrefab); 
                    grid.cellHeight = 170;
                }
                else
                {
                    obj = grid.gameObject.AddChild(uiIconItemObjectPrefab);
                    grid.cellHeight = 120;
                }
                
                if(obj == null)
                {
                    continue;
                }
                
                GameUIDressIconSpriteButton btn = obj.GetComponent<GameUIDressIconSpriteButton>();  
                btn.onWidgetClicked += OnDressIconItemClicked;
                btn.onWidgetPressed += OnDressIconItemPressed;
                
                btn.ItemData = iconItemData;
                
                
                btn.name = "_" + iconItemData.itemInfo.name;
                RoleItemData data = obj.AddComponent<RoleItemData>();
                data.RoleType = GetRoleItemType(pUICategoryData.Categories[0]);
                // Only the first six items get their own index; any later item shares index 0. The
                // Dress case of OnDressIconItemClicked maps indices 0 to 5 to the six face
                // presets.
                if(i < 6)
                    data.index = i;
                else
                    data.index = 0 ;
                if(iconItemData is TallenorDressStyleCategoryItemData)
                {
                    TallenorDressStyleItemInfo itemInfo = ((TallenorDressStyleCategoryItemData)iconItemData).StyleItemInfo;
                    // Locked when the model pack is locked and the item has not been unlocked by a
                    // reward; the "new" badge shows only on unlocked items.
                    btn.Locked = mDressAssetManager.DressModelPackIsLocked(itemInfo.modelPack) && !mDressController.DressItemIsRewardUnlocked(itemInfo.modelItem);
                    btn.IsNew = !btn.Locked && mDressAssetManager.DressStylePackIsItemNewUnlocked((TallenorDressStylePackInfo)((TallenorDressStyleCategoryItemData)iconItemData).linkedIconPackBundleData.IconPackInfo, itemInfo.id);
                }
                
                UIPlaySound sound = btn.GetComponent<UIPlaySound>();
                if(sound != null)
                {
                    sound.enabled = musicIsOn;
                }
                
                UISprite sprite = obj.GetComponent<UISprite>();
                sprite.autoResizeBoxCollider = true;
            }
            
            // No sorting, so buttons stay in the order of the step's item list.
            grid.sorting = UIGrid.Sorting.None;

			grid.repositionNow = true;
            Vector3 panelPos = pUIPanel.transform.localPosition;
            panelPos.y = mUiDressIconPanelOriginPosY;
            pUIPanel.transform.localPosition = panelPos;
            pUIPanel.clipOffset = Vector2.zero;
            
            // For a category flagged new, the panel is scrolled down by the full height of its
            // rows; the clip offset moves the opposite way so the content stays lined up with the
            // clip. Example: 7 items with 3 per line give (7 + 2) / 3 = 3 rows, so 3 x 120 = 360
            // units.
            if(pUICategoryData.IsNew)
            {
            
                int lineCount = (iconItemDatas.Count + (grid.maxPerLine - 1)) / grid.maxPerLine;
                float offsetY = lineCount * grid.cellHeight;
                pUIPanel.transform.localPosition += new Vector3(0f, offsetY, 0f);
                pUIPanel.clipOffset -= new Vector2(0f, offsetY);
            }
        }
        
        // Cleaning runs after the new buttons have taken their item data.
        foreach(var pd in lastCleanIconPackBundleRefDatas)
        {
            pd.CleanAllUnusedDatas();
        }
        TallenorDressAssetManager.SharedManager.CleanAllUnusedUiAtlasDatas();
        
        mGameMainController.RequestCleanAssets();
       
    }
     /// <summary>
     /// Maps a role category name to the RoleTypes value stored on each icon; any unlisted name
     /// falls back to the same value as "rolemouth".
     /// </summary>
     RoleTypes GetRoleItemType(string pCategoryName)
    {
       switch(pCategoryName)
        {
        case "rolenose":
            return RoleTypes.BiZi;
        case "roleface":
            return RoleTypes.Lian;
        case "rolechain":
            return RoleTypes.XiaBa ;
        case "roleeye":
            return RoleTypes.Yan;
        case "rolemouth":
            return RoleTypes.Zui;
        case "roleskin":
            return RoleTypes.SkinColor;
        case "roledress":
            return RoleTypes.Dress;
        default:                           break;    
        }
        return RoleTypes.Zui;
        
    }
    /// <summary>
    /// Makes the icon panel appear if it is hidden, then rebuilds the category buttons now that the
    /// category panel is visible.
    /// </summary>
    private void OnDressCategoryPanelAppeared(TallenorUITransitionPlayer pPanel)
    {
        if(mUiRoleIconTransition.IsHided)
        {
            mUiRoleIconTransition.Appear();
        }
        SwitchDressUiCategoryButtons(mRoleCategoryPanel);
       
    }
    
    private void OnDressCategoryPanelDisappeared(TallenorUITransitionPlayer pPanel)
    {
    }
    
    private void OnDressIconPanelAppeared(TallenorUITransitionPlayer pPanel)
    {
    }
    
    /// <summary>
    /// Second link of the reload chain: once the icons have hidden, the category panel hides too,
    /// so PlayUpdate can rebuild both.
    /// </summary>
    private void OnDressIconPanelDisappeared(TallenorUITransitionPlayer pPanel)
    {
        if(mUICategoryPanelShouldReload)
        {
            mUiRoleCategoryTransition.Disappear();
        }
    }
    
    /// <summary>
    /// Appear transition for the icon panel: scroll is disabled while a SpringPanel (strength 13)
    /// moves the panel by its clip offset in Y, back to its unscrolled spot. The coroutine waits
    /// for the spring to finish, then calls the end action and re-enables scrolling.
    /// </summary>
    private IEnumerator DressIconPanelAppear(float pNormalizedTime, Action pEndAction)
    {
        UIScrollView scrollView = mUiRoleIconTransition.GetComponent<UIScrollView>();
        scrollView.enabled = false;
        
        UIPanel panel = mUiRoleIconTransition.GetComponent<UIPanel>();
        Vector3 pos = panel.transform.localPosition;
        pos.y += panel.clipOffset.y;

        SpringPanel springPanel = SpringPanel.Begin(mUiRoleIconTransition.gameObject, pos, 13f);
        bool finished = false;
        springPanel.onFinished = () => 
        {
            finished = true;
        };
        
        while(!finished)
        {
            yield return new WaitForEndOfFrame();
        }
        
        if(pEndAction != null)
        {
            pEndAction();
        }
        scrollView.enabled = true;
    }
    
    /// <summary>
    /// Disappear transition: the spring target also subtracts the clip height (baseClipRegion.w),
    /// so the icons slide a full panel height out of view. Scrolling is disabled during the move.
    /// </summary>
    private IEnumerator DressIconPanelDisappear(float pNormalizedTime, Action pEndAction)
    {
        UIScrollView scrollView = mUiRoleIconTransition.GetComponent<UIScrollView>();
        scrollView.enabled = false;
        
        UIPanel panel = mUiRoleIconTransition.GetComponent<UIPanel>();
        Vector3 pos = panel.transform.localPosition;
        pos.y += (panel.clipOffset.y - panel.baseClipRegion.w);

        SpringPanel springPanel = SpringPanel.Begin(mUiRoleIconTransition.gameObject, pos, 13f);
        bool finished = false;
        springPanel.onFinished = () => 
        {
            finished = true;
        };
        
        while(!finished)
        {
            yield return new WaitForEndOfFrame();
        }
        
        if(pEndAction != null)
        {
            pEndAction();
        }
        scrollView.enabled = false;
    }
    
    /// <summary>
    /// Re-selects the category button whose data is mCurrUICategoryData, if one is present.
    /// </summary>
    private void RefreshCategoryItems()
    {
        UIGrid grid = mRoleCategoryPanel.GetComponentInChildren<UIGrid>();
        GameUIDressCategoryFrameSpriteButton[] items = grid.gameObject.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
        foreach(var item in items)
        {
            if(item.ItemData == mCurrUICategoryData)
            {
                SwitchUICategoryButton(item);
                break;
            }
        }
    }
    
    /// <summary>
    /// Deselects the old button and clears mCurrUICategoryData, then selects the new button and
    /// takes its data; with null it leaves no selection and no current category. Always returns
    /// true.
    /// </summary>
    private bool SwitchUICategoryButton(GameUIDressCategoryFrameSpriteButton pCategoryButton)
    {
        if(mCurrSelectedCategoryButton != null)
        {
            mCurrSelectedCategoryButton.Selected = false;
            mCurrUICategoryData = null;
        }
        
        mCurrSelectedCategoryButton = pCategoryButton;
        
        if(mCurrSelectedCategoryButton != null)
        {
            mCurrSelectedCategoryButton.Selected = true;
            mCurrUICategoryData = mCurrSelectedCategoryButton.ItemData;
        }
        
        return true;
    }
    
    
    /// <summary>
    /// Ignored while UI touch is blocked, while the category panel is not fully shown, or when the
    /// button is already selected.
    /// </summary>
    private void OnDressCategoryButtonClicked(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem)
    {
        if(!AllowUITouch)
        {
            return;
        }
        if(!mUiRoleCategoryTransition.IsShowed)
        {
            return;
        }
        if(pItem == mCurrSelectedCategoryButton)
        {
            return;
        }
        
        SwitchUICategoryButton((GameUIDressCategoryFrameSpriteButton)pItem);
        
        // A false argument rebuilds only the icon panel; the category panel stays, so PlayUpdate
        // shows the icons straight away.
        UpdateDressPanel(false);
        mPlayStatus = PlayStatus.RoleIconPrepare;
        GameUIDressCategoryFrameSpriteButton btn = (GameUIDressCategoryFrameSpriteButton)pItem;
        mCurCategory = btn.ItemData.Categories[0];
        // Eases the character toward the focus pose registered for the clicked category.
        SetRoleOrientation(mCurCategory);
    }
    
    private void OnDressCategoryButtonPressed(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem, bool pIsDown)
    {
    }
    
    /// <summary>
    /// A locked icon opens the rewarded-ad unlock when a free unlock is offered, or the dresses
    /// mini store otherwise. An unlocked icon is selected and applied by its role type, and the
    /// character is then focused for the current category.
    /// </summary>
    private void OnDressIconItemClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem)
    {
        GameUIDressIconSpriteButton iconItem = (GameUIDressIconSpriteButton)pItem;
        if(iconItem.Locked)
        {
            if(iconItem.IsGetFreeShowed)
            {
                // The unlock controller is added on first use and keeps the effect prefab for
                // later clicks.
                GameUnlockItemController unlockItemCtrler = iconItem.GetComponent<GameUnlockItemController>();
                if(unlockItemCtrler == null)
                {
                    unlockItemCtrler = iconItem.gameObject.AddComponent<GameUnlockItemController>();
                    unlockItemCtrler.unlockEffectObjectPrefab = unlockEffectPrefab;
                }
                // When the ad flow ends, lock flags are refreshed for every icon in the grid; on
                // success this icon is unlocked and its model item is recorded as reward-unlocked.
                // The cast assumes a style item.
                StartCoroutine(unlockItemCtrler.ShowRewardAdsUnlockItem((bool pResult)=>{
                                                                            // Update Lock state
                                                                            UIGrid grid = iconItem.GetComponentInParent<UIGrid>();
                                                                            if(grid != null)
                                                                            {
                                                                                GameUIDressIconSpriteButton[] existingIconItems = grid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
                                                                                foreach(var item in existingIconItems)
                                                                                {
                                                                                    item.UpdateLockFlag();
                                                                                }
                                                                            }
                                                                            
                                                                            if(pResult)
                                                                            {
                                                                                iconItem.Locked = false;
                                                                                TallenorDressStyleCategoryItemData styleData = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
                                                                                mDressController.AddRewardUnlockDressItem(styleData.StyleItemInfo.modelItem);
                                                                            }
                    
                                                                        }));
                
            }
            else
            {
                StartCoroutine(mStoreController.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Dresses, true));
            }
            return;
        }
        
        mData.FromHome = true;
		mCharacterAnimationPlayer.enabled = true;
		mCharacterAnimationPlayer.SwitchAnimation(true);
        if(mCurrIconSpriteButton != null)
            mCurrIconSpriteButton.Selected = false;
        mCurrIconSpriteButton = pItem.GetComponent<GameUIDressIconSpriteButton>();
        
        mCurrIconSpriteButton.Selected = true;
        // Skin color uses the icon's index to pick a color from GameData and tints the body and
        // face materials captured in InitContent.
        if(pItem.GetComponent<RoleItemData>().RoleType == RoleTypes.SkinColor )
        {
            
            Color skinColor = mData.GetRoleSkinColor(pItem.gameObject.GetComponent<RoleItemData>().index);
            mBodyMaterial.color = skinColor;
            mFaceMaterial.color = skinColor; 
        }
        else if(pItem.GetComponent<RoleItemData>().RoleType == RoleTypes.Dress )
        {
            
            // Indices 0 to 5 select one of the six face player types; the face controller is then
            // flagged to update.
            if(pItem.GetComponent<RoleItemData>().index == 0)
            {
                
               mData.CurrentPlayerType =GamePlayerTypes.Face1;
            }
            if(pItem.GetComponent<RoleItemData>().index == 1)
            {
               mData.CurrentPlayerType =GamePlayerTypes.Face2;
            }
             if(pItem.GetComponent<RoleItemData>().index == 2)
            {
               mData.CurrentPlayerType =GamePlayerTypes.Face3;
            }
             if(pItem.GetComponent<RoleItemData>().index == 3)
            {
               mData.CurrentPlayerType =GamePlayerTypes.Face4;
            }
             if(pItem.GetComponent<RoleItemData>().index == 4)
            {
               mData.CurrentPlayerType =GamePlayerTypes.Face5;
            }
             if(pItem.GetComponent<RoleItemData>().index == 5)
            {
               mData.CurrentPlayerType =GamePlayerTypes.Face6;
            }
            GameFaceController.SharedController.ChanceFaceType = GameFaceController.PlayStatus.UpDate;
        }
        else
        {
            // Every other role type passes its type and index to the face controller's
            // SetTypeMegaMorph.
            GameFaceController.SharedController.SetTypeMegaMorph(pItem.GetComponent<RoleItemData>().RoleType,pItem.gameObject.GetComponent<RoleItemData>().index);
        }
        SetRoleOrientation(mCurCategory);
    }
    private void OnDressIconItemPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown)
    {
    }
    /// <summary>
    /// Looks up the category's focus position, scale and angle, and starts the focus with an
    /// automatic duration (-1). An empty category does nothing.
    /// </summary>
    private void SetRoleOrientation(string pCategory)
    {
        if(string.IsNullOrEmpty(pCategory))
        {
            return;
        }
        TallenorDressGlobalCatetoryInfo info = TallenorDressAssetManager.SharedManager.GetDressCategoryInfo(pCategory); 
        StartCoroutine(FocusSceneContent(info.focusPos, Vector3.one * info.focusScale, info.focusAngle, -1f));
    }

    /// <summary>
    /// Eases the character root's Y/Z position and scale, and the character's Y angle, toward a
    /// target, then snaps to it. X always stays at its current value, so focusing never moves the
    /// character sideways.
    /// </summary>
    private IEnumerator FocusSceneContent(Vector3 pPosition, Vector3 pScale, float pCharacterAngle, float pDuration)
    {
        while(mCharacterTrans == null)
        {
            yield return new WaitForEndOfFrame();
        }
        pPosition.x = mCharacterRootTrans.localPosition.x;
        Vector3 characterEulerAngles = mCharacterTrans.localEulerAngles;
        // Both angles are wrapped before their difference is taken, and that difference is used
        // only for the duration estimate.
        characterEulerAngles.y = TallenorGlobalDefs.WrapAngle(characterEulerAngles.y);
        pCharacterAngle = TallenorGlobalDefs.WrapAngle(pCharacterAngle);
        float angle = TallenorGlobalDefs.WrapAngle(pCharacterAngle - characterEulerAngles.y);
        // A negative duration means automatic: distance / 4 plus the scale distance plus the turn
        // divided by 90, clamped to 1..2 seconds. Example: moving 2 units, scaling from 6 to 8 on
        // each axis (about 3.46) and turning 45 degrees gives 0.5 + 3.46 + 0.5, so the duration is
        // clamped to 2.
        if(pDuration < 0f)
        {
            pDuration = Vector3.Distance(pPosition, mCharacterRootTrans.localPosition) / 4f;
            pDuration += Vector3.Distance(pScale, mCharacterRootTrans.localScale);
            pDuration += Mathf.Abs(angle) / 90f;
            pDuration = Mathf.Clamp(pDuration, 1f, 2f);
        }
        float time = 0f;
        while(time < pDuration)
        {
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;

            pPosition.x = mCharacterRootTrans.localPosition.x;
            // Each frame lerps from the current value with t = elapsed / duration, so the motion
            // eases out and t reaches 1 at the end.
            mCharacterRootTrans.localPosition = Vector3.Lerp(mCharacterRootTrans.localPosition, pPosition, time / pDuration);
            mCharacterRootTrans.localScale = Vector3.Lerp(mCharacterRootTrans.localScale, pScale, time / pDuration);
            characterEulerAngles.y = Mathf.Lerp(characterEulerAngles.y, pCharacterAngle, time / pDuration);
            
            // Only Y is driven; X and Z are taken from the character each frame so other rotations
            // are kept.
            characterEulerAngles.x = mCharacterTrans.localEulerAngles.x;
            characterEulerAngles.z = mCharacterTrans.localEulerAngles.z;
            mCharacterTrans.localEulerAngles = characterEulerAngles;
            
            FitToBackgroundEdges();
        }
        // Snaps exactly onto the target once the time is up, then applies the same edge fit.
        pPosition.x = mCharacterRootTrans.localPosition.x;
        mCharacterRootTrans.localPosition = pPosition;
        mCharacterRootTrans.localScale = pScale;
        characterEulerAngles.y = pCharacterAngle;
         characterEulerAngles.x = mCharacterTrans.localEulerAngles.x;
            characterEulerAngles.z = mCharacterTrans.localEulerAngles.z;
            mCharacterTrans.localEulerAngles = characterEulerAngles;
        FitToBackgroundEdges();
    }

    /// <summary>
    /// Returns true for an unlocked icon. For a locked one, it starts the ad unlock (which on
    /// success also lets a drag button drag) or opens the store, and returns false straight away,
    /// before that flow ends.
    /// </summary>
    private bool CheckItemHasRemainingCount(GameObject pGo)
    {
        GameUIDressIconSpriteButton iconItem = pGo.GetComponent<GameUIDressIconSpriteButton>();
        if(!iconItem.Locked)
        {
            return true;
        }
        
        if(iconItem.IsGetFreeShowed)
        {
            GameUnlockItemController unlockItemCtrler = iconItem.GetComponent<GameUnlockItemController>();
            if(unlockItemCtrler == null)
            {
                unlockItemCtrler = iconItem.gameObject.AddComponent<GameUnlockItemController>();
                unlockItemCtrler.unlockEffectObjectPrefab = unlockEffectPrefab;
            }
            StartCoroutine(unlockItemCtrler.ShowRewardAdsUnlockItem((bool pResult)=>{
                                                                        // Update Lock state
                                                                        UIGrid grid = iconItem.GetComponentInParent<UIGrid>();
                                                                        if(grid != null)
                                                                        {
                                                                            GameUIDressIconSpriteButton[] existingIconItems = grid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
                                                                            foreach(var item in existingIconItems)
                                                                            {
                                                                                item.UpdateLockFlag();
                                                                            }
                                                                        }
                                                                        
                                                                        if(pResult)
                                                                        {
                                                                            iconItem.Locked = false;
                                                                            TallenorDressStyleCategoryItemData styleData = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
                                                                            mDressController.AddRewardUnlockDressItem(styleData.StyleItemInfo.modelItem);
                                                                            // if btn is drag, can drag
                                                                            GameMakeupDragButton dragCom = iconItem.GetComponent<GameMakeupDragButton>();
                                                                            if(dragCom != null)
                                                                            {
                                                                                dragCom.AllowDrag = true;
                                                                            }
                                                                        }
                
                                                                    }));
            
        }
        else
        {
           StartCoroutine( mStoreController.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Dresses, true));
        }
        return false;
    }
    
    
    /// <summary>
    /// After a successful purchase, every style icon's lock flag is recomputed, and a drag button
    /// on an icon may drag only when the icon is unlocked.
    /// </summary>
    void OnMiniStoreFinished(GameStoreController.EventState pState)
    {
        if(pState == GameStoreController.EventState.BuySuccessful)
        {
            UIGrid grid = mRoleIconPanel.GetComponentInChildren<UIGrid>();
            if(grid != null)
            {
                GameUIDressIconSpriteButton[] existingIconItems = grid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
                foreach(var item in existingIconItems)
                {
                    TallenorDressIconCategoryItemData iconItem = item.ItemData;
                    if(iconItem is TallenorDressStyleCategoryItemData)
                    {
                        TallenorDressStyleCategoryItemData styleData = (TallenorDressStyleCategoryItemData)iconItem;
                        TallenorDressStyleItemInfo itemInfo = styleData.StyleItemInfo;
                        item.Locked = mDressAssetManager.DressModelPackIsLocked(itemInfo.modelPack) && !mDressController.DressItemIsRewardUnlocked(styleData.StyleItemInfo.modelItem);
                        Debug.LogWarning("XXXXXXXX " + item.Locked);
                        GameMakeupDragButton dragCom = item.GetComponent<GameMakeupDragButton>();
                            if(dragCom != null)
                            {
                                dragCom.AllowDrag = !item.Locked;
                            }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Returns the first dressed skinned renderer whose style category matches the name, ignoring
    /// case. Returns null for an empty name or when no renderer matches.
    /// </summary>
    SkinnedMeshRenderer FindCurDressedStyleMeshRenderer(string categoryName)
    {
        if(string.IsNullOrEmpty(categoryName))
        {
            return null;
        }
        
        foreach(var pair in mDressController.mDressedSytleItemLinkedRenderers)
        {
            SkinnedMeshRenderer smr = pair.Value;
            // Entries whose renderer is null, or whose object has no style data, are skipped.
            if(smr != null)
            {
                TallenorDressStyleCategoryItemData styleData = mDressController.GetDressStyleCategoryItemData(smr.gameObject);
                if(styleData != null)
                {
                    if(styleData.StyleItemInfo.category.Equals(categoryName, StringComparison.OrdinalIgnoreCase))
                    {
                        return smr;
                    }
                }
            }
        }
        
        return null;
    }
}
