/*
 * Starts the game in a fresh temporary folder and checks that the splash crops its background to
 * the screen before the next scene loads.
 */
using RenreRia.GlobalCommon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class SplashTests
    {
        [Fact]
        public void SplashCropsItsBackgroundToTheScreenThenLoadsTheMainScene()
        {
            World.Start(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N")));
            UITexture background = GameWorld.Single<TallenorGlobalSplash>().GetComponentInChildren<UITexture>();
            float screenAspect = Screen.width / (float)Screen.height, textureAspect = background.mainTexture.width / (float)background.mainTexture.height;

            // With a texture aspect of 1.5 on a 2.0 screen, the height fraction is 0.75 and the
            // rect starts at 0.125, cropping equally top and bottom.
            Assert.Equal(new Rect(0, (1 - textureAspect / screenAspect) / 2, 1, textureAspect / screenAspect), background.uvRect);
            Assert.Equal(Screen.width, background.width);

            // The splash must switch to build index 1 within two seconds, where the main
            // controller exists.
            GameWorld.WaitUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 2f);
            Assert.NotNull(GameMainController.SharedController);
            GameWorld.NoExceptions();
        }
    }
}
