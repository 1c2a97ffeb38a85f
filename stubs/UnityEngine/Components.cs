// Stand-in for the Unity engine (UnityEngine.dll): cameras, renderers, materials, textures, animation, audio,
// particles, colliders and physics. Nothing is drawn or played: they hold their values, and animation clips
// run over time (a clip ends at once unless it has a length).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5;
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// This stub does not check whether the camera is enabled, unlike Unity, which returns the
        /// first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>();

        float HalfHeight(float z) => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * z;

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(v.z);
            if (h == 0) h = 1e-6f;
            return new Vector3(v.x / (h * aspect * 2) + 0.5f, v.y / (h * 2) + 0.5f, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z);
            Vector3 v = new Vector3((p.x - 0.5f) * 2 * h * aspect, (p.y - 0.5f) * 2 * h, p.z);
            return transform.position + transform.rotation * v;
        }
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));

        /// <summary>Nothing is drawn: the target is cleared to the background colour.</summary>
        public void Render() => targetTexture?.Fill(backgroundColor);
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object, ICloneAware
    {
        Dictionary<string, object> mProperties = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? "Material"; }
        public Material(Material source) { shader = source.shader; name = source.name; mProperties = new Dictionary<string, object>(source.mProperties); }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public int renderQueue { get; set; }
        /// <summary>
        /// True only after a Set call for that name in this stub; in Unity the answer comes from
        /// the shader's declared properties, whether set or not.
        /// </summary>
        public bool HasProperty(string pName) => mProperties.ContainsKey(pName);
        public void SetColor(string pName, Color value) => mProperties[pName] = value;
        public Color GetColor(string pName) => mProperties.TryGetValue(pName, out object v) && v is Color c ? c : Color.white;
        public void SetTexture(string pName, Texture value) => mProperties[pName] = value;
        public Texture GetTexture(string pName) => mProperties.TryGetValue(pName, out object v) ? v as Texture : null;
        public void SetFloat(string pName, float value) => mProperties[pName] = value;
        public float GetFloat(string pName) => mProperties.TryGetValue(pName, out object v) && v is float f ? f : 0;
        void ICloneAware.OnCloned() => mProperties = new Dictionary<string, object>(mProperties);
    }

    public class Renderer : Component, ICloneAware
    {
        Material[] mSharedMaterials = new Material[0];
        bool mInstanced;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// In this stub this means only enabled and active in the hierarchy; in Unity it means some
        /// camera currently sees the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material sharedMaterial { get => mSharedMaterials.FirstOrDefault(); set { mSharedMaterials = new[] { value }; mInstanced = false; } }
        public Material[] sharedMaterials { get => mSharedMaterials; set { mSharedMaterials = value; mInstanced = false; } }
        /// <summary>As in Unity, the first read makes the renderer's own copies of its materials.</summary>
        public Material[] materials
        {
            get
            {
                if (!mInstanced) { mSharedMaterials = mSharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); mInstanced = true; }
                return mSharedMaterials;
            }
            set { mSharedMaterials = value; mInstanced = true; }
        }
        public Material material { get => materials.FirstOrDefault(); set { mSharedMaterials = new[] { value }; mInstanced = true; } }
        /// <summary>
        /// This stub always gives a unit box centred on the transform, unlike Unity, which bounds
        /// the rendered mesh in world space.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
        void ICloneAware.OnCloned() { mSharedMaterials = (Material[])mSharedMaterials.Clone(); mInstanced = false; }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public Mesh sharedMesh;
        public bool updateWhenOffscreen;
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>Pixels are kept row by row from the bottom, as Unity does; PNG files are read and written for real.</summary>
    public class Texture2D : Texture, ICloneAware
    {
        internal Color[] mPixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            base.width = width; base.height = height; this.format = format;
            mPixels = new Color[width * height];
        }
        public TextureFormat format { get; }
        /// <summary>
        /// Out-of-range coordinates are always clamped here; Unity clamps or repeats them according
        /// to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => mPixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) mPixels[y * width + x] = c; }
        public Color[] GetPixels() => (Color[])mPixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        /// <summary>
        /// A short array here fills only the first pixels and a long one is cut, unlike Unity,
        /// which rejects an array smaller than width times height.
        /// </summary>
        public void SetPixels(Color[] colors) => Array.Copy(colors, mPixels, Math.Min(colors.Length, mPixels.Length));
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, rt == null ? Color.black : rt.GetPixel((int)source.x + i, (int)source.y + j));
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int w, int h) { base.width = w; base.height = h; mPixels = new Color[w * h]; return true; }
        void ICloneAware.OnCloned() => mPixels = (Color[])mPixels.Clone();

        /// <summary>
        /// Only PNG data is read by this stub; Unity's LoadImage also reads JPG.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            Texture2D t = FromPng(data);
            if (t == null) return false;
            base.width = t.width; base.height = t.height; mPixels = t.mPixels;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            using MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = mPixels[y * width + x];
                    raw.WriteByte(ToByte(c.r)); raw.WriteByte(ToByte(c.g)); raw.WriteByte(ToByte(c.b)); raw.WriteByte(ToByte(c.a));
                }
            }
            using MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] ihdr = new byte[13];
            WriteInt(ihdr, 0, width); WriteInt(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6;
            WriteChunk(png, "IHDR", ihdr);
            using (MemoryStream z = new MemoryStream())
            {
                using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
                WriteChunk(png, "IDAT", z.ToArray());
            }
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte ToByte(float f) => (byte)Mathf.Clamp(Mathf.RoundToInt(f * 255), 0, 255);
        static void WriteInt(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4]; WriteInt(len, 0, data.Length); s.Write(len);
            byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body);
            byte[] crc = new byte[4]; WriteInt(crc, 0, (int)Crc32(body)); s.Write(crc);
        }
        static uint Crc32(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return ~c;
        }

        /// <summary>Reads 8-bit grey, RGB and RGBA PNG files without interlace.</summary>
        internal static Texture2D FromPng(byte[] data)
        {
            if (data.Length < 33 || data[1] != 'P') return null;
            int w = 0, h = 0, colorType = 6, pos = 8;
            MemoryStream idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int len = data[pos] << 24 | data[pos + 1] << 16 | data[pos + 2] << 8 | data[pos + 3];
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                if (type == "IHDR") { w = data[pos + 8] << 24 | data[pos + 9] << 16 | data[pos + 10] << 8 | data[pos + 11]; h = data[pos + 12] << 24 | data[pos + 13] << 16 | data[pos + 14] << 8 | data[pos + 15]; colorType = data[pos + 17]; }
                else if (type == "IDAT") idat.Write(data, pos + 8, len);
                pos += 12 + len;
            }
            int bpp = colorType == 6 ? 4 : colorType == 2 ? 3 : colorType == 4 ? 2 : 1;
            idat.Position = 0;
            byte[] raw;
            using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress)) using (MemoryStream m = new MemoryStream()) { zs.CopyTo(m); raw = m.ToArray(); }
            Texture2D t = new Texture2D(w, h);
            int stride = w * bpp;
            byte[] prev = new byte[stride], cur = new byte[stride];
            for (int y = 0; y < h; y++)
            {
                int filter = raw[y * (stride + 1)];
                Array.Copy(raw, y * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int pred = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                    cur[i] = (byte)(cur[i] + pred);
                }
                for (int x = 0; x < w; x++)
                {
                    int o = x * bpp;
                    Color col = bpp >= 3 ? new Color(cur[o] / 255f, cur[o + 1] / 255f, cur[o + 2] / 255f, bpp == 4 ? cur[o + 3] / 255f : 1)
                                         : new Color(cur[o] / 255f, cur[o] / 255f, cur[o] / 255f, bpp == 2 ? cur[o + 1] / 255f : 1);
                    t.mPixels[(h - 1 - y) * w + x] = col;
                }
                (prev, cur) = (cur, prev);
            }
            return t;
        }
    }

    public class RenderTexture : Texture
    {
        Color[] mPixels;
        public RenderTexture(int width, int height, int depth) { base.width = width; base.height = height; mPixels = new Color[width * height]; }
        public static RenderTexture active { get; set; }
        public bool Create() => true;
        public void Release() { }
        internal void Fill(Color c) { for (int i = 0; i < mPixels.Length; i++) mPixels[i] = c; }
        internal Color GetPixel(int x, int y) => x < 0 || y < 0 || x >= width || y >= height ? Color.black : mPixels[y * width + x];
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public class WebCamTexture : Texture
    {
        /// <summary>
        /// No camera is ever listed here, unlike Unity, which lists the device's cameras.
        /// </summary>
        public static WebCamDevice[] devices => new WebCamDevice[0];
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> mEvents = new List<AnimationEvent>();
        public float length;
        public WrapMode wrapMode;
        public bool legacy = true;
        public void AddEvent(AnimationEvent evt) => mEvents.Add(evt);
    }

    public class AnimationState
    {
        internal Animation mOwner;
        internal float mStartTime;
        internal float mLastTime = -1;
        internal bool mPlaying;
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float speed { get; set; } = 1;
        public WrapMode wrapMode { get; set; }
        public bool enabled { get => mPlaying; set => mPlaying = value; }
        public float weight { get; set; } = 1;
        public float length => clip.length;
        public float time
        {
            get => mPlaying ? (Time.time - mStartTime) * speed : 0;
            set => mStartTime = Time.time - (speed == 0 ? 0 : value / speed);
        }
        public float normalizedTime { get => length > 0 ? time / length : 1; set => time = value * length; }
        internal bool Loops => (wrapMode == WrapMode.Default ? clip.wrapMode : wrapMode) is WrapMode.Loop or WrapMode.PingPong;
    }

    /// <summary>Legacy animation: the engine ticks it every frame to end clips and send their events.</summary>
    public class Animation : Behaviour, IEnumerable, ICloneAware
    {
        List<AnimationState> mStates = new List<AnimationState>();
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;

        public AnimationState this[string pName] => mStates.FirstOrDefault(s => s.name == pName);
        public void AddClip(AnimationClip pClip, string pName) { mStates.RemoveAll(s => s.name == pName); mStates.Add(new AnimationState { mOwner = this, clip = pClip, name = pName }); }
        public AnimationClip GetClip(string pName) => this[pName]?.clip;
        public int GetClipCount() => mStates.Count;
        public bool isPlaying { get { Tick(); return mStates.Any(s => s.mPlaying); } }
        public bool IsPlaying(string pName) { Tick(); return this[pName]?.mPlaying ?? false; }

        public bool Play() => clip != null ? Play(clip.name) : mStates.Count > 0 && Play(mStates[0].name);
        public bool Play(PlayMode mode) => Play();
        public bool Play(string pName, PlayMode mode) => Play(pName);
        public bool Play(string pName)
        {
            AnimationState s = this[pName];
            if (s == null) { Debug.LogWarning("The animation state " + pName + " could not be played because it couldn't be found!"); return false; }
            foreach (AnimationState o in mStates) o.mPlaying = false;
            s.mPlaying = true; s.mStartTime = Time.time; s.mLastTime = -1;
            Tick();
            return true;
        }
        /// <summary>
        /// Both cross-fades switch clips at once in this stub; Unity blends the two over the fade
        /// length.
        /// </summary>
        public void CrossFade(string pName) => Play(pName);
        public void CrossFade(string pName, float fadeLength) => Play(pName);
        public void Stop() { foreach (AnimationState s in mStates) s.mPlaying = false; }
        public void Stop(string pName) { AnimationState s = this[pName]; if (s != null) s.mPlaying = false; }
        public void Rewind() { foreach (AnimationState s in mStates) s.mStartTime = Time.time; }
        /// <summary>
        /// Empty in this stub, unlike Unity, where this applies the current animation state to the
        /// object.
        /// </summary>
        public void Sample() { }

        bool mAutoPlayed;

        internal void Tick()
        {
            if (!mAutoPlayed) { mAutoPlayed = true; if (playAutomatically && clip != null && !mStates.Any(x => x.mPlaying)) Play(clip.name); }
            foreach (AnimationState s in mStates.ToArray())
            {
                if (!s.mPlaying) continue;
                float t = s.time;
                foreach (AnimationEvent e in s.clip.mEvents)
                    if (e.time > s.mLastTime && (e.time <= t || !s.Loops && t >= s.length) && s.mLastTime < s.length)
                        gameObject.SendMessage(e.functionName);
                s.mLastTime = t;
                if (!s.Loops && t >= s.length) s.mPlaying = false;
            }
        }

        public IEnumerator GetEnumerator() => mStates.ToList().GetEnumerator();
        void ICloneAware.OnCloned() => mStates = mStates.Select(s => new AnimationState { mOwner = this, clip = s.clip, name = s.name, speed = s.speed, wrapMode = s.wrapMode }).ToList();
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        float mPlayStart = -1;
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float volume = 1;
        public float pitch = 1;
        public float spatialBlend;
        public bool isPlaying => mPlayStart >= 0 && (loop || clip != null && Time.time - mPlayStart < clip.length);
        public void Play() { mPlayStart = Time.time; }
        /// <summary>
        /// The delay is ignored and playback starts at once, unlike Unity, which waits that many
        /// samples.
        /// </summary>
        public void Play(ulong delay) => Play();
        /// <summary>
        /// Both overloads play nothing and leave isPlaying unchanged, unlike Unity, which plays the
        /// clip once over whatever is playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { mPlayStart = -1; }
        public void Pause() { mPlayStart = -1; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren) { isPlaying = false; }
        public void Clear() { }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2;
    }

    public class MeshCollider : Collider { }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    /// <summary>There is no simulation; a line cast finds the nearest enabled collider that the segment crosses
    /// (capsules taken as spheres, boxes as axis-aligned boxes).</summary>
    public static class Physics
    {
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float tBest = float.MaxValue;
            Vector3 d = end - start;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled) continue;
                float t = c is CapsuleCollider cap ? SegmentSphere(start, d, c.transform.TransformPoint(cap.center), cap.radius * Mathf.Abs(c.transform.lossyScale.x))
                        : c is BoxCollider box ? SegmentBox(start, d, box) : -1;
                if (t >= 0 && t <= 1 && t < tBest) { tBest = t; hitInfo = new RaycastHit { transform = c.transform, collider = c, point = start + d * t }; }
            }
            return tBest <= 1;
        }

        static float SegmentSphere(Vector3 o, Vector3 d, Vector3 c, float r)
        {
            float a = Vector3.Dot(d, d), b = Vector3.Dot(o - c, d), q = (o - c).sqrMagnitude - r * r;
            if (a == 0) return q <= 0 ? 0 : -1;
            float disc = b * b - a * q;
            // A segment that starts inside a sphere, or inside a box (where tMin stays 0), counts
            // as a hit at its start here, unlike Unity, whose casts do not detect a collider that
            // contains the start point.
            return disc < 0 ? -1 : Math.Max(0, (-b - Mathf.Sqrt(disc)) / a);
        }

        static float SegmentBox(Vector3 o, Vector3 d, BoxCollider box)
        {
            Vector3 lo = box.transform.TransformPoint(box.center - box.size * 0.5f), hi = box.transform.TransformPoint(box.center + box.size * 0.5f);
            float tMin = 0, tMax = 1;
            for (int i = 0; i < 3; i++)
            {
                float min = Math.Min(lo[i], hi[i]), max = Math.Max(lo[i], hi[i]);
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < min || o[i] > max) return -1; continue; }
                float t1 = (min - o[i]) / d[i], t2 = (max - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2)); tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return -1;
            }
            return tMin;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { alignment = other.alignment; fontSize = other.fontSize; }
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
    }

    public class GUISkin
    {
        public GUIStyle label { get; } = new GUIStyle();
    }

    /// <summary>Immediate-mode GUI: nothing is drawn.</summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; } = new GUISkin();
        public static void DrawTexture(Rect position, Texture image) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
