/*
 * Checks the map scene. Every test except the locked-scene one enters it through OpenMap. The
 * tests cover entering a building's scene, the music toggle surviving a restart, the idle timeout,
 * the evade component moving a root by its offset, the building row's scroll steps, and a locked
 * scene whose mini store fails an unpaid purchase. State is read back from the shared controller
 * and data, and all tests except the music one end by checking the log for exceptions.
 */
using RenreRia.GlobalCommon;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class MapTests
    {
        static void OpenMap()
        {
            GameWorld.Start();
            GameWorld.WaitForScene<GameMapSceneManager>();
        }

        [Fact]
        public void TappingTheRoleBuildingEntersTheRoleScene()
        {
            OpenMap();
            World.Click("Map_Role");
            // The switch is complete once a role scene manager exists, and the map manager must be
            // gone by then.
            GameWorld.WaitUntil(() => GameWorld.Single<GameRoleSceneManager>() != null);

            Assert.Equal(GameSceneId.Role, GameMainController.SharedController.CurSceneId);
            Assert.Null(GameWorld.Single<GameMapSceneManager>());
            GameWorld.NoExceptions();
        }

        [Fact]
        public void TheMusicSettingLastsToTheNextStart()
        {
            OpenMap();
            World.Click("Common_Music");

            Assert.False(GameMainController.SharedController.MusicIsOn);
            Assert.False(GameWorld.Component<AudioSource>("WelcomeVoice").enabled);
            // Turning the music off is also reported to analytics, which is checked through its
            // log line.
            Assert.True(GameWorld.Logged("Analytics: Map {Clicks: Sound_Off}"));

            // The setting must survive a restart, so MusicIsOn is read again once the controller
            // is back.
            GameWorld.Restart();
            GameWorld.WaitUntil(() => GameMainController.SharedController != null);
            Assert.False(GameMainController.SharedController.MusicIsOn);
        }

        [Fact]
        public void AMapLeftAloneForThreeMinutesTimesOut()
        {
            OpenMap();
            // 170 seconds is under three minutes and 185 in total is over it, so the timeout must
            // flip between the two checks.
            World.Wait(170f);
            Assert.False(GameData.SharedData.IdleTimeout);
            World.Wait(15f);
            Assert.True(GameData.SharedData.IdleTimeout);
            GameWorld.NoExceptions();
        }

        [Fact]
        public void ARootSetInTheInspectorEvadesByTheOffset()
        {
            OpenMap();
            Transform title = GameWorld.Find("Title").transform;
            float x = title.position.x;
            // The evade component is added at run time and only then given its root, as the
            // inspector would set it.
            GameSceneContentAutoEvade evade = new GameObject("Title Evade").AddComponent<GameSceneContentAutoEvade>();
            evade.evadedRootTrans = title;
            evade.evadedHorizontally = true;
            World.Wait(0.1f);
            // The offset is changed after the component has run for a frame and must still move
            // the root horizontally.
            evade.evadedOffset = new Vector2(0.1f, 0f);
            World.Wait(0.1f);

            Assert.NotEqual(x, title.position.x);
            GameWorld.NoExceptions();
        }

        [Fact]
        public void TheRowStepsBuildingByBuildingAndStopsAtItsEnds()
        {
            OpenMap();
            Transform grid = GameWorld.Find("Grid").transform;
            float[] steps = new float[6];
            string[] presses = { "Main_Left", "Main_Right", "Main_Right", "Main_Right", "Main_Right", "Main_Left" };
            for (int i = 0; i < presses.Length; i++)
            {
                World.Click(presses[i]);
                // Rounding drops sub-pixel drift so the positions compare as whole numbers.
                steps[i] = Mathf.Round(grid.localPosition.x);
            }
            // Each step moves the grid by 330 units. One left press reaches 459, and three right
            // presses reach -531. The fourth right press stays at -531 because that is the end of
            // the row, and the final left press returns to -201.
            Assert.Equal(new float[] { 459, 129, -201, -531, -531, -201 }, steps);
            GameWorld.NoExceptions();
        }

        [Fact]
        public void ALockedSceneShowsTheMiniStoreFailsToBuyUnpaidAndLeavesForTheMap()
        {
            // Starting directly in the locked Dance scene brings up the lock mask and then the
            // mini store.
            GameWorld.Start(GameSceneId.Dance);
            PlayerPrefs.SetInt("isFristOpenInvitation", 0);
            GameWorld.WaitUntil(() => GameWorld.Single<GameSceneLockMask>() != null);
            GameWorld.WaitUntil(() => GameWorld.Single<GameMiniStoreManager>() != null);
            World.Wait(0.5f);
            World.Click("Product - Full");
            GameWorld.WaitUntil(() => GameWorld.Logged("txt_prompt_info_store_purchase_failed"));
            World.Wait(1f);
            World.Click("Store_Close");
            GameWorld.WaitUntil(() => GameWorld.Find("SceneLock_UnLock") != null);

            Assert.False(GameData.SharedData.IsSceneAllowEnter(GameSceneId.Dance));
            // After the store closes, Dance is still locked and the lock mask is still processing,
            // so only Common_Map leads away.
            Assert.True(GameWorld.Single<GameSceneLockMask>().SceneLockMaskIsProcessing);

            World.Click("Common_Map");
            GameWorld.WaitUntil(() => GameWorld.Single<GameMapSceneManager>() != null);
            Assert.Null(GameWorld.Single<GameSceneLockMask>());
            // Leaving must remove the lock mask and turn the main screen mask's collider off.
            Assert.False(GameMainController.SharedController.MainScreenMask.ColliderEnabled);
            GameWorld.NoExceptions();
        }
    }
}
