/*
 * Wraps the PSDK services behind one lazily created, scene-persistent controller: it subscribes to
 * PSDK events, plays rewarded videos, shows location-based placements (app shelf, scene-transition
 * interstitial, session-start popup) and forwards analytics events. InitAdReward must run first;
 * it registers the event handlers, calls PSDKMgr.Instance.Setup and caches the services, and later
 * calls either fetch the location manager again or skip work when a service is null. Rewarded play
 * is a coroutine that polls flags set by the close and success callbacks. Session-start display is
 * a single-run coroutine that queues finish callbacks and blocks UI input until the placement
 * closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale.Plugins.PSDK;
using UnityEngine;

public class TallenorAdRewardController : MonoBehaviour
{
    /// <summary>
    /// Used by the static app-shelf sound callbacks; it is assigned in InitAdReward, so those
    /// callbacks need InitAdReward to have run.
    /// </summary>
    private static AudioSource _as;

    /// <summary>
    /// Backing instance for SharedController; the first one created becomes the single kept
    /// instance.
    /// </summary>
    private static TallenorAdRewardController mTallenorAdRewardController;

    private IPsdkRewardedAds _rewardedAdsService;

    private IPsdkLocationManagerService _locationManager;

    private bool _logMgrVisible;

    private IPsdkAnalytics analyticsService;

    private IPsdkAppsFlyer appFlyerService;

    /// <summary>
    /// Source of the music flag that is saved, muted and restored around rewarded video playback.
    /// </summary>
    private GameMainController mGameMainController;

    /// <summary>
    /// mIsAdsClosed ends the PlayRewardVideo wait loop, mShouldReward carries the outcome it
    /// reports, and mIsAdPlaying turns away a second concurrent playback.
    /// </summary>
    private bool mIsAdsClosed;

    private bool mShouldReward;

    private bool mIsAdPlaying;

    /// <summary>
    /// Set by OnLocationLoaded and cleared by OnLocationFailed for the matching location name.
    /// </summary>
    public bool IsAppShelfLocationSucceed;

    public bool IsSessionStartLocationSucceed;

    /// <summary>
    /// Set when a sceneTransitions placement closes; nothing in this class resets it.
    /// </summary>
    public bool mInterstitialEnd;

    public Action OnAdsRefreshEvent;

    /// <summary>
    /// True while showSessionStartCoro is running, so overlapping showPopUp calls only queue their
    /// delegate.
    /// </summary>
    private bool _showSessionStartCoroInProgress;

    private List<Action> _finishDelegates = new List<Action>();

    public static TallenorAdRewardController SharedController
    {
        get
        {
            // Creates a new GameObject carrying this component the first time the property is
            // read, so callers get an instance without placing one in a scene.
            if (mTallenorAdRewardController == null)
            {
                GameObject obj = new GameObject("TallenorAdRewardController");
                mTallenorAdRewardController = obj.AddComponent<TallenorAdRewardController>();
            }
            return mTallenorAdRewardController;
        }
    }

    public void InitAdReward()
    {
        // Reading SharedController creates the instance if none exists; any other component
        // calling this destroys itself, so only the shared one registers handlers.
        if (SharedController != null && SharedController != this)
        {
            Destroy(this);
            return;
        }
        // Keeps the controller through scene loads and clears leftover ad flags before any ad
        // runs.
        DontDestroyOnLoad(this);
        ResetAdsStatus();
        mGameMainController = GameMainController.SharedController;
        _as = GetComponent<AudioSource>();
        if (_as == null)
        {
            _as = gameObject.AddComponent<AudioSource>();
        }
        // Handlers are attached before Setup, so they stay registered even when Setup fails and
        // the method returns early with the services unset.
        PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdWillShowEvent += adWillShow;
        PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdIsNotReadyEvent += adIsNotReady;
        PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdIsReadyEvent += adIsReady;
        PsdkSingleton<PsdkEventSystem>.Instance.onPsdkReady += OnPsdkReady;
        PsdkSingleton<PsdkEventSystem>.Instance.onLocationLoadedEvent += OnLocationLoaded;
        PsdkSingleton<PsdkEventSystem>.Instance.onLocationFailedEvent += OnLocationFailed;
        PsdkSingleton<PsdkEventSystem>.Instance.onShownEvent += OnShown;
        PsdkSingleton<PsdkEventSystem>.Instance.onClosedEvent += OnClosed;
        PsdkSingleton<PsdkEventSystem>.Instance.onConfigurationLoadedEvent += OnConfigurationLoaded;
        PsdkSingleton<PsdkEventSystem>.Instance.onResumeEvent += onPsdkResumeEvent;
        if (!PSDKMgr.Instance.Setup())
        {
            return;
        }
        _rewardedAdsService = PSDKMgr.Instance.GetRewardedAdsService();
        _locationManager = PSDKMgr.Instance.GetLocationManagerService();
        appFlyerService = PSDKMgr.Instance.GetAppsFlyerService();
        analyticsService = PSDKMgr.Instance.GetAnalyticsService();
        // Without analytics the lifecycle configuration below is skipped; the other services
        // fetched above are kept.
        if (analyticsService == null)
        {
            Debug.LogError("PSDK Analytics was not initialized, please check psdk json configuration !");
            return;
        }
        IPsdkAppLifeCycleManager appLifecycleManager = PSDKMgr.Instance.GetAppLifecycleManager();
        if (appLifecycleManager != null)
        {
            appLifecycleManager.SetConfigParams(300L, 3600L, 10L);
        }
    }

    public IPsdkAppsFlyer AppFlyerService
    {
        get { return appFlyerService; }
    }

    private void OnPsdkReady()
    {
        // Unsubscribes first so the ready event triggers the session-start popup only once.
        PsdkSingleton<PsdkEventSystem>.Instance.onPsdkReady -= OnPsdkReady;
        analyticsService = PSDKMgr.Instance.GetAnalyticsService();
        if (analyticsService == null)
        {
            Debug.LogError("PSDK Analytics was not initialized, please check psdk json configuration !");
            return;
        }
        showPopUp();
    }

    public void RefreshAdsEvent()
    {
        // The null check skips the call when no listener has subscribed.
        if (OnAdsRefreshEvent != null)
        {
            OnAdsRefreshEvent();
        }
    }

    private static void appShelfOnPlaySound(AudioClip ac)
    {
        _as.clip = ac;
        _as.Play();
    }

    private static void appShelfOnStartAnimationEnded()
    {
        Debug.Log("appShelfOnStartAnimationEnded");
        _as.Stop();
    }

    public void ActivitiesNumberCountNotWithPara(string pEvent)
    {
        Debug.Log("TallenorAdRewardController -> ActivitiesNumberCountNotWithPara");
        // Each analytics wrapper does nothing when neither InitAdReward nor OnPsdkReady could
        // obtain the analytics service.
        if (analyticsService != null)
        {
            analyticsService.LogEvent(pEvent);
        }
    }

    public void ActivitiesTimeCountNotWithPara(string pEvent)
    {
        Debug.Log("TallenorAdRewardController -> ActivitiesTimeCountNotWithPara");
        if (analyticsService != null)
        {
            // The third argument true starts a timed event, closed later by an
            // EndActivitiesTimeCount method with the same name, the same pattern
            // analyticsEventsTestCoro follows.
            analyticsService.LogEvent(pEvent, null, true);
        }
    }

    public void EndActivitiesTimeCountNotWithPara(string pEvent)
    {
        Debug.Log("TallenorAdRewardController -> EndActivitiesTimeCountNotWithPara");
        if (analyticsService != null)
        {
            // Ends the timed event with an empty parameter set rather than null.
            analyticsService.EndLogEvent(pEvent, new Dictionary<string, string>());
        }
    }

    public void ActivitiesNumberCount(string pEvent, Dictionary<string, string> pPara)
    {
        Debug.Log("TallenorAdRewardController -> ActivitiesNumberCountWithPara");
        if (analyticsService != null)
        {
            analyticsService.LogEvent(pEvent, pPara);
        }
    }

    public void ActivitiesTimeCount(string pEvent, Dictionary<string, string> pPara)
    {
        Debug.Log("TallenorAdRewardController -> ActivitiesTimeCountWithPara");
        if (analyticsService != null)
        {
            analyticsService.LogEvent(pEvent, pPara, true);
        }
    }

    public void EndActivitiesTimeCount(string pEvent, Dictionary<string, string> pPara)
    {
        Debug.Log("TallenorAdRewardController -> EndActivitiesTimeCountWithPara");
        if (analyticsService != null)
        {
            analyticsService.EndLogEvent(pEvent, pPara);
        }
    }

    /// <summary>
    /// Logs a plain event, then starts a timed event and ends it two seconds later.
    /// </summary>
    private IEnumerator analyticsEventsTestCoro(IPsdkAnalytics analyticsService)
    {
        analyticsService.LogEvent("firstNoneTimedEvent", new Dictionary<string, string>
        {
            {
                "firstParam",
                "firstValue"
            },
            {
                "secondParam",
                "secondValue"
            }
        });
        analyticsService.LogEvent("timedEvent", new Dictionary<string, string>
        {
            {
                "waiting",
                "2 seconds"
            },
            {
                "secondParam",
                "secondValue"
            }
        }, true);
        yield return new WaitForSeconds(2f);
        analyticsService.EndLogEvent("timedEvent", new Dictionary<string, string>
        {
            {
                "waited",
                "2 seconds"
            },
            {
                "secondParam",
                "secondValue"
            }
        });
    }

    /// <summary>
    /// Coroutine that plays one rewarded video and reports through pEndAction whether to reward; a
    /// call while another playback is active ends at once without invoking pEndAction.
    /// </summary>
    public IEnumerator PlayRewardVideo(Action<bool> pEndAction)
    {
        if (mIsAdPlaying)
        {
            yield break;
        }
        mIsAdPlaying = true;
        bool result = false;
        // ShowRewardedAd switches music off; this saved value is written back after the ad, so
        // music that was on is on again afterwards.
        bool isMusicOn = mGameMainController.MusicIsOn;
        ShowRewardedAd();
        // Polls once per frame until WatchVideoSuccess or the PSDK close callback sets
        // mIsAdsClosed; the loop has no timeout.
        while (!mIsAdsClosed)
        {
            yield return new WaitForEndOfFrame();
        }
        mGameMainController.MusicIsOn = isMusicOn;
        // Read after the loop, so whichever close path ran last decides the result.
        result = mShouldReward;
        mIsAdPlaying = false;
        Debug.LogWarning("PlayRewardVideo_end");
        if (pEndAction != null)
        {
            pEndAction(result);
        }
    }

    public bool IsAdReady()
    {
        // Always reports ready; it does not query the rewarded ads service.
        return true;
    }

    public bool IsAdPlaying()
    {
        if (_rewardedAdsService == null)
        {
            Debug.Log("Null -- RewardedAds");
            return false;
        }
        return _rewardedAdsService.IsAdPlaying();
    }

    private void OnRewardedVideoClosedWithResult(bool shouldReward)
    {
        // Detaches itself at the end, so each ShowRewardedAd subscription handles a single close.
        mIsAdsClosed = true;
        Debug.Log("DemoRewardedAds::adDidClose ! " + shouldReward);
        if (shouldReward)
        {
            adShouldReward();
        }
        else
        {
            adShouldNotReward();
        }
        PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent -= OnRewardedVideoClosedWithResult;
    }

    private void ShowRewardedAd()
    {
        _rewardedAdsService = PSDKMgr.Instance.GetRewardedAdsService();
        // The reset must come before the video starts; a closed flag left from the previous ad
        // would otherwise end the PlayRewardVideo wait immediately.
        ResetAdsStatus();
        PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent += OnRewardedVideoClosedWithResult;
        // Success arrives as WatchVideoSuccess; the PSDK close-with-result event subscribed above
        // is the other path that ends the wait.
        CytarenSdk.PlayVideo(WatchVideoSuccess);
        mGameMainController.MusicIsOn = false;
    }

    /// <summary>
    /// Success callback passed to CytarenSdk.PlayVideo; it ends the PlayRewardVideo wait with a
    /// reward.
    /// </summary>
    public void WatchVideoSuccess()
    {
        mIsAdsClosed = true;
        adShouldReward();
    }

    private void adIsReady()
    {
        Debug.Log("DemoRewardedAds::adIsReady !");
    }

    private void adIsNotReady()
    {
        Debug.Log("DemoRewardedAds::adIsNotReady !");
    }

    private void adWillShow()
    {
        Debug.Log("DemoRewardedAds::adWillShow !");
    }

    private void adShouldReward()
    {
        // Both outcome helpers set all three flags together, so PlayRewardVideo's loop exits and a
        // new playback is allowed.
        mIsAdsClosed = true;
        mIsAdPlaying = false;
        mShouldReward = true;
        Debug.Log("DemoRewardedAds::adShouldReward !");
    }

    private void adShouldNotReward()
    {
        mIsAdsClosed = true;
        mIsAdPlaying = false;
        mShouldReward = false;
        Debug.Log("DemoRewardedAds::adShouldNotReward !");
    }

    private void ResetAdsStatus()
    {
        // mIsAdPlaying is left alone here; PlayRewardVideo and the outcome helpers manage it.
        mIsAdsClosed = false;
        mShouldReward = false;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
    }

    public void AppShelfClose()
    {
        Debug.LogWarning("Close app shelf");
        if (_locationManager != null)
        {
            _locationManager.GetType();
        }
        else
        {
            Debug.LogError("app shelf ==== null");
        }
    }

    public void AppShelfShow()
    {
        // Fetches the location manager if InitAdReward did not; moreApps is reported before its
        // readiness is checked and is shown only when ready.
        if (_locationManager == null)
        {
            _locationManager = PSDKMgr.Instance.GetLocationManagerService();
        }
        if (_locationManager == null)
        {
            Debug.LogError("app shelf ----- null");
            return;
        }
        _locationManager.ReportLocation("moreApps");
        if (_locationManager.IsLocationReady("moreApps"))
        {
            Debug.LogWarning("show app shelf !!!");
            _locationManager.Show("moreApps");
        }
        else
        {
            Debug.LogWarning("AppShelf pLocation moreAppsnot ready !!!");
        }
    }

    /// <summary>
    /// Returns true only when sceneTransitions is ready and Show returns a nonzero status; a
    /// location that is not ready returns false without logging.
    /// </summary>
    public bool InterstitialShow()
    {
        if (_locationManager == null)
        {
            _locationManager = PSDKMgr.Instance.GetLocationManagerService();
        }
        if (_locationManager == null)
        {
            Debug.LogError("location manager ----- null");
            return false;
        }
        _locationManager.ReportLocation("sceneTransitions");
        if (!_locationManager.IsLocationReady("sceneTransitions"))
        {
            return false;
        }
        if (_locationManager.Show("sceneTransitions") != 0)
        {
            Debug.Log("intestitial shown.");
            return true;
        }
        Debug.LogWarning("Interstitial pLocation sceneTransition not ready !!!");
        return false;
    }

    /// <summary>
    /// Same report, check and show sequence for any location name, without reporting success to the
    /// caller.
    /// </summary>
    public void Show(string location)
    {
        if (_locationManager == null)
        {
            _locationManager = PSDKMgr.Instance.GetLocationManagerService();
        }
        if (_locationManager == null)
        {
            Debug.LogError("location manager ----- null");
            return;
        }
        _locationManager.ReportLocation(location);
        if (_locationManager.IsLocationReady(location))
        {
            _locationManager.Show(location);
        }
        else
        {
            Debug.LogWarningFormat("Could not show location {0}. Not ready yet.", location);
        }
    }

    public bool AppShelfLocationIsReady()
    {
        // Unlike the show methods, this does not fetch a missing location manager and just returns
        // false.
        if (_locationManager == null)
        {
            Debug.LogError("Null -- appShelf");
            return false;
        }
        Debug.Log("AppShelf::IsLocationReady: moreApps");
        return _locationManager.IsLocationReady("moreApps");
    }

    public void OnLocationLoaded(string location, long attributes)
    {
        Debug.Log("AppShelf : UnityLocationMgrDelegate::OnLocationLoaded " + location);
        // Only sessionStart and moreApps are tracked; other location names are only logged.
        if (location == "sessionStart")
        {
            IsSessionStartLocationSucceed = true;
        }
        if (location == "moreApps")
        {
            IsAppShelfLocationSucceed = true;
        }
    }

    public void OnLocationFailed(string location, string message)
    {
        Debug.Log("AppShelf : UnityLocationMgrDelegate::OnLocationFailed " + location + ", msg:" + message);
        if (location == "sessionStart")
        {
            IsSessionStartLocationSucceed = false;
        }
        if (location == "moreApps")
        {
            IsAppShelfLocationSucceed = false;
        }
        if (location == "sceneTransitions")
        {
            Debug.Log(message + " failed " + Time.time);
        }
    }

    public void OnShown(string location, long attributes)
    {
        // Tracks whether a placement is on screen; OnClosed clears it.
        _logMgrVisible = true;
        Debug.Log("AppShelf : UnityLocationMgrDelegate::OnShown " + location);
    }

    public void OnClosed(string location, long attributes)
    {
        _logMgrVisible = false;
        Debug.Log("AppShelf : UnityLocationMgrDelegate::OnClosed " + location);
        if (location == "sceneTransitions")
        {
            mInterstitialEnd = true;
            Debug.Log(attributes + " closed " + Time.time);
            // Stores a time one minute after the close, e.g. a close at Time.time 100 stores 160.
            GameData.SharedData.mInterstitialsFinishedTime = Time.time + 60f;
        }
        // Restores the UI touch and mouse input that showSessionStartCoro turned off when it
        // showed this placement.
        if (location == "sessionStart")
        {
            UICamera[] uiCameras = FindObjectsOfType<UICamera>();
            foreach (UICamera uiCamera in uiCameras)
            {
                uiCamera.useTouch = true;
                uiCamera.useMouse = true;
            }
        }
    }

    public void OnConfigurationLoaded()
    {
        Debug.Log("AppShelf : UnityLocationMgrDelegate::OnConfigurationLoaded ");
    }

    public void showPopUp(Action finishDelegate = null)
    {
        // Each call starts a coroutine; while one is running, later ones only queue their
        // delegate.
        StartCoroutine(showSessionStartCoro(finishDelegate));
    }

    private IEnumerator showSessionStartCoro(Action finishDelegate)
    {
        // Every caller's delegate is queued; one that arrives while a run is in progress waits for
        // that run. The queue runs once, when the run finishes.
        if (finishDelegate != null)
        {
            _finishDelegates.Add(finishDelegate);
        }
        if (_showSessionStartCoroInProgress)
        {
            yield break;
        }
        _showSessionStartCoroInProgress = true;
        // Waits for the end of the frame before querying the location manager.
        yield return new WaitForEndOfFrame();
        IPsdkLocationManagerService locationMgrService = PSDKMgr.Instance.GetLocationManagerService();
        // Budget in seconds: each try that is not ready waits 0.5 s and subtracts 0.5, so an
        // online device gets at most 70 tries, about 35 s; going offline sets -1 and ends the loop
        // after that try.
        float timeout = 35f;
        long showStatus = 0L;
        while (timeout > 0f)
        {
            Debug.Log("ACV - Reporting Location");
            locationMgrService.ReportLocation("sessionStart");
            if (locationMgrService.IsLocationReady("sessionStart"))
            {
                // The break skips the decrement, so a shown placement leaves timeout above zero.
                showStatus = locationMgrService.Show("sessionStart");
                break;
            }
            Debug.Log("sessionStart location not ready " + showStatus);
            if (GamePluginManager.ShareManager.IsInternetON())
            {
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                timeout = -1f;
            }
            timeout -= 0.5f;
        }
        Debug.Log("ACV - Shown ad timeout = " + timeout + " status = " + showStatus);
        // Timeout is positive only when the loop broke on a ready location, whatever status Show
        // returned; input is disabled only then, and timed-out or offline runs leave it untouched.
        if (timeout > 0f)
        {
            IsSessionStartLocationSucceed = false;
            UICamera[] uiCameras = FindObjectsOfType<UICamera>();
            foreach (UICamera uiCamera in uiCameras)
            {
                uiCamera.useTouch = false;
                uiCamera.useMouse = false;
            }
        }
        // Runs and clears every queued delegate whether or not the placement was shown, then
        // allows the next run.
        foreach (Action queuedDelegate in _finishDelegates)
        {
            queuedDelegate();
        }
        _finishDelegates.Clear();
        _showSessionStartCoroInProgress = false;
    }

    private void onPsdkResumeEvent(AppLifeCycleResumeState rs)
    {
        Debug.Log("PSDK resumed with state: " + rs);
        // Signals the app is ready on every resume, before deciding whether to show the popup.
        PSDKMgr.Instance.AppIsReady();
        Debug.LogWarning("PSDK resumed with state1: " + rs);
        // Only a new session or an app restart shows the session-start popup, and only when ads
        // are not removed.
        if (rs == AppLifeCycleResumeState.ALCRS_NEW_SESSION || rs == AppLifeCycleResumeState.ALCRS_RESTART_APP)
        {
            Debug.LogWarning("PSDK resumed with state2: " + rs);
            if (!GameData.SharedData.AdsIsRemoved)
            {
                Debug.LogWarning("PSDK resumed with state3: " + rs);
                showPopUp();
            }
        }
    }
}
