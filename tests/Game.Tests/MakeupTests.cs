using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class MakeupTests
    {
        static bool Painted(Texture2D canvas) => canvas.GetPixels().Any(c => c.a > 0);

        [Fact]
        public void DraggingTheLipstickOntoTheFacePaintsItsLayerAndTheCleanerErasesIt()
        {
            GameWorld.Start(GameSceneId.Makeup);
            GameWorld.WaitForScene<GameMakeUpSceneManager>();
            World.Click("lipstick");
            World.Wait(2f);
            World.Click("lipstick_001");
            World.Wait(1f);

            GameMakeupToolController tool = GameWorld.Single<GameMakeupToolController>();
            Camera uiCamera = NGUITools.FindCameraForLayer(tool.gameObject.layer);
            Transform face = GameWorld.Find("face_001").transform;
            Texture2D lips = (Texture2D)face.GetComponent<SkinnedMeshRenderer>().sharedMaterial.GetTexture("_DetailTex1");
            Vector3 toolAt = uiCamera.WorldToScreenPoint(tool.transform.position);
            Vector3 tipAt = uiCamera.WorldToScreenPoint(tool.transform.TransformPoint(tool.TargetButtonRecord.targetWorkPos));
            Vector3 faceAt = GameMainController.SharedController.SceneMainCamera.WorldToScreenPoint(face.position);
            Assert.False(Painted(lips));

            World.Drag(toolAt.x, toolAt.y, faceAt.x - tipAt.x, faceAt.y - tipAt.y);
            toolAt = uiCamera.WorldToScreenPoint(tool.transform.position);
            World.Drag(toolAt.x, toolAt.y, 6, 6);
            Assert.True(Painted(lips));

            World.Press("__lipstick_cleaner");
            World.Release("__lipstick_cleaner");
            Assert.False(Painted(lips));
            GameWorld.NoExceptions();
        }

        [Fact]
        public void LeavingWritesTheMakeupScore()
        {
            GameWorld.Start(GameSceneId.Makeup);
            GameWorld.WaitForScene<GameMakeUpSceneManager>();
            World.Click("eyelash");
            World.Wait(2f);
            World.Click("eyelash_002");
            World.Wait(1f);
            Assert.True(RenreRia.DressOrganization.TallenorDressController.SharedController.StyleItemIsDressed("eyelash_002"));

            World.Click("Common_Next");
            GameWorld.WaitUntil(() => GameWorld.Logged("tMakeUpScore : 100"));
            GameWorld.WaitUntil(() => GameWorld.Logged("GameMainController: the scene Spa is not part of this program."));
            GameWorld.NoExceptions();
        }
    }
}
