// Stand-in for the Unity engine (UnityEngine.dll): the player loop that the real engine runs natively.
// It keeps the scene's objects, sends the messages (Awake, OnEnable, Start, Update, ...), runs the coroutines,
// instantiates and destroys objects, loads scenes and resources. The player (stubs/UnityPlayer) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameStep = 1f / 30f;

        static readonly List<GameObject> sRoots = new List<GameObject>();
        static readonly Dictionary<int, string> sSceneNames = new Dictionary<int, string>();
        static readonly Dictionary<string, Action> sSceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<Object>> sResourceFactories = new Dictionary<string, Func<Object>>();
        static readonly List<Func<string, Type, Object>> sResourceResolvers = new List<Func<string, Type, Object>>();
        static readonly Dictionary<string, Object> sResourceCache = new Dictionary<string, Object>();
        static readonly List<Object> sDestroyQueue = new List<Object>();
        static readonly List<Component> sPendingAwake = new List<Component>();
        static int sSuspendMessages;
        static int sCreatingAssets;
        static string sPendingScene;

        /// <summary>Every line that Debug printed, in order.</summary>
        public static readonly List<string> LogLines = new List<string>();
        /// <summary>Exceptions thrown by scripts (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static Action<string> Output = Console.WriteLine;
        public static string ActiveSceneName { get; private set; } = "";
        public static int ActiveSceneIndex { get; private set; } = -1;
        public static bool QuitRequested { get; internal set; }
        /// <summary>
        /// Resources are read as loose files from a Resources folder next to the program, whereas
        /// Unity's Resources.Load reads assets that were packed into the build.
        /// </summary>
        public static string ResourcesFolder => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Starts a fresh world whose saved data lives in pDataFolder.</summary>
        public static void Reset(string pDataFolder)
        {
            foreach (GameObject go in sRoots.ToArray()) DestroyNow(go);
            sRoots.Clear(); sSceneNames.Clear(); sSceneBuilders.Clear(); sResourceFactories.Clear(); sResourceResolvers.Clear();
            sResourceCache.Clear(); sDestroyQueue.Clear(); sPendingAwake.Clear(); LogLines.Clear(); Exceptions.Clear();
            sSuspendMessages = 0; sCreatingAssets = 0; sPendingScene = null; ActiveSceneName = ""; ActiveSceneIndex = -1; QuitRequested = false;
            Application.SetDataFolder(pDataFolder);
            PlayerPrefs.Load();
            Time.Reset();
            Input.Reset();
            // The random generator is reseeded with the fixed value 1 on every reset, so runs
            // repeat exactly; Unity seeds it with an arbitrary value at startup.
            Random.InitState(1);
        }

        #region Registration by the player
        public static void RegisterScene(int pIndex, string pName, Action pBuild) { sSceneNames[pIndex] = pName; sSceneBuilders[pName] = pBuild; }
        public static void RegisterResource(string pPath, Func<Object> pFactory) => sResourceFactories[pPath] = pFactory;
        public static void RegisterResourceResolver(Func<string, Type, Object> pResolver) => sResourceResolvers.Add(pResolver);

        /// <summary>Builds objects that are assets (prefabs): they are not in the scene and get no messages.</summary>
        public static T CreateAsset<T>(Func<T> pBuild)
        {
            sCreatingAssets++;
            try { return pBuild(); } finally { sCreatingAssets--; }
        }
        #endregion

        #region Scene
        internal static void Register(GameObject go)
        {
            if (sCreatingAssets > 0) { go.mIsAsset = true; return; }
            if (!go.mIsAsset && !sRoots.Contains(go)) sRoots.Add(go);
        }
        internal static void Unregister(GameObject go) => sRoots.Remove(go);
        internal static IEnumerable<GameObject> SceneRoots() => sRoots.ToArray().Where(g => !g.mDestroyed);
        internal static IEnumerable<GameObject> Walk(GameObject root)
        {
            yield return root;
            foreach (Transform c in root.transform.mChildren.ToArray())
                foreach (GameObject g in Walk(c.gameObject)) yield return g;
        }
        public static IEnumerable<GameObject> AllSceneObjects() => SceneRoots().SelectMany(Walk).Where(g => !g.mDestroyed);

        public static void LoadScene(string pName)
        {
            if (!sSceneBuilders.ContainsKey(pName)) { Debug.LogError("Scene '" + pName + "' couldn't be loaded because it has not been added to the build settings."); return; }
            sPendingScene = pName;
        }
        public static void LoadScene(int pIndex)
        {
            if (!sSceneNames.TryGetValue(pIndex, out string tName)) { Debug.LogError("Scene with build index " + pIndex + " couldn't be loaded."); return; }
            sPendingScene = tName;
        }
        static void DoLoadScene(string pName)
        {
            foreach (GameObject root in sRoots.ToArray()) if (!root.mDontDestroyOnLoad) DestroyNow(root);
            ActiveSceneName = pName;
            ActiveSceneIndex = sSceneNames.FirstOrDefault(p => p.Value == pName, new KeyValuePair<int, string>(-1, pName)).Key;
            sSuspendMessages++;
            try { sSceneBuilders[pName](); }
            finally { sSuspendMessages--; }
            FlushAwake();
        }
        #endregion

        #region Messages
        static readonly Dictionary<(Type, string, int), MethodInfo> sMethodCache = new Dictionary<(Type, string, int), MethodInfo>();
        static MethodInfo FindMethod(Type t, string pName, int pArgs)
        {
            if (sMethodCache.TryGetValue((t, pName, pArgs), out MethodInfo m)) return m;
            for (Type c = t; c != null && m == null; c = c.BaseType)
                m = c.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == pName && x.GetParameters().Length == pArgs && !x.IsGenericMethod);
            return sMethodCache[(t, pName, pArgs)] = m;
        }

        internal static object Invoke(object pTarget, string pName, object pArg, bool pHasArg, bool pRequire)
        {
            MethodInfo m = FindMethod(pTarget.GetType(), pName, pHasArg ? 1 : 0) ?? (pHasArg ? null : FindMethod(pTarget.GetType(), pName, 1));
            if (m == null)
            {
                if (pRequire) Debug.LogError("Method '" + pName + "' not found on " + pTarget.GetType().Name);
                return null;
            }
            object[] tArgs = m.GetParameters().Length == 0 ? null : new[] { pArg };
            try { return m.Invoke(pTarget, tArgs); }
            catch (TargetInvocationException e) { ReportException(e.InnerException); return null; }
        }

        static void Message(MonoBehaviour mb, string pName)
        {
            object r = Invoke(mb, pName, null, false, false);
            if (r is IEnumerator e && !mb.mDestroyed) StartCoroutine(mb, e, pName);
        }

        public static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Print("Exception: " + e);
        }

        internal static void Print(string pLine)
        {
            LogLines.Add(pLine);
            Output?.Invoke(pLine);
        }

        internal static void SendMessage(GameObject go, string pName, object pArg, bool pHasArg)
        {
            foreach (Component c in go.mComponents.ToArray())
                if (c is MonoBehaviour mb && !mb.mDestroyed) Invoke(mb, pName, pArg, pHasArg, false);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.gameObject.mIsAsset) return;
            if (sSuspendMessages > 0) { sPendingAwake.Add(c); return; }
            if (c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.mDestroyed) return;
            if (!mb.mAwoken) { mb.mAwoken = true; Message(mb, "Awake"); }
            if (mb.mEnabled && !mb.mDestroyed && mb.gameObject.activeInHierarchy) Message(mb, "OnEnable");
        }

        static void FlushAwake()
        {
            while (sPendingAwake.Count > 0 && sSuspendMessages == 0)
            {
                Component[] tPending = sPendingAwake.ToArray();
                sPendingAwake.Clear();
                foreach (Component c in tPending)
                    if (c is MonoBehaviour mb && mb.gameObject.activeInHierarchy && !mb.mAwoken) Wake(mb);
            }
        }

        static IEnumerable<GameObject> WalkActiveBelow(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform.mChildren.ToArray())
                if (c.gameObject.mActiveSelf)
                    foreach (GameObject g in WalkActiveBelow(c.gameObject)) yield return g;
        }

        internal static void OnActiveChanged(GameObject go, bool pActive)
        {
            if (go.mIsAsset) return;
            foreach (GameObject g in WalkActiveBelow(go).ToArray())
                foreach (Component c in g.mComponents.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    if (pActive)
                    {
                        if (sSuspendMessages > 0) sPendingAwake.Add(c); else Wake(mb);
                    }
                    else
                    {
                        foreach (Coroutine co in mb.mCoroutines.ToArray()) StopCoroutine(co);
                        if (mb.mEnabled && mb.mAwoken) Message(mb, "OnDisable");
                    }
                }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.gameObject == null || !b.gameObject.activeInHierarchy || !mb.mAwoken) return;
            Message(mb, b.mEnabled ? "OnEnable" : "OnDisable");
        }

        static List<MonoBehaviour> ActiveBehaviours() =>
            AllSceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.mComponents).OfType<MonoBehaviour>().ToList();

        /// <summary>Sends a message to every active behaviour (OnApplicationPause, OnApplicationFocus, ...).</summary>
        public static void BroadcastToAll(string pName, object pArg)
        {
            foreach (MonoBehaviour mb in ActiveBehaviours()) if (!mb.mDestroyed && mb.mEnabled) Invoke(mb, pName, pArg, true, false);
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour pOwner, IEnumerator pRoutine, string pMethodName)
        {
            if (pRoutine == null) return null;
            if (pOwner.mDestroyed || pOwner.gameObject == null || !pOwner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + pOwner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { mOwner = pOwner, mRoutine = pRoutine, mMethodName = pMethodName };
            pOwner.mCoroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            c.mDone = true;
            c.mOwner.mCoroutines.Remove(c);
        }

        static void Advance(Coroutine c)
        {
            if (c.mDone) return;
            c.mWaitKind = Coroutine.WaitKind.Running;
            bool tMoved;
            try { tMoved = c.mRoutine.MoveNext(); }
            catch (Exception e) { ReportException(e); tMoved = false; }
            if (c.mDone) return;
            if (!tMoved) { Finish(c); return; }
            object y = c.mRoutine.Current;
            c.mFrame = Time.frameCount;
            switch (y)
            {
                case WaitForSeconds w: c.mWaitKind = Coroutine.WaitKind.Time; c.mWaitUntil = Time.time + w.mSeconds; break;
                case WaitForEndOfFrame _: c.mWaitKind = Coroutine.WaitKind.EndOfFrame; break;
                case Coroutine child: WaitOn(c, child); break;
                case CustomYieldInstruction ci: c.mWaitKind = Coroutine.WaitKind.Predicate; c.mPredicate = ci; break;
                case IEnumerator e: WaitOn(c, StartCoroutine(c.mOwner, e, null)); break;
                default: c.mWaitKind = Coroutine.WaitKind.NextFrame; break;
            }
        }

        static void WaitOn(Coroutine c, Coroutine child)
        {
            if (child == null || child.mDone) { c.mWaitKind = Coroutine.WaitKind.NextFrame; return; }
            c.mWaitKind = Coroutine.WaitKind.Child;
            child.mWaiter = c;
        }

        static void Finish(Coroutine c)
        {
            c.mDone = true;
            c.mOwner.mCoroutines.Remove(c);
            if (c.mWaiter != null && !c.mWaiter.mDone && c.mWaiter.mWaitKind == Coroutine.WaitKind.Child) Advance(c.mWaiter);
        }

        static void RunCoroutines(bool pEndOfFrame)
        {
            foreach (MonoBehaviour mb in ActiveBehaviours())
                foreach (Coroutine c in mb.mCoroutines.ToArray())
                {
                    if (c.mDone || c.mFrame == Time.frameCount && c.mWaitKind != Coroutine.WaitKind.EndOfFrame) continue;
                    bool tReady = pEndOfFrame ? c.mWaitKind == Coroutine.WaitKind.EndOfFrame
                        : c.mWaitKind == Coroutine.WaitKind.NextFrame
                          || c.mWaitKind == Coroutine.WaitKind.Time && Time.time >= c.mWaitUntil
                          || c.mWaitKind == Coroutine.WaitKind.Predicate && !c.mPredicate.keepWaiting;
                    if (tReady && mb.gameObject.activeInHierarchy) Advance(c);
                }
        }

        internal static IEnumerator InvokeLater(MonoBehaviour mb, string pName, float pDelay)
        {
            yield return new WaitForSeconds(pDelay);
            Invoke(mb, pName, null, false, true);
        }
        #endregion

        #region Instantiate and destroy
        internal static Object Instantiate(Object pOriginal, Transform pParent)
        {
            if (pOriginal == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject tSource = pOriginal as GameObject ?? (pOriginal as Component)?.gameObject;
            if (tSource == null)
            {
                Object tAsset = pOriginal.ShallowCopy();
                tAsset.name = pOriginal.name + "(Clone)";
                if (tAsset is ICloneAware ca) ca.OnCloned();
                return tAsset;
            }
            Dictionary<Object, Object> tMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject tRoot = CloneTree(tSource, tMap);
            tRoot.name = tSource.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> p in tMap.ToArray())
                if (p.Key is Component src && !(src is Transform)) CopyFields(src, (Component)p.Value, tMap);
            bool tAsAsset = sCreatingAssets > 0;
            foreach (GameObject g in Walk(tRoot)) g.mIsAsset = tAsAsset;
            if (pParent != null) { tRoot.transform.mParent = pParent; pParent.mChildren.Add(tRoot.transform); tRoot.mIsAsset = pParent.gameObject.mIsAsset; foreach (GameObject g in Walk(tRoot)) g.mIsAsset = tRoot.mIsAsset; }
            else Register(tRoot);
            if (!tRoot.mIsAsset)
            {
                foreach (GameObject g in Walk(tRoot))
                    foreach (Component c in g.mComponents)
                        if (c is MonoBehaviour) sPendingAwake.Add(c);
                if (sSuspendMessages == 0) FlushAwake();
            }
            return tMap[pOriginal];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> pMap)
        {
            GameObject go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            go.mActiveSelf = src.mActiveSelf;
            go.mIsAsset = true;
            pMap[src] = go;
            pMap[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.mComponents)
            {
                if (c is Transform || c.mDestroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.mGameObject = go;
                if (c is Behaviour b) ((Behaviour)nc).mEnabled = b.mEnabled;
                go.mComponents.Add(nc);
                pMap[c] = nc;
            }
            foreach (Transform child in src.transform.mChildren)
            {
                if (child.mDestroyed) continue;
                GameObject ng = CloneTree(child.gameObject, pMap);
                ng.transform.mParent = go.transform;
                go.transform.mChildren.Add(ng.transform);
            }
            return go;
        }

        static readonly HashSet<Type> sCoreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        static void CopyFields(object src, object dst, Dictionary<Object, Object> pMap)
        {
            for (Type t = src.GetType(); t != null && !sCoreTypes.Contains(t) && t != typeof(object); t = t.BaseType)
            {
                bool tNative = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !(tNative || IsSerialized(f))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), pMap, tNative));
                }
            }
            if (dst is ICloneAware ca) ca.OnCloned();
        }

        static bool IsSerialized(FieldInfo f) =>
            !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && IsSerializableType(f.FieldType);

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !t.IsArray) return false;
            if (t.IsArray) return IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsValueType && t.Namespace == "UnityEngine" || t.IsSerializable;
        }

        static object CopyValue(object v, Dictionary<Object, Object> pMap, bool pShallow)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return pMap.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
            }
            Type t = v.GetType();
            if (pShallow || t.IsPrimitive || t.IsEnum || t.IsValueType && t.Namespace == "UnityEngine") return v;
            if (v is Array a)
            {
                Array tCopy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) tCopy.SetValue(CopyValue(a.GetValue(i), pMap, false), i);
                return tCopy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList tList = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) tList.Add(CopyValue(e, pMap, false));
                return tList;
            }
            if (!IsSerializableType(t)) return v;
            object tObj = RuntimeHelpers.GetUninitializedObject(t);
            for (Type c = t; c != null && c != typeof(object); c = c.BaseType)
                foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(tObj, IsSerialized(f) ? CopyValue(f.GetValue(v), pMap, false) : f.GetValue(v));
            return tObj;
        }

        internal static void Destroy(Object o)
        {
            if (o == null || o.mDestroyPending) return;
            o.mDestroyPending = true;
            sDestroyQueue.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.mDestroyed) return;
            if (o is GameObject go)
            {
                foreach (GameObject g in Walk(go).Reverse().ToArray())
                    foreach (Component c in g.mComponents.ToArray()) DestroyComponent(c, false);
                if (go.transform.mParent != null) go.transform.mParent.mChildren.Remove(go.transform);
                sRoots.Remove(go);
                foreach (GameObject g in Walk(go).ToArray()) { g.mDestroyed = true; foreach (Component c in g.mComponents) c.mDestroyed = true; }
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                DestroyComponent(c, true);
            }
            else o.mDestroyed = true;
        }

        static void DestroyComponent(Component c, bool pRemove)
        {
            if (c.mDestroyed) return;
            if (c is MonoBehaviour mb)
            {
                foreach (Coroutine co in mb.mCoroutines.ToArray()) StopCoroutine(co);
                if (mb.mAwoken && mb.mEnabled && mb.gameObject.activeInHierarchy) Message(mb, "OnDisable");
                if (mb.mAwoken) Invoke(mb, "OnDestroy", null, false, false);
            }
            if (pRemove) { c.gameObject.mComponents.Remove(c); c.mDestroyed = true; }
        }
        #endregion

        #region Resources
        internal static Object LoadResource(string pPath, Type pType)
        {
            pPath = pPath.Replace('\\', '/');
            string tKey = pPath + "|" + pType?.Name;
            if (sResourceCache.TryGetValue(tKey, out Object tCached) && tCached != null) return tCached;
            Object o = null;
            if (sResourceFactories.TryGetValue(pPath, out Func<Object> f)) o = CreateAsset(f);
            foreach (Func<string, Type, Object> r in sResourceResolvers) { if (o != null) break; o = CreateAsset(() => r(pPath, pType)); }
            if (o == null) o = LoadResourceFile(pPath, pType);
            if (o != null && pType != null && !pType.IsInstanceOfType(o))
                o = o is GameObject g && typeof(Component).IsAssignableFrom(pType) ? g.GetComponent(pType) : null;
            if (o != null) sResourceCache[tKey] = o;
            return o;
        }

        static Object LoadResourceFile(string pPath, Type pType)
        {
            string tDir = Path.Combine(ResourcesFolder, Path.GetDirectoryName(pPath) ?? "");
            if (!Directory.Exists(tDir)) return null;
            string tFile = Directory.GetFiles(tDir, Path.GetFileName(pPath) + ".*").OrderBy(x => x).FirstOrDefault();
            if (tFile == null) return null;
            string tExt = Path.GetExtension(tFile).ToLowerInvariant();
            Object o;
            // Audio files (.wav, .ogg, .mp3) give an empty AudioClip and their contents are never
            // read, unlike Unity, where the loaded clip carries the imported sound.
            if (tExt == ".png") o = Texture2D.FromPng(File.ReadAllBytes(tFile));
            else if (tExt == ".wav" || tExt == ".ogg" || tExt == ".mp3") o = new AudioClip();
            else o = new TextAsset(File.ReadAllBytes(tFile));
            o.name = Path.GetFileName(pPath);
            return o;
        }
        #endregion

        #region Frames
        /// <summary>Runs one frame of the player loop.</summary>
        public static void Step()
        {
            // Input comes between frames, as if in the last frame's update: what it destroyed goes before the next scene loads.
            FlushDestroyQueue();
            Time.Advance();
            if (sPendingScene != null) { string tScene = sPendingScene; sPendingScene = null; DoLoadScene(tScene); }
            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (!mb.mStarted && mb.mAwoken && mb.mEnabled && !mb.mDestroyed && mb.gameObject.activeInHierarchy) { mb.mStarted = true; Message(mb, "Start"); }
            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (mb.mStarted && mb.mEnabled && !mb.mDestroyed && mb.gameObject.activeInHierarchy) Invoke(mb, "Update", null, false, false);
            RunCoroutines(false);
            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (mb.mStarted && mb.mEnabled && !mb.mDestroyed && mb.gameObject.activeInHierarchy) Invoke(mb, "LateUpdate", null, false, false);
            foreach (Animation a in AllSceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.mComponents).OfType<Animation>().ToList()) a.Tick();
            // As in Unity: what Destroy asked for goes after the update loop and before the frame is drawn, so
            // the coroutines that wait for the end of the frame resume after it.
            FlushDestroyQueue();
            RunCoroutines(true);
            Input.EndFrame();
        }

        static void FlushDestroyQueue()
        {
            foreach (Object o in sDestroyQueue.ToArray()) DestroyNow(o);
            sDestroyQueue.Clear();
        }

        /// <summary>Runs frames for pSeconds of unscaled time.</summary>
        public static void Run(float pSeconds)
        {
            int tFrames = Math.Max(1, (int)Math.Round(pSeconds / FrameStep));
            for (int i = 0; i < tFrames && !QuitRequested; i++) Step();
        }
        #endregion
    }

    /// <summary>Native objects whose containers must not be shared with the original after a copy.</summary>
    internal interface ICloneAware { void OnCloned(); }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind { Running, NextFrame, Time, EndOfFrame, Child, Predicate }
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal string mMethodName;
        internal bool mDone;
        internal WaitKind mWaitKind;
        internal float mWaitUntil;
        internal int mFrame;
        internal Coroutine mWaiter;
        internal CustomYieldInstruction mPredicate;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> mPredicate;
        public WaitUntil(Func<bool> predicate) { mPredicate = predicate; }
        public override bool keepWaiting => !mPredicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone is always true and progress always 1 in this stub; in Unity an operation reports
        /// false and a progress rising from 0 until it has completed.
        /// </summary>
        public bool isDone => true;
        public float progress => 1;
    }
}
