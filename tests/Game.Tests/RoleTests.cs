/*
 * Checks the role scene. A face icon must change the face morph values and mark its button
 * selected. The tap, drag and pinch gesture icons must show, with the drag icon hidden once the
 * bride is dragged and shown again after moving to the map.
 */
using System.Linq;
using RenreRia.DressOrganization;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class RoleTests
    {
        [Fact]
        public void AFaceIconAppliesItsPresetToTheFaceMorphs()
        {
            GameWorld.Start(GameSceneId.Role);
            GameWorld.WaitForScene<GameRoleSceneManager>();

            MegaMorph face = GameWorld.Component<MegaMorph>("face_001");
            // The first 18 morph percentages are captured before the click, and any change among
            // them counts as applied.
            float[] before = Enumerable.Range(0, 18).Select(face.GetPercent).ToArray();
            World.Click("roleface");
            World.Wait(2f);
            // Opening the category must enable the icon list's scroll view before an icon is
            // chosen.
            Assert.True(GameWorld.Component<UIScrollView>("UIPanel_RoleIcon").enabled);
            World.Click("roleface_002");

            Assert.NotEqual(before, Enumerable.Range(0, 18).Select(face.GetPercent).ToArray());
            Assert.True(GameWorld.Find("_roleface_002").GetComponent<GameUIDressIconSpriteButton>().Selected);
            GameWorld.NoExceptions();
        }

        [Fact]
        public void EachSceneShowsTheIconsOfItsGesturesAndDraggingTheBrideHidesTheDragIcon()
        {
            GameWorld.Start(GameSceneId.Role);
            GameWorld.WaitForScene<GameRoleSceneManager>();
            GameObject drag = GameWorld.Find("Icon - Drag");
            Assert.True(GameWorld.Find("Icon - Tap").activeSelf && drag.activeSelf && GameWorld.Find("Icon - Pinch").activeSelf);

            Vector3 at = GameMainController.SharedController.SceneMainCamera.WorldToScreenPoint(GameWorld.Find("doll Root").transform.position);
            // The drag starts 40 pixels above the doll root's screen position and moves 150 pixels
            // to the right.
            World.Drag(at.x, at.y + 40, 150, 0);
            Assert.False(drag.activeSelf);

            World.Click("Common_Map");
            GameWorld.WaitForScene<GameMapSceneManager>();
            // The same drag icon object must be active again once the map is shown.
            Assert.True(drag.activeSelf);
            GameWorld.NoExceptions();
        }
    }
}
