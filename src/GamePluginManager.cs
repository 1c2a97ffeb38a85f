/*
 * Bridges the game to native mobile services through one long-lived Unity component: in-app
 * billing through IPsdkBilling, share callbacks, native alerts and toasts, saving to and picking
 * from the gallery, and choosing the Localization language. ShareManager creates the instance
 * lazily and fills its store links, product ids and camera names; Init must then run once to set
 * the language, subscribe to billing events and count the session. Most operations are coroutines
 * that reset the shared mProcessResult to None, start a native action, wait frame by frame until
 * an event handler writes a final result, and then show a localized alert. On platforms other than
 * the device targets they fake a result after about one second. These coroutines share
 * mProcessResult, mProcessResultInfo and the alert fields, so a result written for one is seen by
 * any other coroutine that is waiting at the same time.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using TabTale;
using TabTale.Plugins.PSDK;
using RenreRia.GlobalCommon;

public class GamePluginManager : MonoBehaviour
{
    //
    private Rect mIndicatorMaskArea = new Rect(0, 0, 0, 0);
    /// <summary>
    /// Text drawn under the centre of the screen while the indicator shows. StartActivityIndicator
    /// sets it, StopActivityIndicator empties it, and an empty value makes OnGUI skip the label.
    /// </summary>
    public string indicatorText = string.Empty;
    public Texture2D indicatorMaskTexture = null;
    //
    private int mIndicatorTextSize = 16;
    /// <summary>
    /// Label rectangle spanning the full width. It starts one font size below the vertical centre
    /// and is two font sizes tall, so the text sits just under the middle of the screen.
    /// </summary>
    private Rect mIndicatorTextArea = new Rect(0, 0, 0, 0);
    /// <summary>
    /// Rebuilt on every OnGUI pass from the current label skin, with centred alignment and
    /// mIndicatorTextSize.
    /// </summary>
    private GUIStyle mIndicatorTextGuiStyle = null;
    //
    private string mForeWebCamDeviceName = null;
    private string mBackWebCamDeviceName = null;
    //
    public const string PERMISSION_READ_EXTERNAL_STORAGE = "android.permission.READ_EXTERNAL_STORAGE";
    public const string PERMISSION_WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";
    public const string PERMISSION_CAMERA = "android.permission.CAMERA";

    //
    private GameLanguage mLanguage = GameLanguage.English;

    //
    private string mAppBundleIdentifier = null;
    private string mAppLinkUrl = null;
    private string mAppContestLinkUrl = null;
    private string mAppMoreGamesLinkUrl = null;
    private string mAppLikeFacebookAppUrl = null;
    private string mAppLikeFacebookWebUrl = null;
    /// <summary>
    /// Store product ids, built by InitAppSettings as the bundle id plus "_" plus a suffix.
    /// StoreProductBundleIdentifier indexes this array by the integer value of GameStoreProductId,
    /// so the position of each entry decides which enum value maps to which id.
    /// </summary>
    private string[] mAppStoreProductBundleIdentifiers = null;
    private string mFlurryApiKey = null;
    private string mAppsFlyerApiKey = null;
    /// <summary>
    /// Becomes true only when billing initialization reports NO_ERROR. While it is false,
    /// StoreKitPurchaseProduct fails at once without calling the billing service.
    /// </summary>
    private bool mIsIAPSupported = false;
    /// <summary>
    /// Chooses which store link, product ids and more-games link InitAppSettings builds.
    /// IsAppStoreUrlLinkForceOutSide also exposes it for WebViewShowMoreGames.
    /// </summary>
    private bool mIsAmazonAppStore = false;

    //
    private static GamePluginManager mSharedManager = null;
    /// <summary>
    /// Static, so Init does its work only once per process, even if the instance is recreated.
    /// </summary>
    private static bool mInitialized = false;

    //
    private enum ProcessResult
    {
        None = 0,
        ProcessSucceed,
        ProcessFailed,
        ProcessCancelled,
    }
    /// <summary>
    /// Cycles from 0 to 19 and is appended to the name of each picked picture. After 19 the next
    /// pick uses 0 again, so names repeat every 20 picks.
    /// </summary>
    private int mLastAlbumImageId = 0;
    /// <summary>
    /// Shared by sharing, purchasing, gallery, parental-gate and product-info coroutines. Each
    /// resets it to None before starting and reads it after its wait ends.
    /// </summary>
    private ProcessResult mProcessResult = ProcessResult.None;
    /// <summary>
    /// Error text from a failed share. The failure alerts append it after a line break, and it is
    /// reset to empty at the start of each operation.
    /// </summary>
    private string mProcessResultInfo = null;

    //
    private bool mIsSavingToAlbum = false;
    /// <summary>
    /// Path that the album chooser reported. PhotoAlbumPickImage clears it to null before each
    /// pick.
    /// </summary>
    private string mPickedImagePath = null;

    //
    private bool mAlertViewIsShowing = false;
    /// <summary>
    /// Title of the button clicked in the last AlertViewShow alert, or null when the alert was
    /// cancelled.
    /// </summary>
    private string mAlertViewClickedButtonTitle = null;

    //
    private static string mAppPublicKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
    /// <summary>
    /// Obtained in onPsdkReady and null before that event. Every billing call made on a device
    /// depends on that event having fired.
    /// </summary>
    private IPsdkBilling _psdkBilling;

    //
    private bool mIndicatorIsShowing = false;
	/// <summary>
	/// Product id of the purchase in progress. StoreKitPurchaseProduct sets it and clears it when
	/// the purchase ends. onPurchased ignores results while it is null and treats a success as
	/// valid only when the ids match.
	/// </summary>
	private string mCurrentPurchaseItem;
	/// <summary>
	/// Filled by InitPermissionFlagMapping. Read and write storage share flag 2, and the camera has
	/// flag 1.
	/// </summary>
	private Dictionary<string, int> mPermissionFlagsMapping;
    /// <summary>
    /// Set once updateRestoreData has waited for the dress controller after a successful restore.
    /// </summary>
    private bool mIsRestoreSucceed = false;
    
	/// <summary>
	/// AddComponent runs Awake before ShareManager assigns mSharedManager, so the instance that
	/// ShareManager creates sees null here and survives. Any component whose Awake runs after that
	/// assignment destroys its whole GameObject.
	/// </summary>
	void Awake()
    {
        if (mSharedManager != null)
        {
            Object.Destroy(this.gameObject);
            return;
        }
        else
        {
            // Keeps the manager alive across scene loads, so its coroutines and event
            // subscriptions continue after a scene change.
            Object.DontDestroyOnLoad(this);
            Debug.Log("Application.streamingAssetsPath: " + Application.streamingAssetsPath);
         }
    }

    /// <summary>
    /// Prepares the indicator overlay for the current screen size, then starts text-to-speech and
    /// sets the native dialog theme on Android versions that parse as 4 or higher.
    /// </summary>
    void Start()
    {

        // The cast gives null when the resource is missing or is not a Texture2D, and OnGUI then
        // draws the label without the dark mask.
        indicatorMaskTexture = Resources.Load(TallenorGlobalDefs.ResourceName_TextureWhite, typeof(Texture2D)) as Texture2D;

		mIndicatorMaskArea.Set(0, 0, Screen.width, Screen.height);

		// Integer division, so any screen shorter than 640 pixels gives 0 and is raised to the
		// minimum factor of 1 below.
		mIndicatorTextSize = Screen.height/640;
		if(mIndicatorTextSize < 1)
		{
			mIndicatorTextSize = 1;
		}
		mIndicatorTextSize=16*mIndicatorTextSize;
		mIndicatorTextArea.Set(0,(Screen.height)/2+mIndicatorTextSize,Screen.width,mIndicatorTextSize*2);

		Debug.LogWarning("SystemInfo.operatingSystem is:"+SystemInfo.operatingSystem);
		int androidReleaseNum = 0;
		// The major version after "Android OS " is parsed, e.g. "Android OS 9 / API-28" gives 9
		// and "Android OS 10 / API-29" gives 10. If parsing fails the number stays 0, and TTS and
		// the dialog theme are skipped.
		string androidReleaseVersion = SystemInfo.operatingSystem.Replace ("Android OS ", string.Empty);
		int.TryParse (androidReleaseVersion.Split ('.', ' ')[0], out androidReleaseNum);
		// A non-Android system string leaves androidReleaseNum at 0, so these native calls run
		// only on a parsed Android 4 or later.
		if(androidReleaseNum >= 4)
		{
			EtceteraAndroid.initTTS();
			EtceteraAndroid.setAlertDialogTheme(2);
		}
    }

    void OnApplicationPause(bool paused)
    {
    }

    /// <summary>
    /// Draws the overlay only while mIndicatorIsShowing is set, on top of the native spinner that
    /// Handheld shows at the same time.
    /// </summary>
    void OnGUI()
    {
        if (mIndicatorIsShowing)
        {
            if (indicatorMaskTexture != null)
            {
                // The half-transparent black colour tints the white texture. GUI.color is reset to
                // white afterwards so that the label and any later GUI drawing are not tinted.
                GUI.color = new Color(0, 0, 0, 0.5f);
                GUI.DrawTexture(mIndicatorMaskArea, indicatorMaskTexture);
                GUI.color = Color.white;
            }

            if (!string.IsNullOrEmpty(indicatorText))
            {
                mIndicatorTextGuiStyle = new GUIStyle(GUI.skin.label);
                mIndicatorTextGuiStyle.alignment = TextAnchor.MiddleCenter;
				mIndicatorTextGuiStyle.fontSize = mIndicatorTextSize;
                GUI.Label(mIndicatorTextArea, indicatorText, mIndicatorTextGuiStyle);
            }
        }
    }

    //
    public static GamePluginManager ShareManager
    {
        // Creates the GameObject and component on first access and runs InitAppSettings before
        // returning. This means the store ids, links and camera names are filled before any caller
        // can use the instance. Init is still a separate call.
        get
        {
            if (mSharedManager == null)
            {
                GameObject go = new GameObject("Main Plugin Manager");
                mSharedManager = go.AddComponent<GamePluginManager>();
                mSharedManager.InitAppSettings();
            }

            return mSharedManager;
        }
    }

    public GameLanguage Language
    {
        get
        {
            return mLanguage;
        }
    }

    public bool IsParentalGateEnabled
    {
        get
        {
            // never show parental gate
			return false;
        }
    }

    /// <summary>
    /// InitAppSettings sets a non-empty more-games link in both store branches, so this is true for
    /// any instance created through ShareManager.
    /// </summary>
    public bool IsMoreGameEnabled
    {
        get
        {
            return !string.IsNullOrEmpty(mAppMoreGamesLinkUrl);
        }
    }

    public bool IsPromotionEnabled
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Passed as the second argument of OpenUrl by WebViewShowMoreGames, so it follows the store
    /// choice made in InitAppSettings.
    /// </summary>
    public bool IsAppStoreUrlLinkForceOutSide
    {
        get
        {
            return mIsAmazonAppStore;
        }
    }

    public bool IsGFWCustomized
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Returns true for either carrier or local-area reachability. Only NotReachable gives false.
    /// </summary>
    public bool IsInternetON()
    {
        return (Application.internetReachability != NetworkReachability.NotReachable);
    }

    public bool IsSocialAvailable
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// GetKeyUp is true only in the frame the key is released, so callers must read this once per
    /// frame or they may miss the press.
    /// </summary>
    public bool BackKeyIsTouched
    {
        get
        {
            // for Android Only - Identically to the functionality of back button
            return Input.GetKeyUp(KeyCode.Escape);
        }
    }

    /// <summary>
    /// Returns true for any device model that lacks the checked model prefix, and also for models
    /// that contain "KFJW". A model with the prefix but without "KFJW" gives false.
    /// </summary>
    public bool FrontFacingCameraIsReversed
    {
        get
        {
            
            return ((!SystemInfo.deviceModel.Contains("Amazon KF")) || SystemInfo.deviceModel.Contains("KFJW"));
        }
    }

    /// <summary>
    /// Returns true only when the model contains the checked prefix. A model with both the prefix
    /// and "KFJW" therefore reports both cameras as reversed.
    /// </summary>
    public bool BackFacingCameraIsReversed
    {
        get
        {
            return SystemInfo.deviceModel.Contains("Amazon KF");
        }
    }

    public bool ShouldCleanAssetsAfterSceneExited
    {
        get
        {
           
             return true;        
        
            
        }
    }

    /// <summary>
    /// Gives 0.5 for high-resolution devices, or for low-end devices that are not also
    /// low-resolution. A low-end, low-resolution device keeps 1.0, as does any other device.
    /// </summary>
    public float ScreenshotScaleRatio
    {
        get
        {
            if (TallenorPlatformSpecialSettings.IsHighResolutionDevice)
            {
                return 0.5f;
            }
            if (TallenorPlatformSpecialSettings.IsLowEndDevice && (!TallenorPlatformSpecialSettings.IsLowResolutionDevice))
            {
                return 0.5f;
            }
            return 1.0f;
        }
    }

    /// <summary>
    /// Returns null for enum values outside the array. The array must already be filled by
    /// InitAppSettings, which ShareManager ensures for the instance it creates.
    /// </summary>
    public string StoreProductBundleIdentifier(GameStoreProductId pProductId)
    {
        if (((int)pProductId >= 0) && ((int)pProductId < mAppStoreProductBundleIdentifiers.Length))
        {
            return mAppStoreProductBundleIdentifiers[(int)pProductId];
        }

        return null;
    }

    /// <summary>
    /// Joins the localized display name and the store link with " : ", for plain-text sharing.
    /// </summary>
    public string AppLink
    {
        get
        {
            return Localization.Get("txt_app_display_name") + " : " + mAppLinkUrl;
        }
    }

    /// <summary>
    /// The same link wrapped in an HTML anchor, with the localized display name in parentheses as
    /// the link text.
    /// </summary>
    public string AppHyperlink
    {
        get
        {
            return "<a href=\"" + mAppLinkUrl + "\">(" + Localization.Get("txt_app_display_name") + ")</a>";
        }
    }

    public string appLinkUrl
    {
        get
        {
            return mAppLinkUrl;
        }
    }

    /// <summary>
    /// Static, so billing code can read the key without creating the manager.
    /// </summary>
    public static string AppPublicKey
    {
        get
        {
            return GamePluginManager.mAppPublicKey;
        }
    }

    public string ForeWebCamDeviceName
    {
        get
        {
            return mForeWebCamDeviceName;
        }
    }

    public string BackWebCamDeviceName
    {
        get
        {
            return mBackWebCamDeviceName;
        }
    }

    /// <summary>
    /// The call order matters: the language is set before anything reads Localization, and the
    /// billing events are subscribed before the billing service can report ready. The app shelf
    /// controller is then parented under this persistent object so it survives scene loads. Because
    /// mInitialized is static, SessionNumber grows by one per process, not per call.
    /// </summary>
    public void Init()
    {
        // the manager can only be initialized once
        if (mInitialized)
        {
            return;
        }
        mInitialized = true;

        //
        InitPluginInstances();
        InitLanguage();

        InitBillingData();

        RenreRia.EmbeddedAdvertising.TallenorAppShelfIconController.InitAd("http://studio.example/unity_more_apps/bride_moreapps.json");
        RenreRia.EmbeddedAdvertising.TallenorAppShelfIconController.SharedController.transform.parent = this.transform;
        GameData.SharedData.SessionNumber += 1;
        // Cleared so that price labels count as stale until StoreKitUpdateProductItemDatas has
        // matched every product again.
        StoreProductInfoIsUpdated = false;
    }

    public void Clean()
    {
    }

    public bool IsRestoreSucceed
    {
        get
        {
            return mIsRestoreSucceed;
        }
    }

    /// <summary>
    /// Only subscribes to events here. Billing itself starts in onPsdkReady, and the other handlers
    /// run when PsdkEventSystem raises their events.
    /// </summary>
    private void InitBillingData()
    {
        PsdkSingleton<PsdkEventSystem>.Instance.onPsdkReady += onPsdkReady;
        PsdkSingleton<PsdkEventSystem>.Instance.onBillingInit += onBillerReady;
        PsdkSingleton<PsdkEventSystem>.Instance.onBillingPurchaseRestored += onTransactionsRestored;
        PsdkSingleton<PsdkEventSystem>.Instance.onBillingPurchased += onPurchased;
    }

    /// <summary>
    /// Unsubscribes itself first so that billing is initialized only once, even if the ready event
    /// fires again.
    /// </summary>
    void onPsdkReady()
    {
        PsdkSingleton<PsdkEventSystem>.Instance.onPsdkReady -= onPsdkReady;
        _psdkBilling = PSDKMgr.Instance.GetBilling();
        _psdkBilling.InitBilling();
    }

    /// <summary>
    /// Any state other than NO_ERROR leaves mIsIAPSupported false, so later purchase attempts fail
    /// at once.
    /// </summary>
    void onBillerReady(BillerErrors state)
    {
        if (state == BillerErrors.NO_ERROR)
        {
            mIsIAPSupported = true;
        }
    }

    /// <summary>
    /// Only a successful restore starts the coroutine. A failed restore is only logged and leaves
    /// mIsRestoreSucceed unchanged.
    /// </summary>
    void onTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
        if (success)
        {
            StartCoroutine(updateRestoreData());
        }
       
        
    }

    /// <summary>
    /// Yields once per frame until all basic dresses are prepared, so purchased items are not
    /// applied before the dress data exists. On Android it then grants each product that billing
    /// reports as purchased and refreshes the price labels. On other platforms it only sets the
    /// flag.
    /// </summary>
    IEnumerator updateRestoreData()
    {
        while (!RenreRia.DressOrganization.TallenorDressController.SharedController.AllBasicDressPrepareIsReady)
        {
            yield return new WaitForEndOfFrame();
        }
        mIsRestoreSucceed = true;
        if(Application.platform == RuntimePlatform.Android)
        {
            for (int i = 0; i < mAppStoreProductBundleIdentifiers.Length; i++)
            {
                if (_psdkBilling.IsPurchased(mAppStoreProductBundleIdentifiers[i]))
                {
                    GameData.SharedData.PurchaseStoreProduct(mAppStoreProductBundleIdentifiers[i]);
                }
            }
            GameMainController.SharedController.UpdateStoreProductItemPriceLabels();
            
        }
        
    }
    /// <summary>
    /// A success counts only on device platforms and only when the item id matches
    /// mCurrentPurchaseItem. A cancellation or failure needs only some purchase to be in progress;
    /// the item id is not checked.
    /// </summary>
    void onPurchased(PurchaseIAPResult r)
    {
        switch (r.result)
        {
            case PurchaseIAPResultCode.Success:
                Debug.Log("Receipt received.");
                Debug.Log(string.Format("{0} has been purchased.", r.purchasedItem.name));

                if (mCurrentPurchaseItem == null)
                {
                    Debug.LogWarning("GamePluginManager -> mCurrentPurchaseItem null !");
                    break;
                }
                if (Application.platform == RuntimePlatform.IPhonePlayer
                    || Application.platform == RuntimePlatform.Android)
                {
                    // A success for a different product leaves mProcessResult at None, so
                    // StoreKitPurchaseProduct keeps waiting for a matching event.
                    if (mCurrentPurchaseItem == r.purchasedItem.id)
                    {
                        //process
                        Debug.LogWarning("GamePluginManager -> onPurchased success !");
                        Debug.Log("purchased: " + r.purchasedItem.localizedPrice);
                        mProcessResult = ProcessResult.ProcessSucceed;

                        // The purchase is reported only when the attribution service exists. The
                        // purchase result itself is already recorded above.
                        if (TallenorAdRewardController.SharedController.AppFlyerService != null)
                        {
                            // Keeps the first number, with its decimals after a dot or a comma,
                            // from the localized price, e.g. "$1.99" gives "1.99", "12,99 €" gives
                            // "12.99" and "$5" gives "5".
                            string localizedPrice = Regex.Match(r.purchasedItem.localizedPrice, "[0-9]+([.,][0-9]+)?").Value.Replace(',', '.');
                            Debug.Log("appFlyer - " + localizedPrice + " " + r.purchasedItem.currency);
                            TallenorAdRewardController.SharedController.AppFlyerService.ReportPurchase( localizedPrice, r.purchasedItem.currency);
                        }
                    }
                }

                break;

            case PurchaseIAPResultCode.Cancelled:
                //process
                if (mCurrentPurchaseItem == null)
                {
                    Debug.LogWarning("GamePluginManager -> mCurrentPurchaseItem null !!");
                    break;
                }

                mProcessResult = ProcessResult.ProcessCancelled;
                Debug.LogWarning("GamePluginManager -> onPurchased cancelled !!");
                break;

            case PurchaseIAPResultCode.Failed:
                //process
                if (mCurrentPurchaseItem == null)
                {
                    Debug.LogWarning("GamePluginManager -> mCurrentPurchaseItem null !!");
                    break;
                }

                mProcessResult = ProcessResult.ProcessFailed;
                Debug.LogWarning("GamePluginManager -> onPurchased failed !!");
                break;
        }
    }

    /// <summary>
    /// Exposes the shared result as an int: 0 for None, 1 for succeeded, 2 for failed and 3 for
    /// cancelled.
    /// </summary>
    public int WorkProcessResult
    {
        get
        {
            return (int)mProcessResult;
        }
    }
    
    /// <summary>
    /// Runs once, from ShareManager. It builds the store link and product ids from Game_BundleID,
    /// sets the contest, more-games and social page links, and records the first front- and
    /// back-facing camera names.
    /// </summary>
    private void InitAppSettings()
    {
        mIsAmazonAppStore = false;
        mIsIAPSupported = false;

        if (mIsAmazonAppStore)
        {
            mAppBundleIdentifier = RenreRia.GlobalCommon.TallenorGlobalDefs.Game_BundleID + "amazon";
            mAppLinkUrl = "amzn://apps/android?p=" + mAppBundleIdentifier;

            // Each product id is the bundle id, an underscore and a suffix. For example, bundle
            // "com.a.b" gives "com.a.b_noads". Both store branches use the same seven suffixes in
            // the same order.
            string passWordPrefix = mAppBundleIdentifier + "_";
            mAppStoreProductBundleIdentifiers = new string[]
            {
                passWordPrefix + "fullversion",
                passWordPrefix + "icespa",
                passWordPrefix + "photo_studio",
                passWordPrefix + "coronation",
                passWordPrefix + "makeup",
                passWordPrefix + "noads",
                passWordPrefix + "allpets",  
            };
        }
        else
        {
            mAppBundleIdentifier = RenreRia.GlobalCommon.TallenorGlobalDefs.Game_BundleID;
            mAppLinkUrl = "https://play.google.com/store/apps/details?id=" + mAppBundleIdentifier;
            
            string passWordPrefix = mAppBundleIdentifier + "_";
            mAppStoreProductBundleIdentifiers = new string[]
            {
                passWordPrefix + "fullversion",
                passWordPrefix + "icespa",
                passWordPrefix + "photo_studio",
                passWordPrefix + "coronation",
                passWordPrefix + "makeup",
                passWordPrefix + "noads",
                passWordPrefix + "allpets",  
            };
        }
        mAppContestLinkUrl = "http://studio.example/fashionkids/Wedding/Featured.html";
        if (mIsAmazonAppStore)
        {
            mAppMoreGamesLinkUrl = "amzn://apps/android?s=examplestudio&showAll=1";
        }
        else
        {
            mAppMoreGamesLinkUrl = "https://play.google.com/store/apps/developer?id=Example+Studio";
        }
        mLastAlbumImageId = 0;
        mAppLikeFacebookAppUrl = "fb://profile/" + RenreRia.GlobalCommon.TallenorGlobalDefs.Game_FACEBOOK_PAGE_ID;
        mAppLikeFacebookWebUrl = RenreRia.GlobalCommon.TallenorGlobalDefs.Game_FACEBOOK_PAGE_URL;

        //
        foreach (WebCamDevice webCamDevice in WebCamTexture.devices)
        {
            if ((mForeWebCamDeviceName == null) && (webCamDevice.isFrontFacing))
            {
                mForeWebCamDeviceName = webCamDevice.name;
            }
            else if ((mBackWebCamDeviceName == null) && (!(webCamDevice.isFrontFacing)))
            {
                mBackWebCamDeviceName = webCamDevice.name;
            }
        }
    }

    private void InitPluginInstances()
    {
       
    }

    /// <summary>
    /// On Android this matches prefixes of the locale string returned by the plugin. For example,
    /// "zh_CN" gives Simplified Chinese, "zh_TW" or "zh_HK" gives Traditional Chinese, and "ja_JP"
    /// gives Japanese. A bare "zh" or any unmatched locale keeps English. Other platforms use
    /// Unity's systemLanguage, where Chinese always maps to Simplified.
    /// </summary>
    private void InitLanguage()
    {
        mLanguage = GameLanguage.English;

        if (Application.platform == RuntimePlatform.Android)
        {
            string systemLang = RenreRiaAndroid.GetCurrentLanguage();
            if (systemLang.StartsWith("zh_CN"))	//Chinese(Simplified)
            {
                mLanguage = GameLanguage.ChineseSimplified;
            }
            else if (systemLang.StartsWith("ja"))	//Japanese
            {
                mLanguage = GameLanguage.Japanese;
            }
            else if (systemLang.StartsWith("ko"))	//Korean
            {
                mLanguage = GameLanguage.Korean;
            }
			else if(systemLang.StartsWith("zh_TW") || systemLang.StartsWith("zh_HK"))
			{
				mLanguage = GameLanguage.ChineseTraditional;
			}
            else if (systemLang.StartsWith("ru"))	//Russian
            {
                mLanguage = GameLanguage.Russia;
            }
        }
        else
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Chinese:
                    mLanguage = GameLanguage.ChineseSimplified;
                    break;

                case SystemLanguage.Japanese:
                    mLanguage = GameLanguage.Japanese;
                    break;

                case SystemLanguage.Korean:
                    mLanguage = GameLanguage.Korean;
                    break;
                case SystemLanguage.Russian:
                    mLanguage = GameLanguage.Russia;
                    break;
                default:
                    mLanguage = GameLanguage.English;
                    break;
            }
        }

        // Marks the language as explicitly chosen, then maps each GameLanguage to the key of its
        // Localization language file. Any unmapped value falls back to "language_en".
        Localization.localizationHasBeenSet = true;
        switch (mLanguage)
        {
            case GameLanguage.ChineseSimplified:
                Localization.language = "language_zh_hans";
                break;

            case GameLanguage.Japanese:
                Localization.language = "language_ja";
                break;

            case GameLanguage.Korean:
                Localization.language = "language_ko";
                break;

			case GameLanguage.ChineseTraditional:
				Localization.language = "language_zh_hant";
				break;

            case GameLanguage.Russia:
                Localization.language = "language_ru";
                break;

            default:
                Localization.language = "language_en";
                break;
        }
    }

    /// <summary>
    /// Shows both the native Handheld spinner and the OnGUI overlay with the given text. The style
    /// is set before the spinner starts so that it takes effect.
    /// </summary>
    public void StartActivityIndicator(string pIndicatorText)
    {
        mIndicatorIsShowing = true;
        indicatorText = pIndicatorText;
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        Handheld.StartActivityIndicator();
    }

    /// <summary>
    /// Hides both the overlay and the native spinner, and clears the text so the next start shows
    /// only its own message.
    /// </summary>
    public void StopActivityIndicator()
    {
        mIndicatorIsShowing = false;
        indicatorText = string.Empty;
        Handheld.StopActivityIndicator();
    }

    /// <summary>
    /// Shows the processing indicator, subscribes to the three RenreRiaAndroid share events, and on
    /// Android waits each frame until one of them fires or ShareContentCancelledByUser is called.
    /// Elsewhere it reports success after one second. It then unsubscribes, hides the indicator and
    /// shows the localized alert that matches the outcome.
    /// </summary>
    public IEnumerator ShareContentBySinaWeibo(string pImagePath, string pTitle, string pContent)
    {
        // show loading info
        StartActivityIndicator(Localization.Get("txt_loading_info_processing"));

        //
        mProcessResult = ProcessResult.None;
        // The result is reset before subscribing so that a stale result from an earlier operation
        // cannot end the wait at once.
        mProcessResultInfo = string.Empty;
        RenreRiaAndroid.shareContentSucceeded += ShareContentSucceed;
        RenreRiaAndroid.shareContentCancelled += ShareContentCancelled;
        RenreRiaAndroid.shareContentFailed += ShareContentFailed;
        if (Application.platform == RuntimePlatform.Android)
        {
            while (mProcessResult == ProcessResult.None)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            yield return new WaitForSeconds(1.0f);
            ShareContentSucceed();
        }
        // Handlers are removed before the alert, so late share events can no longer change
        // mProcessResult while the alert is shown.
        RenreRiaAndroid.shareContentSucceeded -= ShareContentSucceed;
        RenreRiaAndroid.shareContentCancelled -= ShareContentCancelled;
        RenreRiaAndroid.shareContentFailed -= ShareContentFailed;

        // hide loading info
        StopActivityIndicator();

        switch (mProcessResult)
        {
            case ProcessResult.ProcessSucceed:
                yield return StartCoroutine(AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_share_sinaweibo_succeed"), Localization.Get("txt_prompt_button_ok")));
                break;

            case ProcessResult.ProcessFailed:
                yield return StartCoroutine(AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_share_sinaweibo_failed") + "\n" + mProcessResultInfo, Localization.Get("txt_prompt_button_ok")));
                break;

            case ProcessResult.ProcessCancelled:
                yield return StartCoroutine(AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_share_sinaweibo_cancelled"), Localization.Get("txt_prompt_button_ok")));
                break;
        }
    }

    /// <summary>
    /// Follows the same wait-and-alert sequence as ShareContentBySinaWeibo, with its own alert
    /// texts, but subscribes to the share events before it starts the indicator.
    /// </summary>
    public IEnumerator ShareContentByFacebook(string pImagePath, string pTitle, string pContent)
    {
        //

        mProcessResult = ProcessResult.None;
        mProcessResultInfo = string.Empty;
        RenreRiaAndroid.shareContentSucceeded += ShareContentSucceed;
        RenreRiaAndroid.shareContentCancelled += ShareContentCancelled;
        RenreRiaAndroid.shareContentFailed += ShareContentFailed;
        // show loading info
        StartActivityIndicator(Localization.Get("txt_loading_info_processing"));

        //
        if (Application.platform == RuntimePlatform.Android)
        {
            while (mProcessResult == ProcessResult.None)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            yield return new WaitForSeconds(1.0f);
            ShareContentSucceed();

            
        }
        RenreRiaAndroid.shareContentSucceeded -= ShareContentSucceed;
        RenreRiaAndroid.shareContentCancelled -= ShareContentCancelled;
        RenreRiaAndroid.shareContentFailed -= ShareContentFailed;

        // hide loading info
        StopActivityIndicator();

        switch (mProcessResult)
        {
            case ProcessResult.ProcessSucceed:
                yield return StartCoroutine(AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_share_facebook_succeed"), Localization.Get("txt_prompt_button_ok")));
                break;

            case ProcessResult.ProcessFailed:
                yield return StartCoroutine(AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_share_facebook_failed") + "\n" + mProcessResultInfo, Localization.Get("txt_prompt_button_ok")));
                break;

            case ProcessResult.ProcessCancelled:
                yield return StartCoroutine(AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_share_facebook_cancelled"), Localization.Get("txt_prompt_button_ok")));
                break;
        }
    }

    //
    public IEnumerator ShareContentByMail(string pImagePath, string pTitle, string pContent, bool pIsHTML, string pToAddress = null)
    {
        // show loading info
        StartActivityIndicator(Localization.Get("txt_loading_info_processing"));

        //
        mProcessResult = ProcessResult.None;
        mProcessResultInfo = string.Empty;
        // Opens the native email composer with the optional recipient, subject, body, HTML flag
        // and attachment path, and then carries on without waiting for the composer to close.
        EtceteraAndroid.showEmailComposer(pToAddress, pTitle, pContent, pIsHTML, pImagePath);

        // hide loading info
        StopActivityIndicator();

        switch (mProcessResult)
        {
            case ProcessResult.ProcessSucceed:
                yield return StartCoroutine(AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_share_mail_succeed"), Localization.Get("txt_prompt_button_ok")));
                break;

            case ProcessResult.ProcessFailed:
                yield return StartCoroutine(AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_share_mail_failed") + "\n" + mProcessResultInfo, Localization.Get("txt_prompt_button_ok")));
                break;

            case ProcessResult.ProcessCancelled:
                yield return StartCoroutine(AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_share_mail_cancelled"), Localization.Get("txt_prompt_button_ok")));
                break;
        }
    }

    /// <summary>
    /// Called through the share events. The failure handler also keeps the error text so the
    /// failure alert can show it.
    /// </summary>
    private void ShareContentSucceed()
    {
        Debug.Log("GamePluginManager->ShareContentSucceed.");
        mProcessResult = ProcessResult.ProcessSucceed;
    }
    private void ShareContentCancelled()
    {
        Debug.Log("GamePluginManager->ShareContentCancelled.");
        mProcessResult = ProcessResult.ProcessCancelled;
    }
    private void ShareContentFailed(string pError)
    {
        Debug.Log("GamePluginManager->ShareContentFailed: " + pError);
        mProcessResult = ProcessResult.ProcessFailed;
        mProcessResultInfo = pError;
    }
    /// <summary>
    /// Lets UI code end a waiting share as cancelled, for example when the user backs out before
    /// the share plugin answers.
    /// </summary>
    public void ShareContentCancelledByUser()
    {
        ShareContentCancelled();
    }

    /// <summary>
    /// Waits one frame, then records the gate as verified, so pEndAction always receives true.
    /// </summary>
    public IEnumerator ShowParentalGate(System.Action<bool> pEndAction)
    {
        mProcessResult = ProcessResult.None;
        mProcessResultInfo = string.Empty;

        yield return null;

        ParentalGateVerifyFinished(true);

        if (pEndAction != null)
        {
            pEndAction(mProcessResult == ProcessResult.ProcessSucceed);
        }
    }

    private void ParentalGateVerifyFinished(bool pIsVerified)
    {
        Debug.Log("GamePluginManager->ParentalGateClosed: " + pIsVerified);
        mProcessResult = (pIsVerified ? ProcessResult.ProcessSucceed : ProcessResult.ProcessFailed);
    }
    

    public void ShowForParents()
    {
        TallenorPlatformSpecialSettings.OpenUrl(TallenorGlobalDefs.Game_ForParentsURL, false);
    }

    public void ShowTermsOfUse()
    {
        TallenorPlatformSpecialSettings.OpenUrl(TallenorGlobalDefs.Game_TermsOfUseURL, false);
    }
    public void ShowMoreApps(bool pShow)
    {
    }

    public bool IsSavingToAlbum
    {
        get
        {
            return mIsSavingToAlbum;
        }
        set
        {
            mIsSavingToAlbum = value;
        }
    }

    /// <summary>
    /// Requests write permission, saves the image to the gallery under its file name without
    /// extension, waits one frame and records the result. It then shows a toast and clears
    /// mIsSavingToAlbum. For example, "/data/shot.png" is saved with the title "shot". A denied
    /// permission is recorded as a failure.
    /// </summary>
    public IEnumerator PhotoAlbumSaveImage(string pImagePath)
    {
        mProcessResult = ProcessResult.None;
        mProcessResultInfo = string.Empty;

        bool granted = false;
        yield return StartCoroutine(RequestPremission(PERMISSION_WRITE_EXTERNAL_STORAGE
            , Localization.Get("txt_permission_rationale_save_to_gallery")
            , passed => { granted = passed; }));

        if (granted)
        {
            bool res = EtceteraAndroid.saveImageToGallery(pImagePath, Path.GetFileNameWithoutExtension(pImagePath));
            yield return null;
            mProcessResult = res ? ProcessResult.ProcessSucceed : ProcessResult.ProcessFailed;
        }
        else
        {
            yield return null;
            mProcessResult = ProcessResult.ProcessFailed;
        }

        // pop up info message
        string strMessage = string.Empty;
        if (mProcessResult == ProcessResult.ProcessSucceed)
        {
            strMessage = Localization.Get("txt_prompt_info_share_photo_album_succeed");
        }
        else
        {
            strMessage = Localization.Get("txt_prompt_info_share_photo_album_failed") + "\n" + mProcessResultInfo;
        }
        // ShowPromptMessage always uses the long toast length, so 1.5 does not set how long the
        // message is shown.
        ShowPromptMessage(strMessage, 1.5f);

        mIsSavingToAlbum = false;
    }

    /// <summary>
    /// Requests read permission, opens the album chooser under a rotating picture name and waits
    /// for the chooser events. It then passes pPhotoAlbumImagePicked a texture reference to the
    /// picked file, or null when the pick was cancelled, failed or not permitted.
    /// </summary>
    public IEnumerator PhotoAlbumPickImage(Vector2 pPosition, System.Action<TallenorTextureRefData> pPhotoAlbumImagePicked)
    {
        mProcessResult = ProcessResult.None;
        mProcessResultInfo = string.Empty;
        mPickedImagePath = null;

        bool granted = false;
        yield return StartCoroutine(RequestPremission(PERMISSION_READ_EXTERNAL_STORAGE
            , Localization.Get("txt_permission_rationale_pick_from_gallery")
            , passed => { granted = passed; }));

        // The handlers are subscribed before the chooser opens, so an immediate answer from the
        // chooser is not missed.
        EtceteraAndroidManager.albumChooserSucceededEvent += PhotoAlbumChooserSucceededEvent;
        EtceteraAndroidManager.albumChooserCancelledEvent += PhotoAlbumChooserCancelledEvent;

        // The picture name is the screenshot file name without extension plus the counter. For
        // example, "/x/shot.png" with a counter of 3 gives "shot3".
        mLastAlbumImageId = (mLastAlbumImageId + 1) % 20;
        string pictureName = Path.GetFileNameWithoutExtension(GameMainController.SharedController.ScreenshotPath)
            + mLastAlbumImageId;

        if (granted)
        {
            EtceteraAndroid.promptForPictureFromAlbum(pictureName);
        }
        else
        {
            mProcessResult = ProcessResult.ProcessFailed;
        }

        // When permission is denied the result is already Failed, so the loop ends at once.
        // Otherwise it waits for the succeeded or cancelled event.
        if (Application.platform == RuntimePlatform.Android)
        {
            while (mProcessResult == ProcessResult.None)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            yield return new WaitForSeconds(1.0f);
            // Off device the picker is faked with a project image. dataPath ends in "/Assets", so
            // "/proj/Assets" becomes "/proj/" followed by "Assets/Game/UIs/dress_bg.png".
            string path = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/") + 1);
            PhotoAlbumChooserSucceededEvent(path + "Assets/Game/UIs/dress_bg.png");
        }

        EtceteraAndroidManager.albumChooserSucceededEvent -= PhotoAlbumChooserSucceededEvent;
        EtceteraAndroidManager.albumChooserCancelledEvent -= PhotoAlbumChooserCancelledEvent;
        TallenorTextureRefData textureData = null;
        if (mProcessResult == ProcessResult.ProcessSucceed)
        {
            // Prefixes the path with the local-path protocol header so TallenorTextureRefData can
            // load the image as a local file.
            textureData=new TallenorTextureRefData(TallenorPlatformSpecialSettings.LocalPathProtocalHeader + mPickedImagePath, -1);
        }
        if (pPhotoAlbumImagePicked != null)
        {
            pPhotoAlbumImagePicked(textureData);
        }
    }
    /// <summary>
    /// Maps each Android permission name to a flag number. Read and write storage share flag 2.
    /// </summary>
    void InitPermissionFlagMapping()
    {
        mPermissionFlagsMapping = new Dictionary<string, int>();
        mPermissionFlagsMapping.Add(PERMISSION_CAMERA, 1);
        mPermissionFlagsMapping.Add(PERMISSION_READ_EXTERNAL_STORAGE, 2);
        mPermissionFlagsMapping.Add(PERMISSION_WRITE_EXTERNAL_STORAGE, 2);
    }
    
	/// <summary>
	/// Calls pEndAction with true in the same frame and ends. It does not check pPermission or show
	/// pRequestRationale.
	/// </summary>
	public IEnumerator RequestPremission(string pPermission, string pRequestRationale, System.Action<bool> pEndAction)
    {
        if (pEndAction != null)
        {
            pEndAction(true);
        }
        yield break;

    }

    /// <summary>
    /// Shows a one- or two-button native alert and reports true only when the clicked title equals
    /// pButtonOne. A second button or a cancel gives false. The handlers are local closures, so
    /// this alert's state stays apart from the AlertViewShow fields.
    /// </summary>
    private IEnumerator ShowAlert(string pTitle, string pMessage, string pButtonOne, string pButtonTwo, System.Action<bool> pEndAction)
    {
        bool clickOne = false;
        bool onlyOneButton = string.IsNullOrEmpty(pButtonTwo);
        bool processing = true;

        System.Action<string> clickEvent = button => {
            clickOne = button == pButtonOne;
            processing = false;
        };
        System.Action cancelEvent = () => {
            clickOne = false;
            processing = false;
        };

        // The handlers are subscribed before the alert appears, so a quick tap still reaches the
        // closures.
        EtceteraAndroidManager.alertButtonClickedEvent += clickEvent;
        EtceteraAndroidManager.alertCancelledEvent += cancelEvent;

        if (onlyOneButton)
        {
            EtceteraAndroid.showAlert(pTitle, pMessage, pButtonOne);
        }
        else
        {
            EtceteraAndroid.showAlert(pTitle, pMessage, pButtonOne, pButtonTwo);
        }

        if (Application.platform == RuntimePlatform.Android)
        {     
            while (processing)
            {
                yield return null;
            }
        }

        else
        {
            yield return new WaitForSeconds(1.0f);
            // Off device the choice is random, with roughly even odds for true and false, so both
            // outcomes get exercised.
            clickOne = UnityEngine.Random.value < 0.5f;
            processing = false;
        }

        EtceteraAndroidManager.alertButtonClickedEvent -= clickEvent;
        EtceteraAndroidManager.alertCancelledEvent -= cancelEvent;

        if (pEndAction!=null)
        {
            pEndAction(clickOne);
        }
    }

    private void OpenAppSettings()
    {
    }
    
    private void PhotoAlbumChooserCancelledEvent()
    {
        Debug.Log("GamePluginManager->PhotoAlbumChooserCancelledEvent");
        mProcessResult = ProcessResult.ProcessCancelled;
    }
    private void PhotoAlbumChooserSucceededEvent(string pImagePath)
    {
        Debug.Log("GamePluginManager->PhotoAlbumChooserSucceededEvent: " + pImagePath);
        mPickedImagePath = pImagePath;
        mProcessResult = (string.IsNullOrEmpty(mPickedImagePath) ? ProcessResult.ProcessFailed : ProcessResult.ProcessSucceed);
    }


    /// <summary>
    /// Shows a native alert and waits until a button is clicked or the alert is cancelled.
    /// pActionOtherButtonClicked receives true whenever the recorded title differs from
    /// pButtonTitle, and this includes a cancel, which records null. For example, clicking "OK"
    /// with pButtonTitle "OK" gives false.
    /// </summary>
    public IEnumerator AlertViewShow(string pTitle, string pContent, string pButtonTitle, string pOtherButtonTitle = null, System.Action<bool> pActionOtherButtonClicked = null)
    {
        Debug.Log("GamePluginManager->AlertViewShow: " + pTitle + ", " + pContent + ", " + pButtonTitle + ", " + pOtherButtonTitle);

        EtceteraAndroidManager.alertButtonClickedEvent += AlertViewButtonClicked;
        EtceteraAndroidManager.alertCancelledEvent += AlertViewCancelled;
        //
        mAlertViewIsShowing = true;
        if (string.IsNullOrEmpty(pOtherButtonTitle))
        {
            EtceteraAndroid.showAlert(pTitle, pContent, pButtonTitle);
        }
        else
        {
            EtceteraAndroid.showAlert(pTitle, pContent, pButtonTitle, pOtherButtonTitle);
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            while (mAlertViewIsShowing)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            yield return new WaitForSeconds(1.0f);
            // Off device, a one-button alert always reports its only button. A two-button alert
            // picks either title with roughly even odds.
            AlertViewButtonClicked(string.IsNullOrEmpty(pOtherButtonTitle) ? pButtonTitle : (Random.value >= 0.5f ? pOtherButtonTitle : pButtonTitle));
        }
        EtceteraAndroidManager.alertButtonClickedEvent -= AlertViewButtonClicked;
        EtceteraAndroidManager.alertCancelledEvent -= AlertViewCancelled;

        if (pActionOtherButtonClicked != null)
        {
            pActionOtherButtonClicked(mAlertViewClickedButtonTitle != pButtonTitle);
        }
    }

    /// <summary>
    /// Records the clicked title and clears the showing flag, which ends the wait in AlertViewShow.
    /// </summary>
    private void AlertViewButtonClicked(string pButtonTitle)
    {
        Debug.Log(Time.frameCount + "GamePluginManager->AlertViewButtonClicked: " + pButtonTitle);
        mAlertViewClickedButtonTitle = pButtonTitle;
        mAlertViewIsShowing = false;
    }
    /// <summary>
    /// A cancel leaves no title, so AlertViewShow treats it as a click on a button other than
    /// pButtonTitle.
    /// </summary>
    private void AlertViewCancelled()
    {
        Debug.Log(Time.frameCount + "GamePluginManager->AlertViewCancelled. ");
        mAlertViewClickedButtonTitle = null;
        mAlertViewIsShowing = false;

    }
    /// <summary>
    /// Shows a long native toast. pDuration is not passed to the plugin.
    /// </summary>
    public void ShowPromptMessage(string pMsg, float pDuration)
    {
        EtceteraAndroid.showToast(pMsg, true);
    }

    public bool StoreKitIsSupported
    {
        get
        {
            return mIsIAPSupported;
        }
    }

    public bool StoreKitShouldShowPrompt
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Set false by Init and true by StoreKitUpdateProductItemDatas once every product entry has a
    /// price.
    /// </summary>
    public bool StoreProductInfoIsUpdated { get; set; }

    /// <summary>
    /// Shows an updating indicator, copies the localized prices from billing into the matching
    /// product entries and refreshes the price labels. After one frame it rechecks every entry
    /// through StoreKitUpdateProductItemDatas. Off device it sets every price to "0.99" after one
    /// second.
    /// </summary>
    public IEnumerator StoreKitUpdateProductInfos()
    {
        // show loading info
        StartActivityIndicator(Localization.Get("txt_loading_info_product_info_updating"));

        //
        mProcessResult = ProcessResult.None;
        mProcessResultInfo = string.Empty;
        //
        List<RenreRia.GlobalCommon.TallenorStoreProductItemData> tempProductDatas = GameData.SharedData.StoreProductDatas;
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            foreach (var tempProductData in tempProductDatas)
            {
                // Matches a product to a store id by bundle id. A product entry with no matching
                // id keeps its previous price.
                foreach (var tempProductId in mAppStoreProductBundleIdentifiers)
                {
                    if (tempProductId==tempProductData.BundleId)
                    {
                        tempProductData.Price = _psdkBilling.GetLocalizedPriceString(tempProductId);
                        break;
                    }
                }
            }
        }
        else
        {
            yield return new WaitForSeconds(1.0f);

            foreach (var tempProductData in tempProductDatas)
            {
                tempProductData.Price = "0.99";
            }
        }

        // The result is set directly, so the check after the frame passes unless another coroutine
        // changed mProcessResult during that frame.
        mProcessResult = ProcessResult.ProcessSucceed;
        GameMainController.SharedController.UpdateStoreProductItemPriceLabels();
        yield return new WaitForEndOfFrame();
        if (mProcessResult == ProcessResult.ProcessSucceed)
        {
            StoreKitUpdateProductItemDatas();
        }

        // hide loading info
        StopActivityIndicator();
    }

    /// <summary>
    /// Fails at once when billing is not supported. Otherwise it shows the indicator, starts a
    /// purchase for the matching known id and waits for onPurchased. An item that is already owned
    /// succeeds without a new charge, and an unknown id fails. Off device the purchase succeeds
    /// after one second. A success logs analytics and grants the product, and then the outcome
    /// alert is shown.
    /// </summary>
    public IEnumerator StoreKitPurchaseProduct(string pProductBundleIdentifier)
    {
        if (!mIsIAPSupported)
        {
            mProcessResult = ProcessResult.ProcessFailed;
        }
        else
        {
            // show loading info
            StartActivityIndicator(Localization.Get("txt_loading_info_processing"));

            mProcessResult = ProcessResult.None;
            mProcessResultInfo = string.Empty;
            //
            if (Application.platform == RuntimePlatform.Android
                || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Only ids from mAppStoreProductBundleIdentifiers are accepted. An unmatched id
                // leaves mCurrentPurchaseItem null, which leads to the failure branch.
                foreach (string tempProductId in mAppStoreProductBundleIdentifiers)
                {
                    if (tempProductId == pProductBundleIdentifier)
                    {
                        mCurrentPurchaseItem = tempProductId;
                        break;
                    }
                }
                if (mCurrentPurchaseItem != null)
                {
                    if (!_psdkBilling.IsPurchased(mCurrentPurchaseItem))
                    {
                        _psdkBilling.PurchaseItem(mCurrentPurchaseItem);
                    }
                    else
                    {
                        mProcessResult = ProcessResult.ProcessSucceed;
                    }
                }
                else
                {
                    mProcessResult = ProcessResult.ProcessFailed;
                }
                // Waits until onPurchased writes a result for this item, which can be a success, a
                // cancellation or a failure.
                while (mProcessResult == ProcessResult.None)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                yield return new WaitForSeconds(1.0f);
                mProcessResult = ProcessResult.ProcessSucceed;
            }

            // hide loading info
            StopActivityIndicator();
                            
			// Three separate On_Purchase events, each with one parameter, are sent only when the
			// current scene has a name entry. The product is granted even when the scene has none.
			if(mProcessResult == ProcessResult.ProcessSucceed)
			{
				GameSceneId tSceneName=GameMainController.SharedController.CurSceneId;
				if(GameData.SharedData.mSceneName.ContainsKey(tSceneName))
				{
					string tSceneNameString=GameData.SharedData.mSceneName[tSceneName];	
					var parameters=new Dictionary<string,string>();
					parameters.Add("Scene_Name",tSceneNameString) ;
					TallenorAdRewardController.SharedController.ActivitiesNumberCount("On_Purchase", parameters);
					var sessionNumberEvent=new Dictionary<string,string>();
					sessionNumberEvent.Add("Session_Number",GameData.SharedData.SessionNumber.ToString());
					TallenorAdRewardController.SharedController.ActivitiesNumberCount("On_Purchase", sessionNumberEvent);
					
					var gameDurationEvent=new Dictionary<string,string>();
					gameDurationEvent.Add("Game_Duration",GameData.SharedData.GameDuration.ToString());
					TallenorAdRewardController.SharedController.ActivitiesNumberCount("On_Purchase", gameDurationEvent);
				}	
				GameData.SharedData.PurchaseStoreProduct(pProductBundleIdentifier);
			}
        }

        //
        if (StoreKitShouldShowPrompt)
        {
            // An outcome of None shows no alert. That happens only when mProcessResult is reset by
            // another coroutine after the purchase wait ended.
            switch (mProcessResult)
            {
                case ProcessResult.ProcessSucceed:
                    yield return StartCoroutine(AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_store_purchase_succeed"), Localization.Get("txt_prompt_button_ok")));
                    break;

                case ProcessResult.ProcessFailed:
                    yield return StartCoroutine(AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_store_purchase_failed"), Localization.Get("txt_prompt_button_ok")));
                    break;

                case ProcessResult.ProcessCancelled:
                    yield return StartCoroutine(AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_store_purchase_cancelled"), Localization.Get("txt_prompt_button_ok")));
                    break;
            }
        }
        // Cleared after the alert, so a purchase event that arrives late finds no current item and
        // is ignored.
        mCurrentPurchaseItem = null;
    }

    /// <summary>
    /// Always false here, so StoreKitRestore ends at once without touching billing.
    /// </summary>
    public bool StoreKitCanRestore
    {
        get
        {
            // this function is not supported on Google Play Store yet
            return false;
        }
    }

    /// <summary>
    /// Exits when restoring is not allowed or a restore is already running. Otherwise it briefly
    /// shows the indicator, resets the result, calls StoreKitRestoreSavedTransactions and shows an
    /// alert only for a success or a failure.
    /// </summary>
    public IEnumerator StoreKitRestore()
    {
        if (!StoreKitCanRestore)
        {
            yield break;
        }

        if (_psdkBilling.IsRestoreInProgress())
        {
            yield break;
        }

        // show loading info
        StartActivityIndicator(Localization.Get("txt_loading_info_processing"));

        //
        mProcessResult = ProcessResult.None;
        mProcessResultInfo = string.Empty;

        // hide loading info
        StopActivityIndicator();

        //
        StoreKitRestoreSavedTransactions();
        Debug.Log("StoreKitRestoreSavedTransactions " + mProcessResult);
        switch (mProcessResult)
        {
            case ProcessResult.ProcessSucceed:
                yield return StartCoroutine(AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_store_restore_succeed"), Localization.Get("txt_prompt_button_ok")));
                break;

            case ProcessResult.ProcessFailed:
                yield return StartCoroutine(AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_store_restore_failed") + "\n" + mProcessResultInfo, Localization.Get("txt_prompt_button_ok")));
                break;
        }
    }

    /// <summary>
    /// For each store id, sets the price of the first product entry with that bundle id and counts
    /// it. The updated flag is set only when the count reaches the number of product entries. For
    /// example, with 7 ids and 8 entries the count is at most 7, so the flag stays false. Off
    /// device the count is 1, so the flag is set only when there is at most one entry.
    /// </summary>
    private void StoreKitUpdateProductItemDatas()
    {
        int updatedProductCount = 0;
        List<RenreRia.GlobalCommon.TallenorStoreProductItemData> tempProductDatas = GameData.SharedData.StoreProductDatas;
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            foreach (string tempProductId in mAppStoreProductBundleIdentifiers)
            {
                foreach (RenreRia.GlobalCommon.TallenorStoreProductItemData tempProductData in tempProductDatas)
                {
                    if (tempProductData.BundleId == tempProductId)
                    {
                        tempProductData.Price = _psdkBilling.GetLocalizedPriceString(tempProductId);
                        // Cleared so the label shows only the price string that billing supplies,
                        // without an extra symbol in front.
                        tempProductData.CurrencySymbol = string.Empty;
                        updatedProductCount += 1;
                        Debug.Log(tempProductData.BundleId + " - " + tempProductData.CurrencySymbol + tempProductData.Price);
                        break;
                    }
                }
            }
        }
        else
        {
            updatedProductCount += 1;
        }

        if (updatedProductCount >= tempProductDatas.Count)
        {
            StoreProductInfoIsUpdated = true;
        }
    }

    private void StoreKitRestoreSavedTransactions()
    {
       
    }

    //
    public void WebViewShowContest()
    {
        // Opens the contest page set in InitAppSettings, with false as the second OpenUrl
        // argument.
        TallenorPlatformSpecialSettings.OpenUrl(mAppContestLinkUrl, false);
    }

    public void WebViewShowFacebook()
    {
    }

    /// <summary>
    /// Opens the more-games link, with the second OpenUrl argument taken from the store choice.
    /// </summary>
    public void WebViewShowMoreGames()
    {
        TallenorPlatformSpecialSettings.OpenUrl(mAppMoreGamesLinkUrl, IsAppStoreUrlLinkForceOutSide);
    }

    //
    public void RegisterNotification()
    {
    }
    public void InitLocalNotifications(bool pCancelAllOldOnes)
    {
    }
    public void InvitationLocalNotifications(bool pCancelAllOldOnes = true)
    {
    }
    public void CleanLocalNotifications()
    {
    }

    /// <summary>
    /// Always false, so map scenes get no gesture input from this setting.
    /// </summary>
    public bool MapSceneAllowGesture
    {
        get
        {
            return false;
        }
    }
}
