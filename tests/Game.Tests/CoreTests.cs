using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class CoreTests
    {
        static void Buy(GameStoreProductId product)
        {
            GamePluginManager plugins = GamePluginManager.ShareManager;
            plugins.StartCoroutine(plugins.StoreKitPurchaseProduct(plugins.StoreProductBundleIdentifier(product)));
            World.Wait(0.5f);
        }

        [Fact]
        public void APurchaseGrantsItsContentsOnlyWhenTheStoreSaysPaid()
        {
            GameWorld.Start();
            World.Wait(1f);

            Buy(GameStoreProductId.Pets);
            Assert.False(GameData.SharedData.PetsIsUnlock);
            Assert.True(GameWorld.Logged("txt_prompt_info_store_purchase_failed"));

            PsdkBilling.MarkPaid(GamePluginManager.ShareManager.StoreProductBundleIdentifier(GameStoreProductId.Unlock_All));
            Buy(GameStoreProductId.Unlock_All);
            Assert.True(GameData.SharedData.PetsIsUnlock);
            Assert.True(GameData.SharedData.AdsIsRemoved);
            Assert.True(GameData.SharedData.IsSceneReleasedAllowEnter(GameSceneId.Spa));
            Assert.True(GameData.SharedData.IsAllContentsObtained());
            Assert.True(GameWorld.Logged("txt_prompt_info_store_purchase_succeed"));
            GameWorld.NoExceptions();
        }
    }
}
