/*
 * Shows a child button only while the location manager says the fixed location is ready, and a tap
 * on it reports and shows that location. Awake wires the button, hides it and runs UpdateState,
 * which compares readiness with mWasVisible and logs one impression each time the button goes from
 * hidden to shown. Start subscribes to load and close events, so the button can appear after a
 * later load and becomes tappable again after that location closes.
 */
using TabTale.Plugins.PSDK;
using UnityEngine;
using RenreRia.GlobalCommon;

public class CrossPromo : MonoBehaviour
{

    private const string LOCATION = "BUTTON_PAGEABLE";
    public enum Scene
    {
        RoyalSalon,
        PetHouse
    };

    public Scene mScene;

    private IPsdkLocationManagerService mLocationManager;
    private IPsdkAnalytics mAnalytics;

    private bool mWasVisible;
    private bool mIsClickable;

    /// <summary>
    /// Indexed by (int)mScene, so the order must match the Scene enum (RoyalSalon 0, PetHouse 1). A
    /// new enum value needs an entry here and in CLICK_EVENTS, or the lookup throws an out-of-range
    /// exception.
    /// </summary>
    private readonly string[] IMPRESSION_EVENTS = { "Royal Salon_cp_button_Imp", "Pet House_cp_button_Imp" };
    private readonly string[] CLICK_EVENTS = { "Royal Salon_cp_button_click", "Pet House_cp_button_click" };

    private void OnButtonClicked()
    {
        if (!mIsClickable)
            return;

        if (!mLocationManager.IsLocationReady(LOCATION))
            return;

        // Cleared before Show, so any further tap does nothing until OnLocationClosed sees this
        // same location close.
        mIsClickable = false;

        LogClickEvent();

        mLocationManager.ReportLocation(LOCATION);
        mLocationManager.Show(LOCATION);
    }

    private void Awake()
    {
        var tButton = GetComponentInChildren<GameUISpriteIDButton>();
        tButton.onWidgetClicked += OnWidgetClicked;
        tButton.onWidgetPressed += OnWidgetPressed;

        mLocationManager = PSDKMgr.Instance.GetLocationManagerService();
        mAnalytics = PSDKMgr.Instance.GetAnalyticsService();

        // Hides the button before the first UpdateState. Because mWasVisible starts false, a
        // location that is already ready is shown and logs one impression; otherwise the button
        // stays hidden.
        ShowButton(false);

        mIsClickable = true;

        UpdateState();
    }

    private void Start()
    {
        PsdkEventSystem.Instance.onLocationLoadedEvent += OnLocationLoaded;
        PsdkEventSystem.Instance.onClosedEvent += OnLocationClosed;
    }

    private void OnDestroy()
    {
        // Must find the same button as Awake so the handlers are removed from it, also while
        // ShowButton keeps it hidden.
        var tButton = GetComponentInChildren<GameUISpriteIDButton>(true);
        tButton.onWidgetClicked -= OnWidgetClicked;
        tButton.onWidgetPressed -= OnWidgetPressed;

        PsdkEventSystem.Instance.onLocationLoadedEvent -= OnLocationLoaded;
        PsdkEventSystem.Instance.onClosedEvent -= OnLocationClosed;
    }

    #region event handlers
    private void OnWidgetClicked(TallenorUIWidget<TallenorUISpriteButtonData> button)
    {
        OnButtonClicked();
    }

    private void OnWidgetPressed(TallenorUIWidget<TallenorUISpriteButtonData> button, bool isDown)
    {
        button.Pressed = isDown;
    }

    private void OnLocationLoaded(string location, long attributes)
    {
        UpdateState();
    }

    private void OnLocationFailed(string location, string error)
    {
    }

    private void OnLocationClosed(string location, long attributes)
    {
        if (location == LOCATION)
            mIsClickable = true;
    }

    #endregion

    private void UpdateState()
    {
        bool tIsVisible = mLocationManager.IsLocationReady(LOCATION);

        // Acts only on a change, so a load event for any location logs no extra impression while
        // the button is already shown.
        if (mWasVisible == tIsVisible)
            return;

        mWasVisible = tIsVisible;
        ShowButton(tIsVisible);

        if (tIsVisible)
            LogImpressionEvent();
    }

    private void ShowButton(bool isVisible)
    {
        var tChild = transform.GetChild(0);

        if (tChild != null)
            tChild.gameObject.SetActive(isVisible);
    }

    private void LogImpressionEvent()
    {
        mAnalytics.LogEvent(1, "cp_button_Imp");
        mAnalytics.LogEvent(1, IMPRESSION_EVENTS[(int)mScene]);
    }

    private void LogClickEvent()
    {
        mAnalytics.LogEvent(1, "cp_button_click");
        mAnalytics.LogEvent(1, CLICK_EVENTS[(int)mScene]);
    }
}
