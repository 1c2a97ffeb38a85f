// Stand-in for the Unity engine (UnityEngine.dll): time, application, screen, saved preferences, resources,
// logging, input, device information and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// A fixed step per frame here, not the measured length of the last frame as in Unity.
        /// </summary>
        public static float unscaledDeltaTime => Engine.FrameStep;
        /// <summary>
        /// Counts the same fixed frame steps as unscaledTime, so unlike Unity's
        /// realtimeSinceStartup it does not follow the wall clock.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }
        internal static void Reset() { time = 0; deltaTime = 0; unscaledTime = 0; timeScale = 1; frameCount = 0; }
        internal static void Advance()
        {
            frameCount++;
            deltaTime = Engine.FrameStep * timeScale;
            time += deltaTime;
            unscaledTime += Engine.FrameStep;
        }
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android, WindowsPlayer, LinuxPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Chinese, English, Japanese, Korean, Russian, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Application
    {
        static string sDataFolder;
        internal static void SetDataFolder(string pFolder)
        {
            sDataFolder = Path.GetFullPath(pFolder);
            Directory.CreateDirectory(persistentDataPath);
        }
        /// <summary>The build that the scripts are written for.</summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>Laid out as on an Android device: the data folder stands for the device's storage.</summary>
        public static string persistentDataPath => Path.Combine(sDataFolder, "Android", "data", "game", "files");
        /// <summary>
        /// This and systemLanguage are fixed values here, where Unity reports the device's
        /// connection and language.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static bool isPlaying => true;
        /// <summary>
        /// Sets Engine.QuitRequested and prints, and closes nothing itself, unlike Unity's Quit,
        /// which shuts the player down.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; Engine.Print("Application.Quit"); }
        /// <summary>
        /// Prints the address instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Engine.Print("Application.OpenURL " + url);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 and 320 dpi, where Unity reports the real display.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        public static float dpi => 320;
    }

    public static class SystemInfo
    {
        public static string operatingSystem => "Android OS 9 / API-28";
        public static string deviceModel => "UnityPlayer";
    }

    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

    public static class Handheld
    {
        /// <summary>
        /// These three have empty bodies here, while on Android Unity sets, shows and hides the
        /// system activity spinner.
        /// </summary>
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    /// <summary>Kept in a file under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> sValues = new Dictionary<string, string>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        internal static void Load()
        {
            sValues = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(sValues));
        public static bool HasKey(string key) => sValues.ContainsKey(key);
        public static void DeleteKey(string key) { sValues.Remove(key); Save(); }
        public static void DeleteAll() { sValues.Clear(); Save(); }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => sValues.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) { sValues[key] = value.ToString(); Save(); }
        public static float GetFloat(string key) => GetFloat(key, 0);
        public static float GetFloat(string key, float defaultValue) => sValues.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        public static void SetFloat(string key, float value) { sValues[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); Save(); }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => sValues.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) { sValues[key] = value; Save(); }
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.LoadResource(path, null);
        public static Object Load(string path, Type systemTypeInstance) => Engine.LoadResource(path, systemTypeInstance);
        public static T Load<T>(string path) where T : Object => Engine.LoadResource(path, typeof(T)) as T;
        /// <summary>
        /// Both unload nothing here, while Unity's UnloadUnusedAssets frees assets that are no
        /// longer referenced.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print(message?.ToString() ?? "Null");
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Engine.Print("Warning: " + message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Engine.Print("Error: " + message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Engine.ReportException(exception);
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13, Menu = 319 }

    /// <summary>The player presses keys through PressKey; a key is "up" for the frame after it was pressed.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> sUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> sPressed = new HashSet<KeyCode>();
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; set; }
        public static void PressKey(KeyCode key) => sPressed.Add(key);
        internal static void Reset() { sUp.Clear(); sPressed.Clear(); }
        internal static void EndFrame()
        {
            sUp.Clear();
            sUp.UnionWith(sPressed);
            sPressed.Clear();
        }
        public static bool GetKeyUp(KeyCode key) => sUp.Contains(key);
        /// <summary>
        /// Reads the same set as GetKeyUp, so both are true on the same frame, unlike Unity, where
        /// GetKeyDown is true on the frame the key goes down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => sUp.Contains(key);
    }

    public class TextAsset : Object
    {
        readonly byte[] mBytes;
        public TextAsset() : this(Array.Empty<byte>()) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] pBytes) { mBytes = pBytes; }
        public string text => new UTF8Encoding(false).GetString(mBytes).TrimStart('\uFEFF');
        public byte[] bytes => mBytes;
        public override string ToString() => text;
    }

    /// <summary>Reads local files (file:// and plain paths) at once; there is no network.</summary>
    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
            string tPath = url.StartsWith("file://") ? url.Substring(7) : url;
            if (File.Exists(tPath)) { bytes = File.ReadAllBytes(tPath); }
            else error = "Couldn't open " + url;
        }
        public string url { get; }
        public string error { get; }
        public byte[] bytes { get; }
        public string text => bytes == null ? "" : new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
        public bool isDone => true;
        public float progress => 1;
        public Texture2D texture => bytes == null ? null : Texture2D.FromPng(bytes);
        /// <summary>
        /// Always null here, whatever the file holds, while Unity's WWW gives the bundle that the
        /// loaded data contains.
        /// </summary>
        public AssetBundle assetBundle => null;
        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        public Object mainAsset { get; internal set; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveSceneName, buildIndex = Engine.ActiveSceneIndex };
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour { }
}
