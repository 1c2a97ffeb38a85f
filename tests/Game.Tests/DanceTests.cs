/*
 * Tests the dance scene: scoring by tap timing, the pause menu, unlocking through the mini store,
 * and the score screen with its photo and high score. Buttons are found with FindObjectsOfType and
 * tapped at the screen point their layer's camera projects them to, so each tap goes through
 * World.Tap like a touch. PlayTheDance and DanceToTheScoreScreen close the tutorial themselves, so
 * their tests start without StartDancing.
 */
using System.Linq;
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class DanceTests
    {
        static void CloseTheTutorial()
        {
            GameWorld.WaitUntil(() => GameWorld.Find("Dance_Tutorial_Close") != null);
            World.Click("Dance_Tutorial_Close");
        }

        static void StartDancing()
        {
            GameWorld.Start(GameSceneId.Dance);
            CloseTheTutorial();
        }

        /// <summary>
        /// Polls frame by frame until some button other than pAfter exists; the assignment inside
        /// the condition keeps the match, and with pAfter null any button qualifies.
        /// </summary>
        static DanceSceneButtonClick NextButton(DanceSceneButtonClick pAfter = null)
        {
            DanceSceneButtonClick tNext = null;
            GameWorld.WaitUntil(() => (tNext = Object.FindObjectsOfType<DanceSceneButtonClick>().FirstOrDefault(b => b != pAfter)) != null);
            return tNext;
        }

        /// <summary>
        /// GameWorld.Component gives null when no active object has that name, so reading text then
        /// throws.
        /// </summary>
        public static string Label(string pName) => GameWorld.Component<UILabel>(pName).text;

        /// <summary>Closes the tutorial and dances, tapping each button inside its perfect ring or none; returns the shown total.</summary>
        public static int PlayTheDance(bool pTapOnTheBeat)
        {
            DanceToTheScoreScreen(pTapOnTheBeat);
            // Six seconds run after go_on appears before the total is read; int.Parse throws if
            // the label is not a plain integer.
            World.Wait(6f);
            return int.Parse(Label("UI - Label - ScoreTotal"));
        }

        /// <summary>Closes the tutorial and dances until the score screen shows its buttons.</summary>
        static void DanceToTheScoreScreen(bool pTapOnTheBeat)
        {
            CloseTheTutorial();
            GameWorld.WaitUntil(() =>
            {
                foreach (DanceSceneButtonClick b in Object.FindObjectsOfType<DanceSceneButtonClick>())
                {
                    // A ring scale strictly between 0.4 and 0.6 is taken as the perfect window,
                    // and a collider of zero width is skipped; with pTapOnTheBeat false nothing is
                    // tapped and the loop only waits, up to 60 seconds, for go_on.
                    float ring = b.transform.Find("ClickEffects").localScale.x;
                    if (pTapOnTheBeat && ring > 0.4f && ring < 0.6f && b.GetComponent<BoxCollider>().size.x > 0)
                    {
                        Vector3 at = NGUITools.FindCameraForLayer(b.gameObject.layer).WorldToScreenPoint(b.transform.position);
                        World.Tap(at.x, at.y);
                    }
                }
                return GameWorld.Find("go_on") != null;
            }, 60f);
        }

        [Fact]
        public void APressScoresByTheTimingRingAndAMissedButtonScoresNothing()
        {
            StartDancing();
            DanceSceneButtonClick first = NextButton();
            // The expected score of 50 rests on the tap coming 0.8 seconds after the first button
            // appears.
            World.Wait(0.8f);
            Vector3 at = NGUITools.FindCameraForLayer(first.gameObject.layer).WorldToScreenPoint(first.transform.position);
            World.Tap(at.x, at.y);
            Assert.Equal("50", Label("Label - Tallenor - Score"));

            DanceSceneButtonClick second = NextButton(first);
            // Unity's == reports a destroyed object as null, so this waits for the untapped second
            // button to go; the score must stay 50 with no combo shown.
            GameWorld.WaitUntil(() => second == null);
            Assert.Equal("50", Label("Label - Tallenor - Score"));
            Assert.Null(GameWorld.Find("Sprite - Combo"));
            GameWorld.NoExceptions();
        }

        [Fact]
        public void ThePauseMenusMapButtonLeavesARunningDance()
        {
            StartDancing();
            NextButton();
            World.Click("Dance_Pause");
            World.Click("Dance_Map");
            GameWorld.WaitForScene<GameMapSceneManager>();
            GameWorld.NoExceptions();
        }

        [Fact]
        public void APaidPurchaseFromTheLockedDancesMiniStoreStartsTheDance()
        {
            GameWorld.Start(GameSceneId.Dance);
            PlayerPrefs.SetInt("isFristOpenInvitation", 0);
            PsdkBilling.MarkPaid(GamePluginManager.ShareManager.StoreProductBundleIdentifier(GameStoreProductId.Unlock_All));
            GameWorld.WaitUntil(() => GameWorld.Find("Product - Full") != null);
            World.Wait(0.5f);

            World.Click("Product - Full");
            GameWorld.WaitUntil(() => Object.FindObjectsOfType<DanceSceneButtonClick>().Length > 0);
            Assert.Null(GameWorld.Single<GameSceneLockMask>());
            Assert.True(GameData.SharedData.IsSceneAllowEnter(GameSceneId.Dance));
            GameWorld.NoExceptions();
        }

        [Fact]
        public void AWellPlayedDancePassesTwoThousandAndGoOnKeepsThePhoto()
        {
            GameWorld.Start(GameSceneId.Dance);
            int total = PlayTheDance(true);
            Assert.True(total > 2000, "total " + total);

            // Over 2000, Dance_GoOn takes the photo: written where the main controller names it, and the album keeps a copy.
            World.Click("go_on");
            GameWorld.WaitUntil(() => GameWorld.Single<GameUIPopupPhotoContent>() != null);
            Assert.True(System.IO.File.Exists(GameMainController.SharedController.ScreenshotPath));
            World.Click("Share_PhotoAlbum");
            World.Wait(1f);
            Assert.Single(System.IO.Directory.GetFiles(EtceteraAndroid.GalleryFolder));
            GameWorld.NoExceptions();
        }

        [Fact]
        public void BackWhileTheScoreCountsGoesOnAndKeepsTheWin()
        {
            GameWorld.Start(GameSceneId.Dance);
            DanceToTheScoreScreen(true);
            World.Back();
            GameWorld.WaitUntil(() => GameWorld.Single<GameUIPopupPhotoContent>() != null);
            World.Click("Share_Closed");
            GameWorld.WaitForScene<GameMapSceneManager>();
            Assert.True(GameData.SharedData.DanceResult);
            GameWorld.NoExceptions();
        }

        [Fact]
        public void TheScoreScreenKeepsTheHighScore()
        {
            GameWorld.Start(GameSceneId.Dance);
            int total = PlayTheDance(false);
            // Without taps the total stays under 2000; on fresh saved data it becomes the high
            // score, and the four category labels must add up to it.
            Assert.True(total < 2000, "total " + total);
            Assert.Equal(total, PlayerPrefs.GetInt("HighScore"));
            Assert.NotNull(GameWorld.Find("UI - Sprite - NewHigh"));
            Assert.Equal(new[] { "Dance", "DressUp", "MakeUp", "Spa" }.Sum(s => int.Parse(Label("UI - Label - Score" + s))), total);
            World.Click("go_on");
            GameWorld.WaitForScene<GameMapSceneManager>();

            GameWorld.Start(GameSceneId.Dance);
            // Start made a new data folder, and HighScore is then raised to 99999 so the second
            // dance cannot beat it.
            PlayerPrefs.SetInt("HighScore", 99999);
            PlayTheDance(false);
            Assert.Null(GameWorld.Find("UI - Sprite - NewHigh"));
            Assert.Equal(99999, PlayerPrefs.GetInt("HighScore"));
            GameWorld.NoExceptions();
        }
    }
}
