using System.IO;
using RenreRia.GlobalCommon;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class PlatformTests
    {
        [Fact]
        public void AScreenshotSavedToTheAlbumIsPickedBackAsATexture()
        {
            GameWorld.Start();
            GameWorld.WaitForScene<GameMapSceneManager>();
            GamePluginManager plugins = GamePluginManager.ShareManager;
            string shotPath = GameMainController.SharedController.ScreenshotPath;
            File.WriteAllBytes(shotPath, new Texture2D(4, 2).EncodeToPNG());

            plugins.StartCoroutine(plugins.PhotoAlbumSaveImage(shotPath));
            World.Wait(0.2f);
            Assert.True(File.Exists(Path.Combine(EtceteraAndroid.GalleryFolder, Path.GetFileName(shotPath))));

            TallenorTextureRefData picked = null;
            plugins.StartCoroutine(plugins.PhotoAlbumPickImage(Vector2.zero, t => picked = t));
            GameWorld.WaitUntil(() => picked != null && picked.IsDownloaded, 5f);
            Assert.Equal(4, picked.UseTexture().width);
            GameWorld.NoExceptions();
        }
    }
}
