/*
 * Base behaviour for a store popup prefab. Start begins ShowStore, which builds the UI under the
 * screen root, lets subclasses wire buttons through the virtual InitUI and InitStoreProductItems,
 * plays the appear transition and waits for the disappear transition to finish. mPlayStatus gates
 * input: clicks count only in StorePlay. A product click creates a purchase object whose finish
 * handler turns the result into an EventState and reports it through onStoreEvent. At teardown the
 * last mEventState is reported again and the GameObject destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using RenreRia.GlobalCommon;

using UnityEngine;


public abstract class GameStoreManagerBase : MonoBehaviour
{
	public delegate void OnStoreEvent(GameStoreController.EventState pState);

	/// <summary>
	/// StorePlay is the only state that accepts clicks; StorePreview covers a running purchase;
	/// StoreRestore makes a finished process with no pending product report Restored.
	/// </summary>
	protected enum PlayStatus
	{
		None,

		StorePlay,
		StorePreview,
		StoreRestore
	}

	protected PlayStatus mPlayStatus = PlayStatus.None;

	/// <summary>
	/// Called for each purchase result, and once more with the final state after the popup is gone.
	/// </summary>
	public OnStoreEvent onStoreEvent;
	/// <summary>
	/// 事件专门用于新手指导的监测, 只返回点击的类名, 以支持GameObject.FindWithTag
	/// </summary>
	public event System.Action<string> onStoreProductButtonClickEvent;
	/// <summary>
	/// Raised only for clicks that ProcessButtonClick handles, with the state they set.
	/// </summary>
	public event System.Action<GameStoreController.EventState> onStoreProcessButtonClickEvent;

    public string uiStoreUIAtlasResourceName;
    public GameObject uiStoreObjectPrefab;
    protected UIAtlas mStoreUIAtlas;

    protected GameMainController mMainController;
    protected GameObject mStoreObject;
    /// <summary>
    /// True from the start of ShowStore until the disappear transition ends; ProcessBackEvent acts
    /// only while it is set.
    /// </summary>
    private bool mStoreIsProcessing;
    protected TallenorUITransitionPlayer mStoreTransition;

    protected List<GameUIStoreProductSpriteButton> mProductButtons;
    /// <summary>
    /// The last result. The close button, ProcessBackEvent and StartDisappear all overwrite it with
    /// Closed before disappearing, so Closed is what teardown then reports.
    /// </summary>
    protected GameStoreController.EventState mEventState;

    public GameObject storeProductPurchaseObjectPrefab;
    /// <summary>
    /// This and mCurProductItemData are set while a purchase runs; while either is set, further
    /// product clicks do nothing.
    /// </summary>
    protected GameStoreProductPurchase mGameStoreProductPurchase;
    protected TallenorStoreProductItemData mCurProductItemData;

    // Use this for initialization
    void Start()
    {
        mMainController = GameMainController.SharedController;
        mStoreIsProcessing = false;
        mEventState = GameStoreController.EventState.None;

        StartCoroutine(ShowStore());
    }

    // Update is called once per frame
    void Update()
    {

    }

    private IEnumerator ShowStore()
    {
        yield return new WaitForEndOfFrame();

        // Prevents a second run while the first popup is still up.
        if (mStoreIsProcessing)
        {
            yield break;
        }
        mStoreIsProcessing = true;

        //clean before create
        if (mStoreObject != null)
        {
            Destroy(mStoreObject);
        }

        mStoreUIAtlas = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<UIAtlas>(uiStoreUIAtlasResourceName);
        // The UI is parented under the main controller's screen root, not under this object, so
        // ShowStore destroys it separately at teardown.
        mStoreObject = TallenorGlobalDefs.AddChild(mMainController.ScreenRootTrans.gameObject, uiStoreObjectPrefab);

        mStoreTransition = mStoreObject.GetComponent<TallenorUITransitionPlayer>();
        mStoreTransition.onUIAppeared += OnPreviewPopupAppeared;
        mStoreTransition.onUIDisappeared += OnPreviewPopupDisappeared;

        //init UI
        InitUI();

        //init item prices
        InitStoreProductItems();

        mStoreTransition.Appear();

        // Released by OnPreviewPopupDisappeared when the disappear transition finishes.
        while (mStoreIsProcessing)
        {
            yield return new WaitForEndOfFrame();
        }

        mStoreTransition.onUIAppeared -= OnPreviewPopupAppeared;
        mStoreTransition.onUIDisappeared -= OnPreviewPopupDisappeared;

        CleanUI();
        Destroy(mStoreObject);

        // Example: after a mini store purchase, StartDisappear has set Closed, so Closed is
        // reported here even though BuySuccessful was reported earlier.
        if (onStoreEvent != null)
        {
            onStoreEvent(mEventState);
        }

        mPlayStatus = PlayStatus.None;

        // Removes the manager's own GameObject; the controller drops its reference once
        // StoreIsProcessing is false.
        Destroy(gameObject);
    }

    /// <summary>
    /// Hooks every GameUISpriteIDButton in the popup and enables its click sound only when music is
    /// on; CleanUI removes the same handlers.
    /// </summary>
    protected virtual void InitUI()
    {
        GameUISpriteIDButton[] buttons = mStoreObject.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton button in buttons)
        {
            button.onWidgetClicked += OnPreviewPopupButtonClicked;
            button.onWidgetPressed += OnPreviewPopupButtonPressed;

            UIPlaySound buttonSound = button.GetComponent<UIPlaySound>();
            if (buttonSound != null)
            {
                buttonSound.enabled = mMainController.MusicIsOn;
            }

        }
    }

    protected virtual void CleanUI()
    {
        GameUISpriteIDButton[] buttons = mStoreObject.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton button in buttons)
        {
            button.onWidgetClicked -= OnPreviewPopupButtonClicked;
            button.onWidgetPressed -= OnPreviewPopupButtonPressed;
        }
    }

    /// <summary>
    /// UpdateProductButtonData adds to this list, so subclasses need it created here before they
    /// wire product buttons.
    /// </summary>
    protected virtual void InitStoreProductItems()
    {
        mProductButtons = new List<GameUIStoreProductSpriteButton>();
    }

    private void OnPreviewPopupAppeared(TallenorUITransitionPlayer pPanel)
    {
        mPlayStatus = PlayStatus.StorePlay;
    }

    private void OnPreviewPopupDisappeared(TallenorUITransitionPlayer pPanel)
    {
        mStoreIsProcessing = false;
    }

    /// <summary>
    /// Ignored unless the popup is in StorePlay, so clicks during the appear transition or a
    /// purchase do nothing.
    /// </summary>
    private void OnPreviewPopupButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem)
    {
        if (mPlayStatus != PlayStatus.StorePlay)
        {
            return;
        }

        if (pItem is IGameUIButtonIdentifier)
        {
            ProcessButtonClick((IGameUIButtonIdentifier)pItem);
        }
    }

    private void OnPreviewPopupButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown)
    {
        if (mPlayStatus != PlayStatus.StorePlay)
        {
            return;
        }
        pItem.Pressed = pIsDown;
    }

    /// <summary>
    /// Returns true only for ids handled here; false means the id is not one this base knows.
    /// </summary>
    protected virtual bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
    {
        bool retValue = true;

        GameButtonId id = pButton.ButtonId;
        switch (id)
        {
            case GameButtonId.Store_Close:
                //psdk
                PSDKStoreNameClicks("Close");

                mEventState = GameStoreController.EventState.Closed;
                mStoreTransition.Disappear();
                break;
            default:
                retValue = false;
                break;
        }

        //for new player guide
        if (retValue && onStoreProcessButtonClickEvent != null)
        {
            onStoreProcessButtonClickEvent(mEventState);
        }

        return retValue;
    }

	/// <summary>
	/// Goes one of two ways. Content already obtained shows an optional prompt and then refreshes
	/// prices. Otherwise a purchase preview starts, unless one is already running.
	/// </summary>
	protected void OnStoreProductButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
    {
        if (mPlayStatus != PlayStatus.StorePlay)
        {
            return;
        }

        GameUIStoreProductSpriteButton button = (GameUIStoreProductSpriteButton)pButton;

		//just use event like current
		if (onStoreProductButtonClickEvent != null){
			onStoreProductButtonClickEvent(button.gameObject.name.ToLower());
		}

        PSDKStoreNameClicks(button.storeProductId.ToString());

        if (button.StoreProductData.IsContentsObtained)
        {
            //open restore panel
            if (GamePluginManager.ShareManager.StoreKitShouldShowPrompt)
            {
                // The unlock handling runs whatever the alert returns.
                StartCoroutine(GamePluginManager.ShareManager.AlertViewShow(Localization.Get("txt_prompt_title_info"),
                                      Localization.Get("txt_prompt_info_store_unlocked"), Localization.Get("txt_prompt_button_ok"), null,
                                      (bool pResult) =>
                                      {
                    OnStoreProductHasUnlocked();
                }));
            }
            else
            {
                OnStoreProductHasUnlocked();
            }

            return;
        }

        if (mGameStoreProductPurchase != null)
        {
            return;
        }

        if (mCurProductItemData != null)
        {
            return;
        }

        // Switching to StorePreview blocks other clicks until OnStoreProductProcessFinished sets
        // the status back to StorePlay.
        GameObject purchaseObject = (GameObject)Instantiate(storeProductPurchaseObjectPrefab);
        if (purchaseObject != null)
        {
            mGameStoreProductPurchase = purchaseObject.GetComponent<GameStoreProductPurchase>();
            mGameStoreProductPurchase.onProcessFinished += OnStoreProductProcessFinished;

            mCurProductItemData = button.StoreProductData;
            mPlayStatus = PlayStatus.StorePreview;

            StartCoroutine(mGameStoreProductPurchase.ProcessPreviewPurchase(button.StoreProductData));
        }
    }

    protected void OnStoreProductButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown)
    {
        if (mPlayStatus != PlayStatus.StorePlay)
        {
            return;
        }

        pButton.Pressed = pIsDown;
    }

    /// <summary>
    /// Example: with a pending product whose contents are now obtained, the state is BuySuccessful,
    /// otherwise BuyFailed. With no product and StoreRestore status it is Restored, and anything
    /// else reports None.
    /// </summary>
    protected virtual void OnStoreProductProcessFinished()
    {
        if (mCurProductItemData != null)
        {
            mEventState = mCurProductItemData.IsContentsObtained ?
                GameStoreController.EventState.BuySuccessful : GameStoreController.EventState.BuyFailed;
        }
        else if (mPlayStatus == PlayStatus.StoreRestore)
        {
            mEventState = GameStoreController.EventState.Restored;
        }
        else
        {
            mEventState = GameStoreController.EventState.None;
        }

        mGameStoreProductPurchase = null;
        mCurProductItemData = null;

        GameMainController.SharedController.RequestCleanAssets();
        mPlayStatus = PlayStatus.StorePlay;
        ProductProcessEvent(mEventState);
    }

    /// <summary>
    /// Prices are refreshed before listeners hear the result.
    /// </summary>
    protected void ProductProcessEvent(GameStoreController.EventState pState)
    {
        //update prices
        UpdateStoreProductItemPriceLabels();
        if (onStoreEvent != null)
        {
            onStoreEvent(pState);
        }
    }

    protected virtual void OnStoreProductHasUnlocked()
    {
        UpdateStoreProductItemPriceLabels();
        mPlayStatus = PlayStatus.StorePlay;
    }

    public bool StoreIsProcessing
    {
        get
        {
            return mStoreIsProcessing;
        }
    }

    /// <summary>
    /// Has no effect once the disappear transition has ended.
    /// </summary>
    public void ProcessBackEvent()
    {
        if (mStoreIsProcessing)
        {
            mEventState = GameStoreController.EventState.Closed;
            mStoreTransition.Disappear();
        }
    }

    public void UpdateStoreProductItemPriceLabels()
    {
        if (mProductButtons == null)
        {
            return;
        }

        foreach (GameUIStoreProductSpriteButton button in mProductButtons)
        {
            button.UpdatePriceLabel();
        }
    }

    /// <summary>
    /// Unlike ProcessBackEvent, this disappears without checking whether the popup is still
    /// processing.
    /// </summary>
    public void StartDisappear()
    {
        mEventState = GameStoreController.EventState.Closed;
        mStoreTransition.Disappear();
    }

    /// <summary>
    /// Uses the first product in GameData whose bundle id matches the button's product id. With no
    /// match it logs an error and leaves the button unwired and out of mProductButtons, so that
    /// button's price label is never refreshed.
    /// </summary>
    protected void UpdateProductButtonData(GameUIStoreProductSpriteButton button)
    {
        List<TallenorStoreProductItemData> products = GameData.SharedData.StoreProductDatas;

        GameStoreProductId productId = button.storeProductId;
        string bundleID = GamePluginManager.ShareManager.StoreProductBundleIdentifier(productId);

        TallenorStoreProductItemData purchaseProductItemData = null;
        foreach (TallenorStoreProductItemData item in products)
        {
            if (bundleID == item.BundleId)
            {
                purchaseProductItemData = item;
                break;
            }
        }

        if (purchaseProductItemData == null)
        {
            Debug.LogError("Find StoreProduct Failed : " + productId);
            return;
        }

        button.StoreProductData = purchaseProductItemData;
        button.onWidgetClicked += OnStoreProductButtonClicked;
        button.onWidgetPressed += OnStoreProductButtonPressed;

        UIPlaySound buttonSound = button.GetComponent<UIPlaySound>();
        if (buttonSound != null)
        {
            buttonSound.enabled = mMainController.MusicIsOn;
        }

        mProductButtons.Add(button);
    }

    /// <summary>
    /// Example: with a mini store open in a scene named Beach, the event is Beach_MiniStore with
    /// Clicks set to the item name; otherwise it is MainStore. Nothing is sent when the scene name
    /// is empty.
    /// </summary>
    protected void PSDKStoreNameClicks(string pItemName)
    {
        string tSceneName = GameMainController.SharedController.CurSceneName;
        string tPopupEventName = "MainStore";

        GameStoreManagerBase storeManager = GameStoreController.SharedController.StoreManager;
        // Checks the controller's current manager, not this instance.
        if (storeManager is GameMiniStoreManager)
        {
            tPopupEventName = tSceneName + "_MiniStore";
        }

        if (!string.IsNullOrEmpty(tSceneName))
        {
            TallenorAdRewardController.SharedController.ActivitiesNumberCount(tPopupEventName, new Dictionary<string, string> { { "Clicks", pItemName } });
        }
    }
}
