/*
 * Exercises the makeup scene by clicking category and item buttons and dragging the makeup tool
 * across the bride's face. The tests then check the face's paint texture, the dressed items, or
 * the score handed on to the dance scene. Paint is detected by scanning the lips detail texture
 * for any pixel with alpha above zero. The tool drag projects positions through two cameras: the
 * UI camera for the tool and the scene camera for the face.
 */
using System.Linq;
using RenreRia.DressOrganization;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class MakeupTests
    {
        /// <summary>
        /// Returns true as soon as one pixel has alpha above zero, so a fully transparent texture
        /// counts as unpainted.
        /// </summary>
        static bool Painted(Texture2D canvas) => canvas.GetPixels().Any(c => c.a > 0);

        /// <summary>
        /// The two-second wait gives the category's icon list time to open before the item is
        /// clicked, and the one-second wait lets the item apply.
        /// </summary>
        static void Choose(string pCategory, string pItem)
        {
            World.Click(pCategory);
            World.Wait(2f);
            World.Click(pItem);
            World.Wait(1f);
        }

        /// <summary>Drags the makeup tool so that its tip crosses the face.</summary>
        static void DragToolOverTheFace()
        {
            GameMakeupToolController tool = GameWorld.Single<GameMakeupToolController>();
            Camera uiCamera = NGUITools.FindCameraForLayer(tool.gameObject.layer);
            Vector3 toolAt = uiCamera.WorldToScreenPoint(tool.transform.position);
            // targetWorkPos is in the tool's local space, so TransformPoint moves it into world
            // space before the UI camera projects it.
            Vector3 tipAt = uiCamera.WorldToScreenPoint(tool.transform.TransformPoint(tool.TargetButtonRecord.targetWorkPos));
            Vector3 faceAt = GameMainController.SharedController.SceneMainCamera.WorldToScreenPoint(GameWorld.Find("face_001").transform.position);
            // The drag delta is the face minus the tip, so the tip lands on the face. For example,
            // a tip at (300, 200) and a face at (500, 260) give a drag of (200, 60) that starts
            // from the tool itself.
            World.Drag(toolAt.x, toolAt.y, faceAt.x - tipAt.x, faceAt.y - tipAt.y);
            // The tool has moved, so its position is projected again before a short 6 by 6 pixel
            // drag rubs the tip over the face.
            toolAt = uiCamera.WorldToScreenPoint(tool.transform.position);
            World.Drag(toolAt.x, toolAt.y, 6, 6);
        }

        [Fact]
        public void FromTheMapTheLipstickPaintsTheFaceAgainAfterTheCleanerAndTheEyelashComesOff()
        {
            GameWorld.Start();
            GameWorld.WaitForScene<GameMapSceneManager>();
            World.Click("Map_Makeup");
            GameWorld.WaitForScene<GameMakeUpSceneManager>();
            // The lip paint goes into the face material's _DetailTex1. The same texture reference
            // is read again after each step.
            Texture2D lips = (Texture2D)GameWorld.Find("face_001").GetComponent<SkinnedMeshRenderer>().sharedMaterial.GetTexture("_DetailTex1");
            Choose("lipstick", "lipstick_001");
            Assert.False(Painted(lips));

            DragToolOverTheFace();
            Assert.True(Painted(lips));

            // The cleaner is pressed and released as two steps, after which the lip texture must
            // be fully transparent again.
            World.Press("__lipstick_cleaner");
            World.Release("__lipstick_cleaner");
            Assert.False(Painted(lips));
            // The lipstick is clicked again after cleaning so the tool can paint anew.
            World.Click("lipstick_001");
            World.Wait(1f);
            DragToolOverTheFace();
            Assert.True(Painted(lips));

            Choose("eyelash", "_eyelash_001");
            World.Wait(1f);
            // The icon is named "_eyelash_001", while the object dressed on the face is
            // "eyelash_001".
            Assert.NotNull(GameWorld.Find("eyelash_001"));
            GameWorld.NoExceptions();
        }

        [Fact]
        public void APaintingTakenOffIsNotPutBackOnTheNextVisit()
        {
            GameWorld.Start(GameSceneId.Makeup);
            GameWorld.WaitForScene<GameMakeUpSceneManager>();
            Choose("painting", "painting_001");
            Assert.True(TallenorDressController.SharedController.StyleItemIsDressed("painting_001"));
            // Clicking the underscore-prefixed button of the dressed painting takes it off.
            World.Click("_painting_001");
            World.Wait(1f);
            Assert.False(TallenorDressController.SharedController.StyleItemIsDressed("painting_001"));

            World.Click("Common_Map");
            GameWorld.WaitForScene<GameMapSceneManager>();
            World.Click("Map_Makeup");
            GameWorld.WaitForScene<GameMakeUpSceneManager>();
            // Going to the map and back must not restore the painting that was removed before
            // leaving.
            Assert.False(TallenorDressController.SharedController.StyleItemIsDressed("painting_001"));
            GameWorld.NoExceptions();
        }

        [Fact]
        public void TheMakeupScoreReachesTheDanceScoreScreen()
        {
            GameWorld.Start(GameSceneId.Makeup);
            GameWorld.WaitForScene<GameMakeUpSceneManager>();
            Choose("eyebrow", "eyebrow_002");
            Choose("eyelash", "eyelash_002");
            Choose("eyecolor", "eyecolor_002");
            Choose("lipstick", "lipstick_001");
            DragToolOverTheFace();
            World.Click("Common_Next");
            // The makeup score of 400 is read from the log after Common_Next, before the switch to
            // the dance is forced.
            GameWorld.WaitUntil(() => GameWorld.Logged("tMakeUpScore : 400"));
            // Spa and the scenes after it are not part of this program: the dance comes next.
            GameMainController.SharedController.WillSwitchNextScene(GameSceneId.Dance);

            DanceTests.PlayTheDance(false);
            // The dance score screen's makeup label must show the same 400 that the makeup scene
            // logged.
            Assert.Equal("400", DanceTests.Label("UI - Label - ScoreMakeUp"));
            GameWorld.NoExceptions();
        }
    }
}
