/*
 * Takes a watermarked screenshot once on Start, saves it as a PNG and flashes the screen. It then
 * shows a preview popup whose buttons save or share that file, and destroys its own GameObject
 * when the popup closes. The CaptureScreenshot coroutine drives the whole sequence. The button,
 * back and disappear handlers only set flags or start share coroutines, and the coroutine polls
 * mPreviewPopupIsShowing to know when to clean up. mContentIsShareing blocks further button input
 * while one share runs. The main controller's ScreenPopupIsShowing flag is claimed while the popup
 * is up, so only one screen popup shows at a time.
 */
using UnityEngine;
using System.Collections;
using RenreRia.GlobalCommon;

[RequireComponent (typeof (Animation))]
[RequireComponent (typeof (AudioSource))]
[AddComponentMenu("Game/Common/Screenshot Capture")]
public class GameScreenshotCapture : MonoBehaviour
{
	public delegate void OnScreenshotProcessFinished();
	/// <summary>
	/// Invoked once, after the popup is destroyed and just before this object destroys itself.
	/// </summary>
	public OnScreenshotProcessFinished onScreenshotProcessFinished;
	
	public AudioClip captureSound;
	public Texture2D flashTexture;
	public Color flashColor = Color.white;
	/// <summary>
	/// A localization key whose localized value names the watermark resource to load.
	/// </summary>
	public string watermarkTextureName = "texture_photo_watermark_logo";

	private bool mFlashIsShowing;
	
	public GameObject previewPopupObjectPrefab;
	private TallenorUITransitionPlayer mPreviewPopup;
	/// <summary>
	/// Set true when the popup appears. It is cleared by OnPreviewPopupDisappeared, or by OnGUI
	/// once isAppear is set, and either ends the capture coroutine's wait.
	/// </summary>
	public bool mPreviewPopupIsShowing;
	private bool mContentIsShareing;
	/// <summary>
	/// While true, the already captured texture is held in memory and not yet encoded or saved.
	/// </summary>
	public bool delayShotCapture = false;

	private GameMainController mMainController;
	private GamePluginManager mPluginManager;

	bool isAppear = false;

	private bool mNeedSaveToAlbum;

	void Start () 
	{
		mPluginManager = GamePluginManager.ShareManager;
		mMainController = GameMainController.SharedController;
		mNeedSaveToAlbum = false;
		StartCoroutine(CaptureScreenshot());
	}
	
	void OnGUI ()
	{
		// Draws the flash texture, tinted with flashColor, over the whole screen for as long as
		// the flash animation clip runs.
		if (mFlashIsShowing)
		{
			GUI.color = flashColor;
			GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), flashTexture);
		}

		// Once SavePhotoTip has set isAppear, every GUI pass clears the popup flag, so the capture
		// coroutine ends without the popup's own disappear event.
		if (isAppear) {
			mPreviewPopupIsShowing = false;
		}
	}
	
	IEnumerator CaptureScreenshot ()
	{
		// Waits for the current frame to finish rendering before drawing the camera into its own
		// target.
		yield return new WaitForEndOfFrame ();

		// Example: a 2048x1536 screen with ratio 0.5 gives a 1024x768 capture; the int casts drop
		// fractions.
		float ratio = mPluginManager.ScreenshotScaleRatio;
		Texture2D screenshot = CaptureScreen (mMainController.SceneMainCamera, (int)(Screen.width * ratio), (int)(Screen.height * ratio));

		while(delayShotCapture)
		{
			yield return new WaitForEndOfFrame();
		}

		byte[] bytes = screenshot.EncodeToPNG();

		// The picture is written where the log line, the album save and the shares look for it.
		System.IO.File.WriteAllBytes(mMainController.ScreenshotPath, bytes);
		Debug.Log("GameScreenshotCapture->CaptureScreenshot: save screenshot to "+mMainController.ScreenshotPath);

		if (mMainController.MusicIsOn)
		{
			GetComponent<AudioSource>().PlayOneShot(captureSound);
		}

		mFlashIsShowing = true;
		AnimationClip clip = GetComponent<Animation>().GetClip("ScreenshotCapture_Flash");
		GetComponent<Animation>().Play(clip.name);
		yield return new WaitForSeconds(clip.length);
		mFlashIsShowing = false;
		
		// Waits for any other screen popup to close, then claims the shared flag for this one.
		while (mMainController.ScreenPopupIsShowing)
		{
			yield return new WaitForEndOfFrame();
		}
		mMainController.ScreenPopupIsShowing = true;
		
		GameObject previewPopupObj = mMainController.ScreenRootTrans.gameObject.AddChild(previewPopupObjectPrefab);
		mPreviewPopup = previewPopupObj.GetComponent<TallenorUITransitionPlayer>();
		mPreviewPopup.onUIAppeared += OnPreviewPopupAppeared;
		mPreviewPopup.onUIDisappeared += OnPreviewPopupDisappeared;
		
		GameUIPopupPhotoContent previewPhotoContent = mPreviewPopup.GetComponentInChildren<GameUIPopupPhotoContent>();
		previewPhotoContent.TextureContent = screenshot;
		
		UIGrid grid = previewPopupObj.GetComponentInChildren<UIGrid>();
		
		// Facebook shows only when social sharing is available and the build is not
		// GFW-customized; Sina Weibo shows only when both hold, so at most one of the two appears.
		// Hidden buttons are neither counted nor hooked up.
		bool socialAvailable = mPluginManager.IsSocialAvailable;
		bool gfwCustomized = mPluginManager.IsGFWCustomized;
		bool soundOn = mMainController.MusicIsOn;
		int buttonCount = 0;
		GameUISpriteIDButton[] buttons = mPreviewPopup.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach (GameUISpriteIDButton button in buttons)
		{
			switch (button.buttonId)
			{
			case GameButtonId.Share_Facebook:
				if (!socialAvailable || gfwCustomized)
				{
					button.gameObject.SetActive(false);
					continue;
				}
				break;
			case GameButtonId.Share_SinaWeibo:
				if (!socialAvailable || !gfwCustomized)
				{
					button.gameObject.SetActive(false);
					continue;
				}
				break;
			}
			buttonCount++;
			button.onWidgetClicked += OnPreviewPopupButtonClicked;
			button.onWidgetPressed += OnPreviewPopupButtonPressed;

			UIPlaySound buttonSound = button.GetComponent<UIPlaySound>();
			if (buttonSound != null)
			{
				buttonSound.enabled = soundOn;
			}
		}
		
		// Shifts the grid left by half its row so the visible buttons are centred. Example: 4
		// buttons with cellWidth 100 give x = -(4-1)*100/2 = -150.
		if (grid != null)
		{
			Vector3 pos = grid.transform.localPosition;
			pos.x = -(buttonCount - 1) * grid.cellWidth / 2.0f;
			grid.transform.localPosition = pos;
		}
		
		// Enabling the mask collider blocks touches behind the popup while the screen fades to 75%
		// black over 0.3 s.
		mMainController.MainScreenMask.ColliderEnabled = true;
		mMainController.ScreenFadeMask(new Color (0f, 0f, 0f, 0.75f), 0.3f);
		
		mPreviewPopupIsShowing = true;
		mPreviewPopup.Appear();
		while (mPreviewPopupIsShowing)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// Handlers are removed before the popup is destroyed, so neither the popup nor its buttons
		// keep references to this component.
		mPreviewPopup.onUIAppeared -= OnPreviewPopupAppeared;
		mPreviewPopup.onUIDisappeared -= OnPreviewPopupDisappeared;
		
		foreach (GameUISpriteIDButton button in buttons)
		{
			button.onWidgetClicked -= OnPreviewPopupButtonClicked;
			button.onWidgetPressed -= OnPreviewPopupButtonPressed;
		}
		
		// The shared popup flag is released only after the popup is gone, which lets the next
		// waiting popup proceed.
		Destroy(previewPopupObj);
		mMainController.ScreenPopupIsShowing = false;
		
		// Only the in-memory texture is freed; the PNG on disk stays for the album save and the
		// shares, which read ScreenshotPath.
		Destroy(screenshot);

		if (onScreenshotProcessFinished != null) {
			onScreenshotProcessFinished();
		}

		//teardown the capture after called delegate
		Destroy (gameObject);
	}
	
	/// <summary>
	/// Loads tempScreenshot.png from persistentDataPath through WWW and applies the same watermark
	/// blend as CaptureScreen. If the load reports an error, the blank texture created first is
	/// used instead.
	/// </summary>
	private IEnumerator CaptureScreenWP8(Camera pCamera, int pWidth, int pHeight)
	{
		Texture2D ScreenshotTexture = new Texture2D (pWidth, pHeight, TextureFormat.RGB24, false);

		WWW tempWWW = new WWW ("file://" + Application.persistentDataPath + "/tempScreenshot.png");
		yield return tempWWW;

		if (string.IsNullOrEmpty (tempWWW.error)) {
			ScreenshotTexture = tempWWW.texture;
		}

		Texture2D WatermarkTexture = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture2D>(Localization.Get(watermarkTextureName));
		// The watermark is applied only if it is at most half the screenshot in each dimension, so
		// the region read below always fits inside the texture.
		if (WatermarkTexture != null && WatermarkTexture.width * 2 <= ScreenshotTexture.width && WatermarkTexture.height * 2 <= ScreenshotTexture.height)
		{
			int watermarkWidth = WatermarkTexture.width;
			int watermarkHeight = WatermarkTexture.height;
			int watermarkStartWidth = ScreenshotTexture.width - watermarkWidth - ScreenshotTexture.width/64;
			int watermarkStartHeight = ScreenshotTexture.height/64;
			
			Color[] watermarkColor = WatermarkTexture.GetPixels(0, 0, watermarkWidth, watermarkHeight);
			Color[] screenshotColor = ScreenshotTexture.GetPixels(watermarkStartWidth, watermarkStartHeight, watermarkWidth, watermarkHeight);
			
			for (int i = 0; i < screenshotColor.Length; i++)
			{
				float watermarkAlpha = watermarkColor[i].a;
				float screenshotAlpha = 1.0f - watermarkAlpha;
				
				screenshotColor[i].r = watermarkColor[i].r * watermarkAlpha + screenshotColor[i].r * screenshotAlpha;
				screenshotColor[i].g = watermarkColor[i].g * watermarkAlpha + screenshotColor[i].g * screenshotAlpha;
				screenshotColor[i].b = watermarkColor[i].b * watermarkAlpha + screenshotColor[i].b * screenshotAlpha;
				screenshotColor[i].a = watermarkAlpha + screenshotColor[i].a * screenshotAlpha;
			}
			
			ScreenshotTexture.SetPixels(watermarkStartWidth, watermarkStartHeight, watermarkWidth, watermarkHeight, screenshotColor);
		}
		Resources.UnloadAsset (WatermarkTexture);
		
		ScreenshotTexture.Apply();
	}
	
	private Texture2D CaptureScreen (Camera pCamera, int pWidth, int pHeight)
	{
		Texture2D ScreenshotTexture = new Texture2D (pWidth, pHeight, TextureFormat.RGB24, false);
		
		// The camera renders into a temporary target with a 24-bit depth buffer. ReadPixels copies
		// from whichever RenderTexture is active, so that target is made active first.
		RenderTexture renderTexture = new RenderTexture (pWidth, pHeight, 24);
		pCamera.targetTexture = renderTexture;
		pCamera.Render();
		RenderTexture.active = renderTexture;
		ScreenshotTexture.ReadPixels(new Rect (0.0f, 0.0f, pWidth, pHeight), 0, 0);
		// Resetting targetTexture and the active target returns the camera to the screen. The
		// temporary target is then released and destroyed so its GPU memory is not held.
		pCamera.targetTexture = null;
		RenderTexture.active = null;
		renderTexture.Release();
		Destroy (renderTexture);
		
		Texture2D WatermarkTexture = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture2D>(Localization.Get(watermarkTextureName));
		if (WatermarkTexture != null && WatermarkTexture.width * 2 <= ScreenshotTexture.width && WatermarkTexture.height * 2 <= ScreenshotTexture.height)
		{
			int watermarkWidth = WatermarkTexture.width;
			int watermarkHeight = WatermarkTexture.height;
			// The watermark sits at the bottom right, inset by 1/64 of each dimension, since
			// texture pixel coordinates start at the bottom left. Example: a 1024x768 capture and
			// a 200x100 mark give start x = 1024-200-16 = 808 and y = 768/64 = 12.
			int watermarkStartWidth = ScreenshotTexture.width - watermarkWidth - ScreenshotTexture.width/64;
			int watermarkStartHeight = ScreenshotTexture.height/64;
			
			Color[] watermarkColor = WatermarkTexture.GetPixels(0, 0, watermarkWidth, watermarkHeight);
			Color[] screenshotColor = ScreenshotTexture.GetPixels(watermarkStartWidth, watermarkStartHeight, watermarkWidth, watermarkHeight);
			
			// An alpha-over blend per pixel; both arrays cover the same size region in the same
			// order. Example: mark red 1.0 at alpha 0.5 over screenshot red 0.2 gives 1.0*0.5 +
			// 0.2*0.5 = 0.6.
			for (int i = 0; i < screenshotColor.Length; i++)
			{
				float watermarkAlpha = watermarkColor[i].a;
				float screenshotAlpha = 1.0f - watermarkAlpha;
				
				screenshotColor[i].r = watermarkColor[i].r * watermarkAlpha + screenshotColor[i].r * screenshotAlpha;
				screenshotColor[i].g = watermarkColor[i].g * watermarkAlpha + screenshotColor[i].g * screenshotAlpha;
				screenshotColor[i].b = watermarkColor[i].b * watermarkAlpha + screenshotColor[i].b * screenshotAlpha;
				screenshotColor[i].a = watermarkAlpha + screenshotColor[i].a * screenshotAlpha;
			}
			
			ScreenshotTexture.SetPixels(watermarkStartWidth, watermarkStartHeight, watermarkWidth, watermarkHeight, screenshotColor);
		}
		// The watermark asset is unloaded once its pixels are copied; Apply then uploads the
		// edited pixels to the GPU.
		Resources.UnloadAsset (WatermarkTexture);
		
		ScreenshotTexture.Apply();
		
		return ScreenshotTexture;
	}

	void OnPreviewPopupAppeared (TallenorUITransitionPlayer pPanel)
	{
	}

	void OnPreviewPopupDisappeared (TallenorUITransitionPlayer pPanel)
	{
		// The album save runs as a coroutine on the plugin manager, so it keeps going after this
		// GameObject is destroyed at the end of CaptureScreenshot.
		if (IsSaveToAlbum) {
			mPluginManager.IsSavingToAlbum = true;
			mPluginManager.StartCoroutine (mPluginManager.PhotoAlbumSaveImage ( mMainController.ScreenshotPath));
		}
		mPreviewPopupIsShowing = false;
	}

	/// <summary>
	/// Set from outside; read when the popup disappears to decide whether the PNG is also saved to
	/// the album.
	/// </summary>
	public bool IsSaveToAlbum {
		get {
			return mNeedSaveToAlbum;
		}
		set {
			mNeedSaveToAlbum = value;
		}
	}

	/// <summary>
	/// Clicks are ignored unless the popup is up and no share is running. The close button goes
	/// through the same path as a click outside the popup.
	/// </summary>
	private void OnPreviewPopupButtonClicked (TallenorUIWidget<TallenorUISpriteButtonData> pItem)
	{
		if (!mPreviewPopupIsShowing)
		{
			return;
		}
		
		if (mContentIsShareing)
		{
			return;
		}
		
		GameUISpriteIDButton button = (GameUISpriteIDButton)pItem;
		if (button.buttonId == GameButtonId.Share_Closed)
		{
			OnPopupOutsideClicked();
		}
		else
		{
			StartCoroutine(ShareContentByButton(button.buttonId));
		}
	}
	
	/// <summary>
	/// The pressed look follows the finger only under the same guards, so buttons stop reacting
	/// visually during a share.
	/// </summary>
	private void OnPreviewPopupButtonPressed (TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown)
	{
		if (!mPreviewPopupIsShowing)
		{
			return;
		}
		
		if (mContentIsShareing)
		{
			return;
		}
		
		pItem.Pressed = pIsDown;
	}
	
	/// <summary>
	/// Starts the popup's disappear transition. Its onUIDisappeared event then runs
	/// OnPreviewPopupDisappeared, which ends the capture coroutine's wait.
	/// </summary>
	private void OnPopupOutsideClicked ()
	{
		if (!mPreviewPopupIsShowing)
		{
			return;
		}
		
		if (mContentIsShareing)
		{
			return;
		}
		
		mPreviewPopup.Disappear();
		mMainController.MainScreenMask.ColliderEnabled = false;
		mMainController.ScreenFadeMask(Color.clear, 0.3f);
	}
	
	IEnumerator ShareContentByButton (GameButtonId pButtonId)
	{
		// The flag stays set until the chosen share coroutine finishes, which blocks other buttons
		// and routes the back key to cancellation. Button ids with no case just clear it again.
		mContentIsShareing = true;

		switch (pButtonId)
		{
		case GameButtonId.Share_PhotoAlbum:
			yield return StartCoroutine (mPluginManager.PhotoAlbumSaveImage (mMainController.ScreenshotPath));
			break;
		case GameButtonId.Share_Mail:
		case GameButtonId.Share_Contest:
		case GameButtonId.Share_Facebook:
		case GameButtonId.Share_SinaWeibo:
			yield return StartCoroutine(VerifyParentalGateAndShareContentByButton(pButtonId));
			break;
		}
		
		mContentIsShareing = false;
	}
	
	IEnumerator VerifyParentalGateAndShareContentByButton (GameButtonId pButtonId)
	{
		// With the gate disabled, the share proceeds at once. Otherwise the gate's callback
		// decides, and a failed check shares nothing.
		bool isVerifyed = !GamePluginManager.ShareManager.IsParentalGateEnabled;
		if (!isVerifyed)
		{
			yield return StartCoroutine(GamePluginManager.ShareManager.ShowParentalGate((bool pIsverified) => 
			                                                                           { 
				isVerifyed = pIsverified;
			}));
		}
		
		if (isVerifyed)
		{
			string shareContent = null;
			switch (pButtonId)
			{
			case GameButtonId.Share_Mail:
				shareContent = Localization.Get("txt_share_mail_content");
				// The mail body is the localized text, a space, the app hyperlink and <br>, or
				// empty when the text is missing. The contest mail goes to a localized address,
				// and Facebook and Weibo append the app link instead.
				yield return StartCoroutine(mPluginManager.ShareContentByMail (mMainController.ScreenshotPath, Localization.Get("txt_share_mail_title"), (!string.IsNullOrEmpty(shareContent) ? shareContent + " " + mPluginManager.AppHyperlink + "<br>" : string.Empty), true, null));
				break;
			case GameButtonId.Share_Contest:
				shareContent = Localization.Get("txt_share_contest_content");
				yield return StartCoroutine(mPluginManager.ShareContentByMail (mMainController.ScreenshotPath, Localization.Get("txt_share_contest_title"), (!string.IsNullOrEmpty(shareContent) ? shareContent : string.Empty), true, Localization.Get("txt_share_contest_toaddress")));
				break;
			case GameButtonId.Share_Facebook:
				shareContent = Localization.Get("txt_share_facebook_content");
				yield return StartCoroutine(mPluginManager.ShareContentByFacebook (mMainController.ScreenshotPath, Localization.Get("txt_share_facebook_title"), (!string.IsNullOrEmpty(shareContent) ? shareContent + " " + mPluginManager.AppLink : string.Empty)));
				break;
			case GameButtonId.Share_SinaWeibo:
				shareContent = Localization.Get("txt_share_sinaweibo_content");
				yield return StartCoroutine(mPluginManager.ShareContentBySinaWeibo (mMainController.ScreenshotPath, Localization.Get("txt_share_sinaweibo_title"), (!string.IsNullOrEmpty(shareContent) ? shareContent + " " + mPluginManager.AppLink : string.Empty)));
				break;
			}
		}
	}

	public void ProcessBackEvent()
	{
		// Back during a share asks the plugin to cancel it; otherwise it closes the popup, which
		// does nothing if the popup is not showing.
		if (mContentIsShareing)
		{
			mPluginManager.ShareContentCancelledByUser();
		}
		else
		{
			OnPopupOutsideClicked();
		}
	}

	/// <summary>
	/// After 1.5 s it sets isAppear, which makes OnGUI keep clearing mPreviewPopupIsShowing.
	/// </summary>
	private IEnumerator SavePhotoTip ()
	{
		yield return new WaitForSeconds (1.5f);

		isAppear = true;
		
	}
}
