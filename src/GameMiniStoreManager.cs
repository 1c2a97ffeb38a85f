/*
 * Turns the shared store screen into one that offers only the full bundle and, at most, one single
 * product chosen by SingleStoreProductId. InitStoreProductItems runs the base setup first. It then
 * sorts the product buttons under mStoreObject by words found in their lowercased names, hides
 * every single-product button that does not match, and fills in data for the full button and the
 * matched one. When no button matches, it instead rearranges the scene into a bundle-only layout.
 * A Store_Shop click sends the player on to the full store through mEventState and the store
 * transition, and every other click falls through to the base class.
 */
using UnityEngine;

public class GameMiniStoreManager : GameStoreManagerBase
{
    // 必须，只显示一个商品
    public GameStoreProductId SingleStoreProductId { set; get; }

    /// <summary>
    /// 初始化商品项
    /// </summary>
    protected override void InitStoreProductItems()
    {
        base.InitStoreProductItems();

        GameUIStoreProductSpriteButton fullButton = null;
        GameUIStoreProductSpriteButton singleButton = null;

        // The first matching word wins because each branch ends in continue, so a name containing
        // both "full" and a product word counts as the full button. Names that contain none of the
        // words are left active and get no data here.
        var buttons = mStoreObject.GetComponentsInChildren<GameUIStoreProductSpriteButton>();   
        foreach (var button in buttons)
        {
            string buttonName = button.name.ToLower();

            //显示全部
            if (buttonName.Contains("full"))
            {
                fullButton = button;
                continue;
            }

            //显示衣服
            if (buttonName.Contains("dresses"))
            {
                // Only the button for SingleStoreProductId is kept. For example, with
                // SceneLimitation_Spa, a button named "Spa_Button" becomes singleButton, while any
                // dresses, dance, photo, boutique or pet button is deactivated.
                if (SingleStoreProductId == GameStoreProductId.Dresses)
                {
                    singleButton = button;
                    continue;
                }
                button.gameObject.SetActive(false);
                continue;
            }

            //显示Dance
            if (buttonName.Contains("dance"))
            {
                if (SingleStoreProductId == GameStoreProductId.SceneLimitation_Dance)
                {
                    singleButton = button;
                    continue;
                }
                button.gameObject.SetActive(false);
                continue;
            }

            //显示Spa
            if (buttonName.Contains("spa"))
            {
                if (SingleStoreProductId == GameStoreProductId.SceneLimitation_Spa)
                {
                    singleButton = button;
                    continue;
                }
                button.gameObject.SetActive(false);
                continue;
            }

            //显示Photo
            if (buttonName.Contains("photo"))
            {
                if (SingleStoreProductId == GameStoreProductId.SceneLimitation_Photo)
                {
                    singleButton = button;
                    continue;
                }
                button.gameObject.SetActive(false);
                continue;
            }

            //显示Boutique
            if (buttonName.Contains("boutique"))
            {
                if (SingleStoreProductId == GameStoreProductId.SceneLimitation_Boutique)
                {
                    singleButton = button;
                    continue;
                }
                button.gameObject.SetActive(false);
                continue;
            }

            //显示Pet
            if (buttonName.Contains("pet"))
            {
                if (SingleStoreProductId == GameStoreProductId.Pets)
                {
                    singleButton = button;
                    continue;
                }
                button.gameObject.SetActive(false);
                continue;
            }
        }  


        // The full bundle button is filled in whether or not a single product is shown.
        UpdateProductButtonData(fullButton);

        // No single product matched. The full button moves to a fixed position, every child of
        // "Party_buy" is activated, the name sprite and shop button are hidden, and the background
        // texture is replaced.
        if (singleButton == null)
        {
            fullButton.transform.localPosition = new Vector3(-20, -75.5f, 0);
            foreach (Transform trans in GameObject.Find("Party_buy").transform)
            {
                trans.gameObject.SetActive(true);
            }

            GameObject.Find("Sprite - Name").SetActive(false);
            GameObject.Find("UI - Sprite Button (Id) Shop").SetActive(false);

            //图片问题，读取其他图片
            var texture = GameObject.Find("Texture - Background").GetComponent<UITexture>().mainTexture;
            Resources.UnloadAsset(texture);
            
            GameObject.Find("Texture - Background").GetComponent<UITexture>().mainTexture = Resources.Load("bride_ministore_dabao_")as Texture;
        }
        else
        {
            UpdateProductButtonData(singleButton);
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
            // Reports the "MainStore" click, then stores EnterStore as the pending event before
            // the disappear transition starts.
            case GameButtonId.Store_Shop: //识别购买即解锁商店
                string nameClickShop = "MainStore";
                PSDKStoreNameClicks(nameClickShop);
            
                mEventState = GameStoreController.EventState.EnterStore;
                mStoreTransition.Disappear();
                break;

            default:
                result = false;
                break;
        }

        // Unhandled buttons go to the base class, so the returned flag reports whether either
        // level handled the click.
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
        // Reported as a purchase, so the controller closes the mini store as it does after one.
        ProductProcessEvent(GameStoreController.EventState.BuySuccessful);
    }
}
