/*
 * Checks the normal store and the mini store with billing faked through PsdkBilling. Prices are
 * set before a store opens, purchases fail unless marked paid, and the main screen mask must be
 * released when the stores close. Product ids go through the plugin manager's
 * StoreProductBundleIdentifier before any billing call. Store is a shortcut to the shared store
 * controller.
 */
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class StoreTests
    {
        static GameStoreController Store => GameStoreController.SharedController;

        static void OpenNormalStore(string pPetPrice = null)
        {
            GameWorld.Start();
            GameWorld.WaitForScene<GameMapSceneManager>();
            // The price must be set before the store opens so the product's label shows it.
            if (pPetPrice != null) PsdkBilling.SetPrice(GamePluginManager.ShareManager.StoreProductBundleIdentifier(GameStoreProductId.Pets), pPetPrice);
            World.Click("Map_Store");
            GameWorld.WaitUntil(() => GameWorld.Single<GameNormalStoreManager>() != null);
            World.Wait(1f);
        }

        [Fact]
        public void AnUnpaidPurchaseFailsAndTheStoreCloses()
        {
            OpenNormalStore("1,09 €");
            Assert.Equal("1,09 €", GameWorld.Find("Product - Pet").GetComponentInChildren<UILabel>().text);
            // A product with no price set shows an empty label.
            Assert.Equal("", GameWorld.Find("Product - Spa").GetComponentInChildren<UILabel>().text);

            World.Click("Product - Pet");
            GameWorld.WaitUntil(() => GameWorld.Logged("txt_prompt_info_store_purchase_failed"));
            // Without a paid mark the purchase fails and pets stay locked.
            Assert.False(GameData.SharedData.PetsIsUnlock);

            World.Wait(1f);
            World.Click("Store_Close");
            // Closing is complete once StoreIsProcessing clears, and then the store manager must
            // be gone.
            GameWorld.WaitUntil(() => !Store.StoreIsProcessing);
            Assert.Null(GameWorld.Single<GameNormalStoreManager>());
            Assert.False(GameMainController.SharedController.MainScreenMask.ColliderEnabled);
            GameWorld.NoExceptions();
        }

        [Fact]
        public void AStoreQueuedWithoutTheMaskLeavesNoMaskWhenTheFirstCloses()
        {
            OpenNormalStore();
            // The mask collider is on while the normal store is open.
            Assert.True(GameMainController.SharedController.MainScreenMask.ColliderEnabled);
            // A mini store is queued with false while the normal store is open. When the first
            // store closes, the mini store must appear with the mask collider off.
            Store.StartCoroutine(Store.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Dresses, false));
            World.Wait(0.5f);

            World.Click("Store_Close");
            GameWorld.WaitUntil(() => GameWorld.Single<GameMiniStoreManager>() != null);
            Assert.False(GameMainController.SharedController.MainScreenMask.ColliderEnabled);
            GameWorld.NoExceptions();
        }

        [Fact]
        public void APaidPurchaseUnlocksItsSceneAndTheMapRedrawsIt()
        {
            OpenNormalStore();
            GameStoreController.EventState lastEvent = GameStoreController.EventState.None;
            // Store events are captured so the test knows when the purchase finished.
            Store.onStoreEvent += s => lastEvent = s;
            UISprite danceBuilding = GameWorld.Component<UISprite>("Map_Dance");
            // A locked building is drawn grey at 0.61 and turns white once its scene is bought.
            Assert.Equal(new Color(0.61f, 0.61f, 0.61f), danceBuilding.color);

            // Marking the product paid before the click makes the faked purchase succeed.
            PsdkBilling.MarkPaid(GamePluginManager.ShareManager.StoreProductBundleIdentifier(GameStoreProductId.SceneLimitation_Dance));
            World.Click("Product - Dance");
            GameWorld.WaitUntil(() => lastEvent == GameStoreController.EventState.BuySuccessful);

            Assert.True(GameData.SharedData.IsSceneReleasedAllowEnter(GameSceneId.GroomDress));
            Assert.True(GameWorld.Logged("txt_prompt_info_store_purchase_succeed"));
            Assert.Equal(Color.white, danceBuilding.color);
            GameWorld.NoExceptions();
        }

        [Fact]
        public void AnObtainedProductClosesTheMiniStoreWithoutAHang()
        {
            GameWorld.Start();
            GameWorld.WaitForScene<GameMapSceneManager>();
            // The product is already recorded as purchased, so clicking it must report it as
            // unlocked and close the mini store within five seconds.
            GameData.SharedData.PurchaseStoreProduct(GamePluginManager.ShareManager.StoreProductBundleIdentifier(GameStoreProductId.Dresses));
            Store.StartCoroutine(Store.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Dresses));
            GameWorld.WaitUntil(() => GameWorld.Single<GameMiniStoreManager>() != null);
            World.Wait(1f);

            World.Click("Product - Dresses");
            GameWorld.WaitUntil(() => !Store.StoreIsProcessing, 5f);

            Assert.True(GameWorld.Logged("txt_prompt_info_store_unlocked"));
            Assert.Null(GameWorld.Single<GameMiniStoreManager>());
            Assert.False(GameMainController.SharedController.MainScreenMask.ColliderEnabled);
            GameWorld.NoExceptions();
        }
    }
}
