/*
 * Runs the plugin manager's photo album coroutines. Picking from an empty album answers null.
 * Saving the screenshot puts a file of the same name in the gallery folder. Picking again then
 * returns a texture with the saved width.
 */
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
        public void AScreenshotSavedToTheAlbumIsPickedBackAsATextureAndAnEmptyAlbumCancels()
        {
            GameWorld.Start();
            GameWorld.WaitForScene<GameMapSceneManager>();
            GamePluginManager plugins = GamePluginManager.ShareManager;
            bool answered = false;
            TallenorTextureRefData picked = null;
            // The callback also sets answered, so a null answer can be told apart from no answer
            // yet.
            plugins.StartCoroutine(plugins.PhotoAlbumPickImage(Vector2.zero, t => { answered = true; picked = t; }));
            GameWorld.WaitUntil(() => answered, 5f);
            Assert.Null(picked); // an empty album cancels

            string shotPath = GameMainController.SharedController.ScreenshotPath;
            // A 4 by 2 PNG is written as the screenshot so the picked texture's width of 4 can be
            // checked.
            File.WriteAllBytes(shotPath, new Texture2D(4, 2).EncodeToPNG());

            plugins.StartCoroutine(plugins.PhotoAlbumSaveImage(shotPath));
            World.Wait(0.2f);
            Assert.True(File.Exists(Path.Combine(EtceteraAndroid.GalleryFolder, Path.GetFileName(shotPath))));

            plugins.StartCoroutine(plugins.PhotoAlbumPickImage(Vector2.zero, t => picked = t));
            // The picked reference can arrive before its texture is loaded, so the wait also
            // requires IsDownloaded.
            GameWorld.WaitUntil(() => picked != null && picked.IsDownloaded, 5f);
            Assert.Equal(4, picked.UseTexture().width);
            GameWorld.NoExceptions();
        }
    }
}
