// Stand-in for NGUI (the Unity UI plugin): widgets hold their values, UICamera and UIEventListener deliver the
// press and click that the player sends (NGUI's OnPress/OnClick messages), tweens and spring panels run over
// frames, Localization returns the key when it has no entry. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public int depth;
    public bool autoResizeBoxCollider;
    public Vector2 localSize => new Vector2(width, height);
    public virtual Texture mainTexture { get; set; }
    public void SetDimensions(int w, int h) { width = w; height = h; }
    /// <summary>
    /// Empty here; NGUI's UIWidget also snaps the widget's position and size to whole pixels.
    /// </summary>
    public virtual void MakePixelPerfect() { }
}

[Serializable]
public class UISpriteData
{
    public string name;
    public int x, y, width, height;
    public int paddingLeft, paddingRight, paddingTop, paddingBottom;
}

public class UIAtlas : MonoBehaviour
{
    public Material spriteMaterial;
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    public Texture texture => spriteMaterial != null ? spriteMaterial.mainTexture : null;
    public UISpriteData GetSprite(string pName) => spriteList.FirstOrDefault(s => s.name == pName);
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
    public UISpriteData GetAtlasSprite() => atlas != null ? atlas.GetSprite(spriteName) : null;
    public override Texture mainTexture { get => atlas?.texture; set { } }
    public override void MakePixelPerfect()
    {
        UISpriteData sd = GetAtlasSprite();
        // NGUI also adds the sprite's padding to the size and keeps the size of sliced and tiled
        // sprites; this stub uses only the raw sprite width and height.
        if (sd != null) SetDimensions(sd.width, sd.height);
    }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UITexture : UIWidget
{
    public Texture texture;
    public Rect uvRect = new Rect(0, 0, 1, 1);
    public override Texture mainTexture { get => texture; set => texture = value; }
    public override void MakePixelPerfect()
    {
        if (texture != null) SetDimensions(texture.width, texture.height);
    }
}

public class UIPanel : MonoBehaviour
{
    public Vector2 clipOffset;
    public Vector4 baseClipRegion = new Vector4(0, 0, 300, 600);
    public int depth;
}

public class UIScrollView : MonoBehaviour { }

/// <summary>Lays its active children out in rows when repositionNow is set.</summary>
public class UIGrid : MonoBehaviour
{
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
    public float cellWidth = 200;
    public float cellHeight = 200;
    public int maxPerLine;
    public Sorting sorting = Sorting.None;
    public bool repositionNow;

    void Update()
    {
        if (repositionNow) { repositionNow = false; Reposition(); }
    }

    public void Reposition()
    {
        List<Transform> tChildren = transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
        // Horizontal, Vertical and Custom sorting are ignored here and keep child order, unlike
        // NGUI, which sorts by x, by y or with its custom sort callback.
        if (sorting == Sorting.Alphabetic) tChildren = tChildren.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
        for (int i = 0; i < tChildren.Count; i++)
        {
            int tLine = maxPerLine > 0 ? i / maxPerLine : 0, tColumn = maxPerLine > 0 ? i % maxPerLine : i;
            tChildren[i].localPosition = new Vector3(cellWidth * tColumn, -cellHeight * tLine, tChildren[i].localPosition.z);
        }
    }
}

public class EventDelegate
{
    public delegate void Callback();
    readonly Callback mCallback;
    public EventDelegate(Callback callback) { mCallback = callback; }
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate d = new EventDelegate(callback);
        list.Add(d);
        return d;
    }
    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray()) d.mCallback?.Invoke();
    }
}

public class UIProgressBar : UIWidget
{
    public delegate void OnDragFinished();
    public static UIProgressBar current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public OnDragFinished onDragFinished;
    float mValue;
    public float value
    {
        get => mValue;
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == mValue) return;
            mValue = v;
            current = this;
            EventDelegate.Execute(onChange);
            current = null;
        }
    }
}

public class UIPlaySound : MonoBehaviour
{
    public AudioClip audioClip;
}

/// <summary>Delivers NGUI's touch messages to a widget's game object.</summary>
public class UICamera : MonoBehaviour
{
    public bool useTouch = true;
    public bool useMouse = true;
    public bool allowMultiTouch = true;

    /// <summary>Whether any UI camera takes input (a session-start ad turns them off).</summary>
    public static bool InputEnabled => UnityEngine.Object.FindObjectsOfType<UICamera>().All(c => c.useTouch || c.useMouse);

    /// <summary>The widget collider under a screen point, the topmost (highest depth, then latest) first.</summary>
    public static GameObject Raycast(Vector3 inPos)
    {
        GameObject tHit = null;
        int tBestDepth = int.MinValue;
        foreach (UICamera uiCam in UnityEngine.Object.FindObjectsOfType<UICamera>())
        {
            Camera cam = uiCam.GetComponent<Camera>();
            if (cam == null || !uiCam.enabled) continue;
            foreach (BoxCollider box in UnityEngine.Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || (cam.cullingMask & (1 << box.gameObject.layer)) == 0) continue;
                Vector3 a = cam.WorldToScreenPoint(box.transform.TransformPoint(box.center - box.size * 0.5f));
                Vector3 b = cam.WorldToScreenPoint(box.transform.TransformPoint(box.center + box.size * 0.5f));
                if (inPos.x < Mathf.Min(a.x, b.x) || inPos.x > Mathf.Max(a.x, b.x) || inPos.y < Mathf.Min(a.y, b.y) || inPos.y > Mathf.Max(a.y, b.y)) continue;
                UIWidget w = box.GetComponent<UIWidget>();
                int tDepth = w != null ? w.depth : 0;
                if (tDepth >= tBestDepth) { tBestDepth = tDepth; tHit = box.gameObject; }
            }
        }
        return tHit;
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null) return;
        if (obj == null) go.SendMessage(funcName); else go.SendMessage(funcName, obj);
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public VoidDelegate onClick;
    public BoolDelegate onPress;

    void OnClick() { onClick?.Invoke(gameObject); }
    void OnPress(bool isPressed) { onPress?.Invoke(gameObject, isPressed); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener l = go.GetComponent<UIEventListener>();
        return l != null ? l : go.AddComponent<UIEventListener>();
    }
}

/// <summary>Runs its value from "from" to "to" over duration seconds while enabled, then disables itself.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1;
    public bool ignoreTimeScale = true;
    float mFactor;
    int mDirection = 1;

    public float tweenFactor { get => mFactor; set { mFactor = Mathf.Clamp01(value); Sample(mFactor); } }
    public void PlayForward() { mDirection = 1; enabled = true; }
    public void PlayReverse() { mDirection = -1; enabled = true; }

    /// <summary>
    /// Plays once with linear steps; NGUI's tweener also has loop and ping-pong styles, a start
    /// delay and an animation curve.
    /// </summary>
    void Update()
    {
        float tDelta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        mFactor = duration <= 0 ? (mDirection > 0 ? 1 : 0) : Mathf.Clamp01(mFactor + mDirection * tDelta / duration);
        Sample(mFactor);
        if (mDirection > 0 ? mFactor >= 1 : mFactor <= 0) enabled = false;
    }

    protected abstract void Sample(float pFactor);
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void Sample(float pFactor) => transform.localPosition = from + (to - from) * pFactor;
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void Sample(float pFactor) => transform.localScale = from + (to - from) * pFactor;
}

/// <summary>Moves a panel to its target a little each frame and reports when it is there.</summary>
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();
    public Vector3 target;
    public float strength = 10;
    public OnFinished onFinished;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        Vector3 tBefore = transform.localPosition;
        Vector3 tAfter = Vector3.Lerp(tBefore, target, strength * Time.unscaledDeltaTime);
        if ((tAfter - target).sqrMagnitude < 0.01f) tAfter = target;
        transform.localPosition = tAfter;
        UIPanel tPanel = GetComponent<UIPanel>();
        if (tPanel != null) tPanel.clipOffset -= new Vector2(tAfter.x - tBefore.x, tAfter.y - tBefore.y);
        if (tAfter == target)
        {
            enabled = false;
            OnFinished tDone = onFinished;
            onFinished = null;
            tDone?.Invoke();
        }
    }
}

public static class Localization
{
    static readonly Dictionary<string, string> sEntries = new Dictionary<string, string>();
    public static bool localizationHasBeenSet;
    public static string language { get; set; } = "language_en";
    public static string Get(string key) => key != null && sEntries.TryGetValue(key, out string v) ? v : key;
}

public static class NGUITools
{
    public static Camera FindCameraForLayer(int layer)
    {
        Camera[] tCameras = UnityEngine.Object.FindObjectsOfType<Camera>();
        return tCameras.FirstOrDefault(c => (c.cullingMask & (1 << layer)) != 0) ?? tCameras.FirstOrDefault();
    }

    public static AudioSource PlaySound(AudioClip clip)
    {
        // NGUI plays the clip through an AudioSource and returns it; this stub only logs and
        // always returns null.
        if (clip == null) return null;
        Debug.Log("NGUITools.PlaySound " + clip.name);
        return null;
    }
}

public static class NGUIMath
{
    /// <summary>World bounds of the widgets under pTrans.</summary>
    public static Bounds CalculateAbsoluteWidgetBounds(Transform pTrans)
    {
        UIWidget[] tWidgets = pTrans.GetComponentsInChildren<UIWidget>();
        if (tWidgets.Length == 0) return new Bounds(pTrans.position, Vector3.zero);
        Bounds b = default;
        bool tFirst = true;
        foreach (UIWidget w in tWidgets)
        {
            Vector3 s = w.transform.lossyScale, c = w.transform.position;
            Vector3 h = new Vector3(w.width * s.x / 2, w.height * s.y / 2, 0);
            if (tFirst) { b = new Bounds(c, Vector3.zero); tFirst = false; }
            b.Encapsulate(c - h);
            b.Encapsulate(c + h);
        }
        return b;
    }
}

public static class NGUIDebug
{
    public static void Log(string text) => Debug.Log(text);
}
