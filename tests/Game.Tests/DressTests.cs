using RenreRia.DressOrganization;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class DressTests
    {
        [Fact]
        public void AnItemPutOnTheBrideIsScored()
        {
            GameWorld.Start();
            GameWorld.WaitForScene<GameMapSceneManager>();
            TallenorDressController dress = TallenorDressController.SharedController;
            TallenorDressStyleCategoryItemData gown = dress.CurrStyleItemData("dress_001");

            dress.PrepareRemoveStyleItem("dress_001", gown);
            dress.UpdateStyleItems(false, false, true);
            World.Wait(0.1f);
            int withoutGown = GameScoreManager.SharedScore.SceneScore(GameSceneNames.DressUp);

            dress.PrepareAddStyleItem("dress_001", gown);
            GameWorld.WaitUntil(() => dress.AllWillAddedStyleItemsIsReady);
            dress.UpdateStyleItems(true, false, true);
            int withGown = GameScoreManager.SharedScore.SceneScore(GameSceneNames.DressUp);

            Assert.InRange(withoutGown, 1200, 1800);
            Assert.InRange(withGown, 2000, 3000);
            Assert.True(dress.StyleItemIsDressed("dress_001"));
            GameWorld.NoExceptions();
        }

        [Fact]
        public void TheDressPackContentUnlocksTheLockedPackForGood()
        {
            GameWorld.Start();
            GameStoreProductItemContentDressModelPackData content = new GameStoreProductItemContentDressModelPackData("dress_vip");
            TallenorDressAssetManager assets = TallenorDressAssetManager.SharedManager;
            TallenorDressStylePackInfo rolePack = (TallenorDressStylePackInfo)assets.GetStyleCategoryItemData("roleface_003").linkedIconPackBundleData.IconPackInfo;

            Assert.False(content.IsObtained());
            content.Obtain(true);

            Assert.True(content.IsObtained());
            Assert.True(assets.DressStylePackIsItemNewUnlocked(rolePack, "roleface_003"));
            GameWorld.Restart();
            Assert.False(TallenorDressAssetManager.SharedManager.DressModelPackIsLocked("dress_vip"));
        }
    }
}
