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
            GameWorld.Start();
            GameWorld.WaitForScene<GameMapSceneManager>();
            GameData.SharedData.NewInviation = true;
            GameWorld.WaitUntil(() => GameWorld.Find("Invitation_Close") != null);
            Assert.NotNull(GameWorld.Find(PopupMessageTypes.msg_FirstInvitation.ToString()));
            World.Wait(0.5f);

            World.Click("Invitation_Close");
            GameWorld.WaitUntil(() => GameWorld.Find("Invitation_Close") == null);
            World.Wait(0.5f);

            Assert.Equal(1, GameData.SharedData.InvitationRemainingTimes);
            Assert.False(GameData.SharedData.isFristOpenInvitation);
            Assert.True(GameData.SharedData.IsSceneAllowEnter(GameSceneId.GroomDress));
            Assert.StartsWith("00:59:", GameWorld.Find("CardPosition").GetComponentInChildren<UILabel>().text);
            Assert.False(GameMainController.SharedController.MainScreenMask.ColliderEnabled);
            GameWorld.NoExceptions();
        }

        [Fact]
        public void TappingTheBirdOpensTheInvitationThatGoesToItsScene()
        {
            GameWorld.Start();
            PlayerPrefs.SetInt("isFristOpenInvitation", 0);
            GameWorld.WaitForScene<GameMapSceneManager>();
            GameData.SharedData.NewInviation = true;
            GameWorld.WaitUntil(() => GameWorld.Find("Prompt Hand") != null);
            GameWorld.WaitUntil(() => GameMailController.ShareController.PlayStatus == GameMailController.BirdStatus.Standing);

            Transform bird = GameWorld.Find("Bird Body").transform;
            Vector3 at = NGUITools.FindCameraForLayer(bird.gameObject.layer).WorldToScreenPoint(bird.position);
            World.Tap(at.x, at.y);
            GameWorld.WaitUntil(() => GameWorld.Find("Invitation_Go") != null);
            Assert.Null(GameWorld.Find("Prompt Hand"));
            World.Wait(0.5f);

            World.Click("Invitation_Go");
            GameWorld.WaitUntil(() => GameWorld.Logged("GameMainController: next scene GroomDress"));
            Assert.Equal(1, GameData.SharedData.InvitationRemainingTimes);
            GameWorld.NoExceptions();
        }
    }
}
