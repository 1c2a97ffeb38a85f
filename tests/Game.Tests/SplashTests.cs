using RenreRia.GlobalCommon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class SplashTests
    {
        [Fact]
        public void SplashCropsItsBackgroundToTheScreenThenLoadsTheMainScene()
        {
            GameWorld.Start();
            UITexture background = GameWorld.Single<TallenorGlobalSplash>().GetComponentInChildren<UITexture>();
            float screenAspect = Screen.width / (float)Screen.height, textureAspect = background.mainTexture.width / (float)background.mainTexture.height;

            Assert.Equal(new Rect(0, (1 - textureAspect / screenAspect) / 2, 1, textureAspect / screenAspect), background.uvRect);
            Assert.Equal(Screen.width, background.width);

            GameWorld.WaitUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 2f);
            Assert.NotNull(GameMainController.SharedController);
            GameWorld.NoExceptions();
        }
    }
}
