// Stand-in for iTween (the Unity tweening plugin): MoveTo, ScaleTo, ScaleFrom and AudioTo run their value to
// the end over the given time, in a straight line; the ease type is held and not applied.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutQuad, easeOutCubic, easeInBack, easeOutBack, easeOutBounce, easeInOutElastic }

    enum Kind { Move, Scale, Audio }
    Kind mKind;
    bool mLocal, mIgnoreTimeScale;
    Vector3 mFrom, mTo;
    float mFromVolume, mToVolume, mTime, mElapsed;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    /// <summary>
    /// Only the time, islocal and ignoretimescale keys are read; iTween also honours keys such as
    /// delay and oncomplete, which this stub ignores, so no completion message is ever sent.
    /// </summary>
    static float Number(Hashtable h, string key, float fallback) => h.ContainsKey(key) ? System.Convert.ToSingle(h[key]) : fallback;
    static bool Flag(Hashtable h, string key) => h.ContainsKey(key) && (bool)h[key];

    static iTween Launch(GameObject target, Kind kind, Hashtable args)
    {
        foreach (iTween old in target.GetComponents<iTween>()) if (old.mKind == kind) Destroy(old);
        iTween t = target.AddComponent<iTween>();
        t.mKind = kind;
        t.mTime = Number(args, "time", 1);
        t.mLocal = Flag(args, "islocal");
        t.mIgnoreTimeScale = Flag(args, "ignoretimescale");
        return t;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) => MoveTo(target, Hash("position", position, "time", time));
    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween t = Launch(target, Kind.Move, args);
        t.mFrom = t.mLocal ? target.transform.localPosition : target.transform.position;
        t.mTo = (Vector3)args["position"];
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time) => ScaleTo(target, Hash("scale", scale, "time", time));
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        iTween t = Launch(target, Kind.Scale, args);
        t.mFrom = target.transform.localScale;
        t.mTo = (Vector3)args["scale"];
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        iTween t = Launch(target, Kind.Scale, args);
        t.mTo = target.transform.localScale;
        t.mFrom = (Vector3)args["scale"];
        target.transform.localScale = t.mFrom;
    }

    public static void AudioTo(GameObject target, Hashtable args)
    {
        iTween t = Launch(target, Kind.Audio, args);
        AudioSource a = target.GetComponent<AudioSource>();
        t.mFromVolume = a != null ? a.volume : 0;
        // With no volume key this stub fades to 1; iTween keeps the source's current volume and
        // also tweens pitch, which is never touched here.
        t.mToVolume = Number(args, "volume", 1);
    }

    void Update()
    {
        mElapsed += mIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float f = mTime <= 0 ? 1 : Mathf.Clamp01(mElapsed / mTime);
        Vector3 v = mFrom + (mTo - mFrom) * f;
        switch (mKind)
        {
            case Kind.Move: if (mLocal) transform.localPosition = v; else transform.position = v; break;
            case Kind.Scale: transform.localScale = v; break;
            case Kind.Audio: AudioSource a = GetComponent<AudioSource>(); if (a != null) a.volume = Mathf.Lerp(mFromVolume, mToVolume, f); break;
        }
        if (f >= 1) Destroy(this);
    }
}
