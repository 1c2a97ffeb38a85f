/*
 * Tests the reward-video path for locked dress icons in the Role scene, the cross-promo on the
 * map, and the session popup. Each test starts a new game in a fresh data folder through
 * GameWorld, drives it with World input, waits on scene managers or log lines, and ends by
 * checking that no exception was recorded.
 */
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class AdTests
    {
        /// <summary>
        /// Opens the face category and takes the first locked icon two seconds later; First throws
        /// if none is locked, and the assertion requires that icon's get-free marker to be showing.
        /// </summary>
        static GameUIDressIconSpriteButton LockedFaceIcon()
        {
            GameWorld.Start(GameSceneId.Role);
            GameWorld.WaitForScene<GameRoleSceneManager>();
            World.Click("roleface");
            World.Wait(2f);
            GameUIDressIconSpriteButton icon = Object.FindObjectsOfType<GameUIDressIconSpriteButton>().First(b => b.Locked);
            Assert.True(icon.IsGetFreeShowed);
            return icon;
        }

        [Fact]
        public void AVideoClosedWithoutRewardLeavesTheItemLockedAndTheMusicOn()
        {
            GameUIDressIconSpriteButton icon = LockedFaceIcon();
            World.Click(icon.name);
            GameWorld.WaitUntil(() => GameWorld.Logged("PlayRewardVideo_end"), 5f);
            World.Wait(0.5f);

            Assert.True(icon.Locked);
            Assert.True(GameMainController.SharedController.MusicIsOn);
            // Unity names an instantiated copy after its prefab with "(Clone)" appended, so null
            // here means no unlock effect was added under the icon.
            Assert.Null(icon.transform.Find("unlock_effect(Clone)"));
            GameWorld.NoExceptions();
        }

        [Fact]
        public void AWatchedVideoUnlocksTheItemWithItsEffect()
        {
            GameUIDressIconSpriteButton icon = LockedFaceIcon();
            CytarenSdk.RewardNextVideo();
            World.Click(icon.name);
            GameWorld.WaitUntil(() => GameWorld.Logged("PlayRewardVideo_end"), 5f);
            World.Wait(0.5f);

            Assert.False(icon.Locked);
            Assert.False(icon.getFreeTarget.gameObject.activeSelf);
            Assert.NotNull(icon.transform.Find("unlock_effect(Clone)"));
            Assert.True(GameMainController.SharedController.MusicIsOn);
            GameWorld.NoExceptions();
        }

        [Fact]
        public void ASessionPopupAskedForWhenNoneRunsReportsItsEnd()
        {
            GameWorld.Start();
            // Waits for the game's own ad attempt to log its timeout before asking for a popup.
            GameWorld.WaitUntil(() => GameWorld.Logged("ACV - Shown ad timeout"), 40f);
            bool finished = false;
            TallenorAdRewardController.SharedController.showPopUp(() => finished = true);
            GameWorld.WaitUntil(() => finished, 40f);
            GameWorld.NoExceptions();
        }

        [Fact]
        public void TheMapHidesCrossPromoAndLeavesWithoutALocation()
        {
            GameWorld.Start();
            GameWorld.WaitForScene<GameMapSceneManager>();

            Assert.False(GameWorld.Single<CrossPromo>().transform.GetChild(0).gameObject.activeSelf);
            World.Click("Map_Role");
            GameWorld.WaitForScene<GameRoleSceneManager>();
            Assert.Null(GameWorld.Single<CrossPromo>());
            GameWorld.NoExceptions();
        }
    }
}
