/*
 * Shows at most one store popup at a time. The two public coroutines mark a mini or normal store
 * as busy and run ShowStore. ShowStore waits for any earlier manager to go, runs the store limit
 * check, may wait out a scene popup behind a screen mask, then instantiates the store prefab by
 * name and hooks its events. Stores report back through OnStoreProcessEvent, which clears
 * mStoreIsProcessing on close or hand-off; ShowStore then waits for the manager's own teardown,
 * stops duration tracking and releases everything. ProcessBackEvent swallows or forwards back
 * presses while this runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using RenreRia.GlobalCommon;

using UnityEngine;

public class GameStoreController : MonoBehaviour
{
    /// <summary>
    /// Results a store manager reports; in OnStoreProcessEvent Closed and EnterStore end the
    /// current popup, and BuySuccessful closes only a mini store.
    /// </summary>
    public enum EventState
    {
        None,
        Closed,
        EnterStore,
        BuySuccessful,
        BuyFailed,
        Restored
    }

    public delegate void OnStoreEvent(EventState pState);
    /// <summary>
    /// Receives every state the current store manager reports, after this controller has acted on
    /// it.
    /// </summary>
    public OnStoreEvent onStoreEvent;
    /// <summary>
    /// Passed through to each store manager while it is shown and removed again before the manager
    /// reference is cleared.
    /// </summary>
    public event System.Action<string> onStoreProductButtonClickEvent;
    public event System.Action<EventState> onStoreProcressButtonClickEvent;


    /// <summary>
    /// Set by the first Awake; later instances remove their own component, so this keeps pointing
    /// at the first one.
    /// </summary>
    private static GameStoreController mSharedController;
    public static GameStoreController SharedController
    {
        get
        {
            return mSharedController;
        }
    }

    /// <summary>
    /// Resource names passed to Resources.Load in ShowStore, which reads GameMiniStoreManager or
    /// GameNormalStoreManager from the instance.
    /// </summary>
    public string miniStoreObjectPrefabName = "common_mini_store";
    public string normalStoreObjectPrefabName = "common_normal_store";

    private GameMainController mMainController;

    /// <summary>
    /// Each flag is true from the start of its public coroutine until ShowStore returns;
    /// StoreIsProcessing combines the two.
    /// </summary>
    private bool mMiniStoreIsProcessing;
    private bool mNormalStoreIsProcessing;
    /// <summary>
    /// The live store manager; while it is non-null, any new ShowStore waits before doing anything.
    /// </summary>
    private GameStoreManagerBase mStoreManager;
    /// <summary>
    /// Set once a store is allowed to open and cleared by OnStoreProcessEvent on Closed or
    /// EnterStore, which lets ShowStore move on to teardown.
    /// </summary>
    private bool mStoreIsProcessing;

    /// <summary>
    /// True only while the store limit check runs; ProcessBackEvent swallows back presses during
    /// that time.
    /// </summary>
    private bool mIsUpdatingStoreProductInfo;

    // store popup may skip the scene popup check
    private bool mShouldCheckScenePopup = false;

    /// <summary>
    /// Keeps one controller alive across scene loads; a duplicate destroys only its own component,
    /// not its GameObject.
    /// </summary>
    void Awake()
    {
        if (mSharedController != null)
        {
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(this);
        mSharedController = this;
    }

    // Use this for initialization
    void Start()
    {
        mIsUpdatingStoreProductInfo = false;
        // Captured here, so a ShowStore that checks the scene popup needs Start to have run first.
        mMainController = GameMainController.SharedController;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// A caller that yields on this waits until the mini store for pProductId has closed or the
    /// limit check has refused it.
    /// </summary>
    public IEnumerator UpdateProductInfosAndShowMiniStore(GameStoreProductId pProductId, bool pCheckScenePopup = true)
    {
        mMiniStoreIsProcessing = true;
        yield return StartCoroutine(ShowStore(false, pProductId, pCheckScenePopup));
        mMiniStoreIsProcessing = false;
    }

    public IEnumerator UpdateProductInfosAndEnterStore(bool pCheckScenePopup = true)
    {
        mNormalStoreIsProcessing = true;
        //just use this to update intro
        yield return StartCoroutine(ShowStore(true, GameStoreProductId.Unlock_All, pCheckScenePopup));
        mNormalStoreIsProcessing = false;
    }

    public void UpdateStoreProductItemPriceLabels()
    {
        if (mStoreManager != null)
        {
            mStoreManager.UpdateStoreProductItemPriceLabels();
        }
    }

    public bool StoreProductInfoIsUpdating
    {
        get
        {
            return mIsUpdatingStoreProductInfo;
        }
    }

    /// <summary>
    /// Covers the whole ShowStore run, including the wait for a previous store and the limit check,
    /// not only the visible popup.
    /// </summary>
    public bool StoreIsProcessing
    {
        get
        {
            return mMiniStoreIsProcessing || mNormalStoreIsProcessing;
        }
    }

    public void StartDisappearStore()
    {
        if (mStoreManager != null)
        {
            mStoreManager.StartDisappear();
        }
    }

    /// <summary>
    /// Returns true when the back press is consumed: it is ignored during the limit check,
    /// forwarded while the manager is still playing, or swallowed while the store closes. False
    /// means no store is involved.
    /// </summary>
    public bool ProcessBackEvent()
    {
        if (mIsUpdatingStoreProductInfo)
        {
            // 线程繁忙，收到退出指令，屏蔽
            return true;
        }

        if (mStoreIsProcessing)
        {
            if (mStoreManager != null && mStoreManager.StoreIsProcessing)
            {
                mStoreManager.ProcessBackEvent();
            }

            return true;
        }

        return false;
    }

    public GameStoreManagerBase StoreManager
    {
        get
        {
            return mStoreManager;
        }
    }

    /// <summary>
    /// Runs one store from request to teardown. It returns without showing anything when the limit
    /// check fails or another store is already processing.
    /// </summary>
    private IEnumerator ShowStore(bool pNormalStore, GameStoreProductId pProductId, bool pCheckScenePopup)
    {
        mShouldCheckScenePopup = pCheckScenePopup;

        // Serialises stores: a second request, such as the EnterStore hand-off, waits here until
        // the first has set mStoreManager back to null.
        while (mStoreManager != null)
        {
            //just on one store
            yield return new WaitForEndOfFrame();
        }

        // > Begin Update
        mIsUpdatingStoreProductInfo = true;

        bool canEntered = false;
        // canEntered stays false unless the callback reports true, so a check that never calls
        // back also keeps the store closed.
        yield return StartCoroutine(GameGlobalDefs.CheckStoreLimit((bool pResult) =>
        {
            if (pResult)
            {
                canEntered = true;
            }
        }));

        // > Finish Update
        mIsUpdatingStoreProductInfo = false;

        if (canEntered)
        {
            // A second coroutine that passed the limit check at the same time stops here instead
            // of opening another popup.
            if (mStoreIsProcessing)
            {
                yield break;
            }
            mStoreIsProcessing = true;

            //wait for scene popup to close
            if (pCheckScenePopup)
            {
                while (mMainController.ScreenPopupIsShowing)
                {
                    yield return new WaitForEndOfFrame();
                }

                // The mask goes up only after any scene popup has closed, and it comes down at
                // teardown under the same condition.
                mMainController.ShowScreenMask(true, 0.2f);
            }

            GameObject storeManagerObject = null;
            if (pNormalStore)
            {
                storeManagerObject = Instantiate(Resources.Load(normalStoreObjectPrefabName)) as GameObject;
                if (storeManagerObject != null)
                {
                    GameNormalStoreManager manager = storeManagerObject.GetComponent<GameNormalStoreManager>();
                    manager.onStoreEvent += OnStoreProcessEvent;
                    mStoreManager = manager;
                }
            }
            else
            {
                storeManagerObject = Instantiate(Resources.Load(miniStoreObjectPrefabName)) as GameObject;
                if (storeManagerObject != null)
                {
                    GameMiniStoreManager manager = storeManagerObject.GetComponent<GameMiniStoreManager>();
                    // Only the mini store is given pProductId.
                    manager.SingleStoreProductId = pProductId;
                    manager.onStoreEvent += OnStoreProcessEvent;
                    mStoreManager = manager;
                }
            }

            // 对于新手指导, 特殊化点击处理
            if (onStoreProductButtonClickEvent != null)
            {
                // Handlers subscribed at this moment receive clicks from this store; the matching
                // removal happens during teardown.
                mStoreManager.onStoreProductButtonClickEvent += onStoreProductButtonClickEvent;
            }

            //process button events from store
            if (onStoreProcressButtonClickEvent != null)
            {
                mStoreManager.onStoreProcessButtonClickEvent += onStoreProcressButtonClickEvent;
            }

            //PSDK event < Store_duration_unlocked >
            string tStorePopupEventName = GetStorePopupEventName();
            PSDKStorePopupDurationTime(tStorePopupEventName, true);

            // Released by OnStoreProcessEvent on Closed or EnterStore.
            while (mStoreIsProcessing)
            {
                yield return new WaitForEndOfFrame();
            }

            // Then waits for the manager's disappear transition, because the manager clears
            // StoreIsProcessing only when its popup has disappeared.
            while (mStoreManager != null && mStoreManager.StoreIsProcessing)
            {
                yield return new WaitForEndOfFrame();
            }

            PSDKStorePopupDurationTime(tStorePopupEventName, false);

            Destroy(storeManagerObject);

            //revert scene mask
            if (pCheckScenePopup)
            {
                mMainController.ShowScreenMask(false, 0.2f);

            }

            if (onStoreProductButtonClickEvent != null)
            {
                mStoreManager.onStoreProductButtonClickEvent -= onStoreProductButtonClickEvent;
            }

            if (onStoreProcressButtonClickEvent != null)
            {
                mStoreManager.onStoreProcessButtonClickEvent -= onStoreProcressButtonClickEvent;
            }

            // Clearing the manager here releases the wait at the top of any queued ShowStore.
            mStoreManager = null;
            mStoreIsProcessing = false;
        }
    }

    /// <summary>
    /// Acts on the state first, then passes it to onStoreEvent. Example: a mini store purchase
    /// reports BuySuccessful, which starts the disappear; the manager then reports Closed, which
    /// clears mStoreIsProcessing.
    /// </summary>
    private void OnStoreProcessEvent(EventState pState)
    {
        switch (pState)
        {
            case EventState.Closed:
                mStoreIsProcessing = false;
                break;
            case EventState.EnterStore:
                // The new normal store waits in its own ShowStore until this store has torn down,
                // and it reuses the scene popup choice of the store that asked for it.
                StartCoroutine(UpdateProductInfosAndEnterStore(mShouldCheckScenePopup));
                mStoreIsProcessing = false;
                break;
            case EventState.BuySuccessful:
                // Only a mini store closes itself after a purchase; a normal store stays open.
                if (mMiniStoreIsProcessing)
                {
                    StartDisappearStore();
                }
                break;
            default:
                break;
        }

        if (onStoreEvent != null)
        {
            onStoreEvent(pState);
        }
    }

    /// <summary>
    /// Sends a Got_to_Store count whose source is the current scene's stored name plus the normal
    /// store prefab name on the Map scene, or the mini store prefab name elsewhere. Scenes missing
    /// from mSceneName send nothing.
    /// </summary>
    private void PSDKGotToStore()
    {
        GameSceneId tSceneId = mMainController.CurSceneId;
        bool tResult = GameData.SharedData.mSceneName.ContainsKey(tSceneId);
        if (tResult)
        {
            string tPSdkResult = GameData.SharedData.mSceneName[tSceneId];

            if (tSceneId == GameSceneId.Map)
            {
                tPSdkResult = tPSdkResult + normalStoreObjectPrefabName;
            }
            else
            {
                tPSdkResult = tPSdkResult + miniStoreObjectPrefabName;
            }

            TallenorAdRewardController.SharedController.ActivitiesNumberCount("Got_to_Store", new Dictionary<string, string> { { "Source", tPSdkResult } });
        }
    }

    /// <summary>
    /// An empty name skips both the start and the end of timing.
    /// </summary>
    private void PSDKStorePopupDurationTime(string pEventName, bool isTimeStart)
    {
        if (string.IsNullOrEmpty(pEventName))
        {
            return;
        }

        if (isTimeStart)
        {
            TallenorAdRewardController.SharedController.ActivitiesTimeCountNotWithPara(pEventName);
        }
        else
        {
            TallenorAdRewardController.SharedController.EndActivitiesTimeCountNotWithPara(pEventName);
        }
    }



    /// <summary>
    /// Example: a mini store in a scene named Beach gives Beach_MiniStore_duration_unlocked, and a
    /// normal store gives MainStore_duration_unlocked in any scene. With no manager the result is
    /// empty.
    /// </summary>
    private string GetStorePopupEventName()
    {
        string tEventName = "_duration_unlocked";
        string tCurSceneName = GameMainController.SharedController.CurSceneName;
        if (mStoreManager != null)
        {
            if (mStoreManager is GameMiniStoreManager)
            {
                tEventName = tCurSceneName + "_MiniStore" + tEventName;
            }
            else
            {
                tEventName = "MainStore" + tEventName;
            }

            return tEventName;
        }

        return string.Empty;
    }
}
