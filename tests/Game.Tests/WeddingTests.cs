/*
 * Checks the wedding scene's crown choice and that Common_Next leads to the dance scene. The worn
 * crown is read back by Crown from the crown child of CoronationGameObject.
 */
using System.Linq;
using RenreRia.DressOrganization;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class WeddingTests
    {
        /// <summary>
        /// Single throws unless exactly one child's name starts with "crown", so this also fails
        /// when no crown or two crowns are worn.
        /// </summary>
        static string Crown() => GameWorld.Find("CoronationGameObject").transform.Cast<Transform>().Single(t => t.name.StartsWith("crown")).name;

        [Fact]
        public void AChosenCrownIsWornALockedOneStaysLockedAndTheCeremonyEndsInTheDance()
        {
            GameWorld.Start(GameSceneId.Wedding);
            // The scene can take long to load, so the wait allows up to 60 seconds for the last
            // crown icon.
            GameWorld.WaitUntil(() => GameWorld.Find("crown_004") != null, 60f);
            World.Wait(1f);

            World.Click("crown_002");
            World.Wait(0.5f);
            Assert.Equal("crown_003(Clone)", Crown());

            GameUIDressIconSpriteButton locked = GameWorld.Find("crown_003").GetComponent<GameUIDressIconSpriteButton>();
            // The locked crown stays locked after a click, its lock entry stays false, and the
            // worn crown is unchanged.
            Assert.True(locked.Locked);
            World.Click("crown_003");
            World.Wait(0.5f);
            Assert.True(locked.Locked);
            Assert.False(GameData.SharedData.CrownLockData["crown_003"]);
            Assert.Equal("crown_003(Clone)", Crown());

            World.Click("Common_Next");
            GameWorld.WaitForScene<GameDanceSceneManager>();
            GameWorld.NoExceptions();
        }
    }
}
