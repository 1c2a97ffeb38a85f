/*
 * Drives the running game through its map scene to check the invitation popups. Each test starts
 * the game, waits for the map and sets the new-invitation flag on the shared data. It then either
 * waits for the popup to appear or taps the bird to open it. Afterwards the shared data is read
 * back for the remaining count, the first-open flag and which scenes may be entered. Each test
 * ends by checking that no exceptions were logged.
 */
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class InvitationTests
    {
        [Fact]
        public void TheFirstInvitationOpensByItselfAndClosingItCountsIt()
        {
            // The first-open preference is left as the game starts it, so setting NewInviation is
            // expected to open the first-invitation popup without a tap.
            GameWorld.Start();
            GameWorld.WaitForScene<GameMapSceneManager>();
            GameData.SharedData.NewInviation = true;
            GameWorld.WaitUntil(() => GameWorld.Find("Invitation_Close") != null);
            Assert.NotNull(GameWorld.Find(PopupMessageTypes.msg_FirstInvitation.ToString()));
            // The half-second waits let the popup's open and close transitions settle before the
            // next click or assertion.
            World.Wait(0.5f);

            World.Click("Invitation_Close");
            GameWorld.WaitUntil(() => GameWorld.Find("Invitation_Close") == null);
            World.Wait(0.5f);

            Assert.Equal(1, GameData.SharedData.InvitationRemainingTimes);
            Assert.False(GameData.SharedData.isFristOpenInvitation);
            Assert.True(GameData.SharedData.IsSceneAllowEnter(GameSceneId.GroomDress));
            // A card label starting with "00:59:" shows that closing the first invitation started
            // a countdown just under one hour.
            Assert.StartsWith("00:59:", GameWorld.Find("CardPosition").GetComponentInChildren<UILabel>().text);
            // Once the popup is gone, the main screen mask's collider must be off again so the map
            // takes input.
            Assert.False(GameMainController.SharedController.MainScreenMask.ColliderEnabled);
            GameWorld.NoExceptions();
        }

        static void TapTheBirdWhenItStands()
        {
            // The controller may not exist yet, hence the null check, and the tap waits for the
            // Standing status so it lands on a bird that is not moving.
            GameWorld.WaitUntil(() => GameMailController.ShareController != null && GameMailController.ShareController.PlayStatus == GameMailController.BirdStatus.Standing);
            Transform bird = GameWorld.Find("Bird Body").transform;
            // The bird is drawn by the NGUI camera for its layer, so that camera turns its world
            // position into the screen point to tap.
            Vector3 at = NGUITools.FindCameraForLayer(bird.gameObject.layer).WorldToScreenPoint(bird.position);
            World.Tap(at.x, at.y);
            GameWorld.WaitUntil(() => GameWorld.Find("Invitation_Close") != null);
            World.Wait(0.5f);
        }

        [Fact]
        public void TheBirdComesForEachMessageOfAVisitAndTheFinishedNoticeGrantsNoTime()
        {
            GameWorld.Start();
            // Setting this preference to 0 before the map loads makes the popup arrive through the
            // bird instead of opening by itself.
            PlayerPrefs.SetInt("isFristOpenInvitation", 0);
            GameWorld.WaitForScene<GameMapSceneManager>();
            GameData.SharedData.NewInviation = true;
            TapTheBirdWhenItStands();
            Assert.NotNull(GameWorld.Find(PopupMessageTypes.msg_NewInviation.ToString()));
            World.Click("Invitation_Close");
            GameWorld.WaitUntil(() => GameWorld.Find("Invitation_Close") == null);
            Assert.True(GameData.SharedData.IsSceneAllowEnter(GameSceneId.GroomDress));

            // The hour runs out while the map is open.
            PlayerPrefs.SetString("GroomDressUnlockEndTicks", System.DateTime.UtcNow.Ticks.ToString());
            TapTheBirdWhenItStands();
            Assert.NotNull(GameWorld.Find(PopupMessageTypes.msg_FinishedInviation.ToString()));
            World.Click("Invitation_Close");
            GameWorld.WaitUntil(() => GameWorld.Find("Invitation_Close") == null);
            World.Wait(1f);

            // The count is still 1 and the unlock time is zero, so the finished notice added no
            // time and GroomDress is closed again.
            Assert.Equal(1, GameData.SharedData.InvitationRemainingTimes);
            Assert.Equal(System.TimeSpan.Zero, GameData.SharedData.UnlockRemainingTimespan);
            Assert.False(GameData.SharedData.IsSceneAllowEnter(GameSceneId.GroomDress));
            GameWorld.NoExceptions();
        }

        [Fact]
        public void TappingTheBirdOpensTheInvitationThatGoesToItsScene()
        {
            GameWorld.Start();
            PlayerPrefs.SetInt("isFristOpenInvitation", 0);
            GameWorld.WaitForScene<GameMapSceneManager>();
            GameData.SharedData.NewInviation = true;
            // The prompt hand must be showing before the bird is tapped, and the tap must remove
            // it.
            GameWorld.WaitUntil(() => GameWorld.Find("Prompt Hand") != null);
            TapTheBirdWhenItStands();
            Assert.Null(GameWorld.Find("Prompt Hand"));

            World.Click("Invitation_Go");
            // The scene switch is detected through the controller's log line rather than by
            // waiting for a scene manager.
            GameWorld.WaitUntil(() => GameWorld.Logged("GameMainController: next scene GroomDress"));
            Assert.Equal(1, GameData.SharedData.InvitationRemainingTimes);
            GameWorld.NoExceptions();
        }
    }
}
