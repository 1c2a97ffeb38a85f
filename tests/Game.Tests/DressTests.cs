/*
 * Tests that a worn dress item counts toward the DressUp score and that a dress pack, once
 * obtained, stays unlocked across a restart. Both tests start a new game and call the dress
 * controllers and asset manager directly rather than going through input.
 */
using RenreRia.DressOrganization;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class DressTests
    {
        [Fact]
        public void AnItemPutOnTheBrideIsScoredAndTakenOffIsNot()
        {
            GameWorld.Start();
            GameWorld.WaitForScene<GameMapSceneManager>();
            TallenorDressController dress = TallenorDressController.SharedController;
            TallenorDressStyleCategoryItemData crown = TallenorDressAssetManager.SharedManager.GetStyleCategoryItemData("crown_001");
            // The same random factor for each score, so only the worn items differ.
            Random.InitState(7);
            int withoutCrown = GameScoreManager.SharedScore.SceneScore(GameSceneNames.DressUp);

            dress.PrepareAddStyleItem("crown_001", crown);
            // Adding takes two steps: the item is prepared, the test waits until all prepared
            // items are ready, and only then does UpdateStyleItems apply it.
            GameWorld.WaitUntil(() => dress.AllWillAddedStyleItemsIsReady);
            dress.UpdateStyleItems(true, false, true);
            Random.InitState(7);
            Assert.True(GameScoreManager.SharedScore.SceneScore(GameSceneNames.DressUp) > withoutCrown);

            dress.PrepareRemoveStyleItem("crown_001", crown);
            dress.UpdateStyleItems(false, false, true);
            // Removal is not awaited for readiness; a tenth of a second of frames runs before the
            // score is read again.
            World.Wait(0.1f);
            Random.InitState(7);
            Assert.Equal(withoutCrown, GameScoreManager.SharedScore.SceneScore(GameSceneNames.DressUp));
            Assert.False(dress.StyleItemIsDressed("crown_001"));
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
            // Restart keeps DataFolder, so the pack must come back unlocked from saved data alone.
            GameWorld.Restart();
            Assert.False(TallenorDressAssetManager.SharedManager.DressModelPackIsLocked("dress_vip"));
        }
    }
}
