using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class DanceTests
    {
        static void StartDancing()
        {
            GameWorld.Start(GameSceneId.Dance);
            GameWorld.WaitUntil(() => GameWorld.Find("Dance_Tutorial_Close") != null);
            World.Click("Dance_Tutorial_Close");
        }

        static DanceSceneButtonClick NextButton(DanceSceneButtonClick pAfter = null)
        {
            DanceSceneButtonClick tNext = null;
            GameWorld.WaitUntil(() => (tNext = Object.FindObjectsOfType<DanceSceneButtonClick>().FirstOrDefault(b => b != pAfter)) != null);
            return tNext;
        }

        static string Label(string pName) => GameWorld.Component<UILabel>(pName).text;

        [Fact]
        public void APressScoresByTheTimingRingAndAMissedButtonScoresNothing()
        {
            StartDancing();
            DanceSceneButtonClick first = NextButton();
            World.Wait(0.8f);
            Vector3 at = NGUITools.FindCameraForLayer(first.gameObject.layer).WorldToScreenPoint(first.transform.position);
            World.Tap(at.x, at.y);
            Assert.Equal("50", Label("Label - Tallenor - Score"));

            DanceSceneButtonClick second = NextButton(first);
            GameWorld.WaitUntil(() => second == null);
            Assert.Equal("50", Label("Label - Tallenor - Score"));
            Assert.Null(GameWorld.Find("Sprite - Combo"));
            GameWorld.NoExceptions();
        }

        [Fact]
        public void TheScoreScreenKeepsTheHighScore()
        {
            StartDancing();
            GameWorld.WaitUntil(() => PlayerPrefs.GetInt("HighScore") > 0, 90f);
            int total = int.Parse(Label("UI - Label - ScoreTotal"));
            Assert.Equal(total, PlayerPrefs.GetInt("HighScore"));
            Assert.NotNull(GameWorld.Find("UI - Sprite - NewHigh"));
            Assert.Equal(new[] { "Dance", "DressUp", "MakeUp", "Spa" }.Sum(s => int.Parse(Label("UI - Label - Score" + s))), total);

            GameWorld.Start(GameSceneId.Dance);
            PlayerPrefs.SetInt("HighScore", 99999);
            GameWorld.WaitUntil(() => GameWorld.Find("Dance_Tutorial_Close") != null);
            World.Click("Dance_Tutorial_Close");
            GameWorld.WaitUntil(() => GameWorld.Find("go_on") != null, 60f);
            World.Wait(6f);
            Assert.Null(GameWorld.Find("UI - Sprite - NewHigh"));
            Assert.Equal(99999, PlayerPrefs.GetInt("HighScore"));
            GameWorld.NoExceptions();
        }
    }
}
