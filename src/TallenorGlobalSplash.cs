/*
 * Fills the screen with a background texture and then loads scene 1. When the platform setting is
 * GooglePlay, it first waits for the expansion download coroutine and quits the application if
 * that reports failure. InitUI keeps the texture on mBgUiTexture so that OnDestroy can detach it
 * and unload it.
 */
using UnityEngine;
using System.Collections;
using RenreRia.GlobalCommon;

public class TallenorGlobalSplash : MonoBehaviour
{
    private UITexture mBgUiTexture;

    public string bgResourceName = "texture_fade_white";
    public string videoPath = "videos/splash.mp4";

    private void Start()
    {
        InitUI();

        StartCoroutine(ShowSplash());
    }

    private void OnDestroy()
    {
        CleanUI();
    }

    private IEnumerator ShowSplash()
    {
        if (TallenorPlatformSpecialSettings.Platform == TallenorPlatform.GooglePlay)
        {
            // result stays false unless the callback sets it to true, so a download that ends
            // without calling back also quits.
            bool result = false;
            yield return StartCoroutine(TallenorPlatformSpecialSettings.DownloadExpansion(pResult =>
            {
                result = pResult;
            }));
            if (!result)
            {
                Application.Quit();
                yield break;
            }
        }
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
    }

    private void InitUI()
    {
        mBgUiTexture = GetComponentInChildren<UITexture>();
        if (mBgUiTexture == null)
            return;

        mBgUiTexture.width = Screen.width;
        mBgUiTexture.height = Screen.height;

        mBgUiTexture.transform.localScale = Vector3.one;

        var tTexture = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture2D>(bgResourceName);
        if (tTexture == null)
            return;

        mBgUiTexture.mainTexture = tTexture;

        // Crops instead of stretching: uvRect shows a centred band of the texture that has the
        // screen's aspect ratio. For example, a 2:1 screen with a 1.5:1 texture gives tValue 0.75,
        // which shows the full width and the rows from 0.125 to 0.875.
        var tScreenAspectRatio = Mathf.Abs(mBgUiTexture.width / (float)mBgUiTexture.height);
        var tTextureAspectRatio = tTexture.width / (float)tTexture.height;
        if (tScreenAspectRatio > tTextureAspectRatio)
        {
            var tValue = tTextureAspectRatio / tScreenAspectRatio;
            mBgUiTexture.uvRect = new Rect(0, (1 - tValue) / 2, 1, tValue);
        }
        else
        {
            var tValue = tScreenAspectRatio / tTextureAspectRatio;
            mBgUiTexture.uvRect = new Rect((1 - tValue) / 2, 0, tValue, 1);
        }
    }

    private void CleanUI()
    {
        if (mBgUiTexture == null)
            return;

        var tTexture = mBgUiTexture.mainTexture;
        mBgUiTexture.mainTexture = null;

        Resources.UnloadAsset(tTexture);
    }
}
