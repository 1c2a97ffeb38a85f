/*
 * Follows the map scene from its start to leaving it by Common_Home: the analytics timed event
 * opened and closed, the character root shown then hidden, and the log that the Main scene is
 * absent.
 */
using RenreRia.DressOrganization;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void ASceneManagerRunsFromInitToItsCleanUp()
        {
            GameWorld.Start();
            GameMapSceneManager map = GameWorld.WaitForScene<GameMapSceneManager>();
            Assert.True(GameWorld.Logged("Analytics: Map_duration_unlocked (timed)"));

            Assert.Equal("princess_map_bg", GameWorld.Component<UITexture>("BackGround").mainTexture.name);
            Assert.True(GameMainController.SharedController.SceneCharacterRootTrans.gameObject.activeSelf);
            Assert.True(GameWorld.Logged("AppShelf pLocation moreAppsnot ready"));

            World.Click("Common_Home");
            // Unity's == treats the destroyed manager as null.
            GameWorld.WaitUntil(() => map == null);
            Assert.True(GameWorld.Logged("Analytics: end Map_duration_unlocked"));
            Assert.False(GameMainController.SharedController.SceneCharacterRootTrans.gameObject.activeSelf);
            GameWorld.WaitUntil(() => GameWorld.Logged("GameMainController: the scene Main is not part of this program."));
            GameWorld.NoExceptions();
        }
    }
}
