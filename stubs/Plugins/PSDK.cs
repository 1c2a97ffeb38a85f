// Stand-in for the TabTale PSDK (publishing SDK: billing, rewarded ads, ad locations, analytics, AppsFlyer,
// app life cycle). Billing answers unpaid: nothing is purchased, a purchase reports Failed and nothing is
// restored; only a test's own call (PsdkBilling.MarkPaid) marks an item paid, and no item has a price unless
// a test's own call (PsdkBilling.SetPrice) gives it one. There is no ad: no location is ever ready.
// Analytics and AppsFlyer print each event they are given.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    public class PsdkSingleton<T> where T : class, new()
    {
        public static T Instance => PsdkSingletons.Get<T>();
    }

    static class PsdkSingletons
    {
        static Dictionary<Type, object> sInstances;
        internal static T Get<T>() where T : class, new()
        {
            sInstances ??= new Dictionary<Type, object>();
            if (!sInstances.TryGetValue(typeof(T), out object o)) sInstances[typeof(T)] = o = new T();
            return (T)o;
        }
    }

    public enum BillerErrors { NO_ERROR, BILLING_UNAVAILABLE, UNKNOWN_ERROR }
    public enum PurchaseIAPResultCode { Success, Cancelled, Failed }
    public enum AppLifeCycleResumeState { ALCRS_NONE, ALCRS_NEW_SESSION, ALCRS_RESTART_APP, ALCRS_RESUME }

    public class InAppPurchasableItem
    {
        public string id;
        public string name;
        public string localizedPrice;
        public string currency;
    }

    public class PurchaseIAPResult
    {
        public PurchaseIAPResultCode result;
        public InAppPurchasableItem purchasedItem;
    }

    public class PsdkEventSystem : PsdkSingleton<PsdkEventSystem>
    {
        public event Action onPsdkReady;
        public event Action<BillerErrors> onBillingInit;
        public event Action<bool> onBillingPurchaseRestored;
        public event Action<PurchaseIAPResult> onBillingPurchased;
        public event Action onRewardedAdWillShowEvent;
        public event Action onRewardedAdIsNotReadyEvent;
        public event Action onRewardedAdIsReadyEvent;
        public event Action<bool> onRewardedAdDidClosedWithResultEvent;
        public event Action<string, long> onLocationLoadedEvent;
        public event Action<string, string> onLocationFailedEvent;
        public event Action<string, long> onShownEvent;
        public event Action<string, long> onClosedEvent;
        public event Action onConfigurationLoadedEvent;
        public event Action<AppLifeCycleResumeState> onResumeEvent;

        internal void RaisePsdkReady() => onPsdkReady?.Invoke();
        internal void RaiseBillingInit(BillerErrors e) => onBillingInit?.Invoke(e);
        internal void RaiseBillingPurchased(PurchaseIAPResult r) => onBillingPurchased?.Invoke(r);
        internal void RaiseRewardedAdClosed(bool shouldReward) => onRewardedAdDidClosedWithResultEvent?.Invoke(shouldReward);
    }

    public interface IPsdkBilling
    {
        void InitBilling();
        bool IsPurchased(string iapId);
        void PurchaseItem(string iapId);
        string GetLocalizedPriceString(string iapId);
        bool IsRestoreInProgress();
    }

    public interface IPsdkRewardedAds { bool IsAdPlaying(); }

    public interface IPsdkLocationManagerService
    {
        void ReportLocation(string location);
        bool IsLocationReady(string location);
        long Show(string location);
    }

    public interface IPsdkAnalytics
    {
        void LogEvent(string eventName);
        void LogEvent(string eventName, IDictionary<string, string> eventParams, bool timed = false);
        void LogEvent(long targets, string eventName);
        void EndLogEvent(string eventName, IDictionary<string, string> eventParams);
    }

    public interface IPsdkAppsFlyer { void ReportPurchase(string price, string currency); }

    public interface IPsdkAppLifeCycleManager { void SetConfigParams(long sessionTimeout, long restartTimeout, long minBackgroundTime); }

    /// <summary>A store where nothing has been paid.</summary>
    public class PsdkBilling : IPsdkBilling
    {
        static HashSet<string> sPaid;
        static HashSet<string> Paid => sPaid ??= new HashSet<string>();
        /// <summary>For tests only: the store reports the item as paid from now on.</summary>
        public static void MarkPaid(string iapId) => Paid.Add(iapId);
        static Dictionary<string, string> sPrices;
        static Dictionary<string, string> Prices => sPrices ??= new Dictionary<string, string>();
        /// <summary>For tests only: the store answers this price for the item; any other item has none.</summary>
        public static void SetPrice(string iapId, string localizedPrice) => Prices[iapId] = localizedPrice;

        public void InitBilling() => PsdkEventSystem.Instance.RaiseBillingInit(BillerErrors.NO_ERROR);
        public bool IsPurchased(string iapId) => Paid.Contains(iapId);
        public bool IsRestoreInProgress() => false;
        public string GetLocalizedPriceString(string iapId) => Prices.TryGetValue(iapId, out string tPrice) ? tPrice : string.Empty;
        public void PurchaseItem(string iapId)
        {
            bool tPaid = Paid.Contains(iapId);
            Debug.Log("PSDK billing: purchase " + iapId + (tPaid ? " paid" : " failed"));
            PsdkEventSystem.Instance.RaiseBillingPurchased(new PurchaseIAPResult
            {
                result = tPaid ? PurchaseIAPResultCode.Success : PurchaseIAPResultCode.Failed,
                purchasedItem = new InAppPurchasableItem { id = iapId, name = iapId, localizedPrice = string.Empty, currency = string.Empty },
            });
        }
    }

    class PsdkRewardedAds : IPsdkRewardedAds
    {
        public bool IsAdPlaying() => false;
    }

    class PsdkLocationManager : IPsdkLocationManagerService
    {
        public void ReportLocation(string location) { }
        public bool IsLocationReady(string location) => false;
        public long Show(string location) => 0;
    }

    class PsdkAnalytics : IPsdkAnalytics
    {
        static string Format(IDictionary<string, string> p) => p == null || p.Count == 0 ? "" : " {" + string.Join(", ", p.Select(kv => kv.Key + ": " + kv.Value)) + "}";
        public void LogEvent(string eventName) => Debug.Log("Analytics: " + eventName);
        public void LogEvent(string eventName, IDictionary<string, string> eventParams, bool timed = false) => Debug.Log("Analytics: " + eventName + Format(eventParams) + (timed ? " (timed)" : ""));
        public void LogEvent(long targets, string eventName) => Debug.Log("Analytics: " + eventName);
        public void EndLogEvent(string eventName, IDictionary<string, string> eventParams) => Debug.Log("Analytics: end " + eventName + Format(eventParams));
    }

    class PsdkAppsFlyer : IPsdkAppsFlyer
    {
        public void ReportPurchase(string price, string currency) => Debug.Log("AppsFlyer: purchase " + price + " " + currency);
    }

    class PsdkAppLifeCycleManager : IPsdkAppLifeCycleManager
    {
        public void SetConfigParams(long sessionTimeout, long restartTimeout, long minBackgroundTime) { }
    }

    public class PSDKMgr : PsdkSingleton<PSDKMgr>
    {
        bool mReady;
        readonly IPsdkBilling mBilling = new PsdkBilling();
        readonly IPsdkRewardedAds mRewardedAds = new PsdkRewardedAds();
        readonly IPsdkLocationManagerService mLocations = new PsdkLocationManager();
        readonly IPsdkAnalytics mAnalytics = new PsdkAnalytics();
        readonly IPsdkAppsFlyer mAppsFlyer = new PsdkAppsFlyer();
        readonly IPsdkAppLifeCycleManager mLifeCycle = new PsdkAppLifeCycleManager();

        /// <summary>Starts the services; the first call reports that the PSDK is ready.</summary>
        public bool Setup()
        {
            if (!mReady) { mReady = true; PsdkEventSystem.Instance.RaisePsdkReady(); }
            return true;
        }
        public IPsdkBilling GetBilling() => mBilling;
        public IPsdkRewardedAds GetRewardedAdsService() => mRewardedAds;
        public IPsdkLocationManagerService GetLocationManagerService() => mLocations;
        public IPsdkAnalytics GetAnalyticsService() => mAnalytics;
        public IPsdkAppsFlyer GetAppsFlyerService() => mAppsFlyer;
        public IPsdkAppLifeCycleManager GetAppLifecycleManager() => mLifeCycle;
        public void AppIsReady() { }
        public bool OnBackPressed() => false;
    }
}
