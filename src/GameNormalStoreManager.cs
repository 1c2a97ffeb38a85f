/*
 * Turns the shared store screen into the full store, with every product button, a restore button
 * and a hidden debug button that either unlocks everything or wipes saved data. InitUI moves the
 * store panel, hides the restore button where the store plugin cannot restore, and sets the debug
 * label. InitStoreProductItems fills every product button and centres RemoveAds when restore is
 * hidden and debug mode is off. ProcessButtonClick handles the restore and debug clicks and passes
 * every other button to the base class.
 */
using UnityEngine;

public class GameNormalStoreManager : GameStoreManagerBase
{
    /// <summary>
    /// Stays false, so the debug button is hidden and the RemoveAds centring in
    /// InitStoreProductItems can take effect.
    /// </summary>
    private bool mStoreDebugMode = false;
    private UILabel mGodDebugLabel = null;


    protected override void InitUI()
    {
        base.InitUI();
        mStoreObject.transform.localPosition = new Vector3(0, 15, 0);

        //restore button
        var buttons = mStoreObject.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (var button in buttons)
        {
            if (button.buttonId == GameButtonId.Store_Restore)
            {
                if (!GamePluginManager.ShareManager.StoreKitCanRestore)
                    button.gameObject.SetActive(false);
            }
            else if (button.buttonId == GameButtonId.Store_GodMode)
            {
                mGodDebugLabel = button.GetComponentInChildren<UILabel>();
                // Shows "Reset" when god mode is already on, meaning the next click wipes data,
                // and "GOD" when the next click would unlock everything.
                mGodDebugLabel.text = GameData.SharedData.isGodOpen ? "Reset" : "GOD";
                button.gameObject.SetActive(mStoreDebugMode);
            }
          
        }
    }

    /// <summary>
    /// 初始化商品项
    /// </summary>
    protected override void InitStoreProductItems()
    {
        base.InitStoreProductItems();

        var buttons = mStoreObject.GetComponentsInChildren<GameUIStoreProductSpriteButton>();
        foreach (var button in buttons)
        {
            UpdateProductButtonData(button);
            if (button.storeProductId == GameStoreProductId.RemoveAds)
            {
                // With restore hidden and debug off, RemoveAds moves to x = 0 and keeps its y and
                // z. For example, a button at (120, -40, 0) ends up at (0, -40, 0).
                if (!mStoreDebugMode && !GamePluginManager.ShareManager.StoreKitCanRestore)
                {
                    var lp = button.transform.localPosition;
                    button.transform.localPosition = new Vector3(0, lp.y ,lp.z);
                }
            }

        }
    }

    /// <summary>
    /// 处理用户操作
    /// </summary>
    /// <param name="pButton"></param>
    protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
    {
        bool result = true;
        switch (pButton.ButtonId)
        {
            case GameButtonId.Store_Restore: //识别恢复按钮
                // A restore click is ignored while a purchase object already exists. Otherwise one
                // is created from the prefab, its finish event is wired to
                // OnStoreProductProcessFinished, and mPlayStatus becomes StoreRestore before the
                // restore coroutine starts.
                if (mGameStoreProductPurchase == null)
                {
                    //创建商品购买对象
                    GameObject productPurchaseObject = Instantiate(storeProductPurchaseObjectPrefab);
                    if (productPurchaseObject != null)
                    {
                        mGameStoreProductPurchase = productPurchaseObject.GetComponent<GameStoreProductPurchase>();
                        mGameStoreProductPurchase.onProcessFinished += OnStoreProductProcessFinished;
                        //开始购买恢复
                        mPlayStatus = PlayStatus.StoreRestore;
                        StartCoroutine(mGameStoreProductPurchase.ProcessRestore());

                        string nameClickRestore = "Restore";
                        PSDKStoreNameClicks(nameClickRestore);
                    }
                }
                break;
            //God debug mode for test , and unlock all store items
            case GameButtonId.Store_GodMode:
                // The first debug click records an Unlock_All purchase under the plugin's bundle
                // identifier and raises BuySuccessful, with mPlayStatus held at StorePreview for
                // those calls and then set to StorePlay. Setting isGodOpen switches the button
                // into reset mode.
                if (!GameData.SharedData.isGodOpen)
                {
                    mPlayStatus = PlayStatus.StorePreview;
                    string productIdentifier = GamePluginManager.ShareManager.StoreProductBundleIdentifier(GameStoreProductId.Unlock_All);
                    GameData.SharedData.PurchaseStoreProduct(productIdentifier);
                    ProductProcessEvent(GameStoreController.EventState.BuySuccessful);

                    mPlayStatus = PlayStatus.StorePlay;

                    GameData.SharedData.isGodOpen = true;
                }
                else
                {
                    // The second debug click deletes every PlayerPrefs key. isGodOpen is not
                    // cleared here, so the label still shows "Reset", and the repeated log lines
                    // ask for a restart.
                    mPlayStatus = PlayStatus.StorePreview;
                    PlayerPrefs.DeleteAll();
                    mPlayStatus = PlayStatus.StorePlay;
                    for (int i = 0; i < 20; i++)
                        NGUIDebug.Log("Reset Data !! Restart Game !!");
                }
                mGodDebugLabel.text = GameData.SharedData.isGodOpen ? "Reset" : "GOD";		
                break;
            default:
                result = false;
                break;
        }


        // Restore and debug clicks are handled above. Any other button goes to the base class,
        // whose result is returned.
        if (!result)
        {
            result = base.ProcessButtonClick(pButton);
        }
        return result;
    }

    /// <summary>
    /// 商品已解锁
    /// </summary>
    protected override void OnStoreProductHasUnlocked()
    {
        base.OnStoreProductHasUnlocked();
    }
}
