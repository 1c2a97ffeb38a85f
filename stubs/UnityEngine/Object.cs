// Stand-in for the Unity engine (UnityEngine.dll): objects, game objects, components, behaviours and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int sNextId;
        internal int mInstanceId = ++sNextId;
        internal bool mDestroyed;
        internal bool mDestroyPending;
        string mName;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => mName ?? "";
        internal virtual void SetName(string pValue) { mName = pValue; }

        public int GetInstanceID() => mInstanceId;
        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.mDestroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object obj ? this == obj : o == null && IsNull(this);
        public override int GetHashCode() => mInstanceId;

        internal Object ShallowCopy() { Object tCopy = (Object)MemberwiseClone(); tCopy.mInstanceId = ++sNextId; return tCopy; }

        public static Object Instantiate(Object original) => Engine.Instantiate(original, null);
        public static Object Instantiate(Object original, Transform parent) => Engine.Instantiate(original, parent);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object tCopy = Engine.Instantiate(original, null);
            Transform t = (tCopy as GameObject)?.transform ?? (tCopy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return tCopy;
        }
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent);

        public static void Destroy(Object obj) => Engine.Destroy(obj);
        /// <summary>
        /// The delay t is ignored, so the object is destroyed at once in this stub, unlike Unity,
        /// which destroys it only after t seconds.
        /// </summary>
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.mDontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> tResult = new List<Object>();
            foreach (GameObject go in Engine.AllSceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) tResult.Add(go);
                foreach (Component c in go.mComponents) if (type.IsInstanceOfType(c)) tResult.Add(c);
            }
            return tResult.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal Transform mTransform;
        internal bool mActiveSelf = true;
        internal bool mIsAsset;
        internal bool mDontDestroyOnLoad;
        string mTag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string pName, bool pRegister)
        {
            this.name = pName;
            mTransform = new Transform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            if (pRegister) Engine.Register(this);
        }

        public GameObject gameObject => this;
        public Transform transform => mTransform;
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which reports an error for a
        /// tag that is not defined in the project.
        /// </summary>
        public string tag { get => mTag; set => mTag = value; }
        /// <summary>
        /// Any integer is stored as a layer in this stub, unlike Unity, which rejects a layer
        /// outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => mActiveSelf;
        public bool activeInHierarchy => mActiveSelf && !mIsAsset && !mDestroyed && (mTransform.mParent == null || mTransform.mParent.gameObject.activeInHierarchy);
        public bool CompareTag(string pTag) => mTag == pTag;

        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            bool tWasActive = activeInHierarchy;
            mActiveSelf = value;
            bool tIsActive = activeInHierarchy;
            if (tWasActive != tIsActive) Engine.OnActiveChanged(this, tIsActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            mComponents.Add(c);
            Engine.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => mComponents.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.mDestroyed);
        public T[] GetComponents<T>() => mComponents.Where(c => c is T && !c.mDestroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => mTransform.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => mTransform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => mTransform.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => mTransform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => mTransform.GetComponentInParent<T>();

        public void SendMessage(string methodName) => Engine.SendMessage(this, methodName, null, false);
        public void SendMessage(string methodName, object value) => Engine.SendMessage(this, methodName, value, true);
        /// <summary>
        /// The options argument is ignored in this stub, unlike Unity, where DontRequireReceiver
        /// stops the error for a message that no component receives.
        /// </summary>
        public void SendMessage(string methodName, SendMessageOptions options) => Engine.SendMessage(this, methodName, null, false);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.SendMessage(this, methodName, value, true);
        public void BroadcastMessage(string methodName, object value = null)
        {
            foreach (Transform t in mTransform.GetComponentsInChildren<Transform>()) Engine.SendMessage(t.gameObject, methodName, value, value != null);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject root in Engine.SceneRoots())
            {
                if (!root.activeInHierarchy) continue;
                if (name.Contains('/'))
                {
                    string[] tParts = name.Split('/');
                    if (root.name != tParts[0]) continue;
                    Transform t = root.transform.Find(string.Join("/", tParts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    continue;
                }
                foreach (GameObject go in Engine.Walk(root))
                    if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.AllSceneObjects().Where(g => g.mTag == tag && g.activeInHierarchy).ToArray();
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        internal GameObject mGameObject;

        internal override string GetName() => mGameObject != null ? mGameObject.name : base.GetName();
        internal override void SetName(string pValue) { if (mGameObject != null) mGameObject.name = pValue; else base.SetName(pValue); }

        public GameObject gameObject => mGameObject;
        public Transform transform => mGameObject?.mTransform;
        public string tag { get => mGameObject.tag; set => mGameObject.tag = value; }
        public bool CompareTag(string pTag) => mGameObject.CompareTag(pTag);

        public T GetComponent<T>() => mGameObject.GetComponent<T>();
        public Component GetComponent(Type type) => mGameObject.GetComponent(type);
        public T[] GetComponents<T>() => mGameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();
        public void SendMessage(string methodName) => mGameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => mGameObject.SendMessage(methodName, value);
        public void BroadcastMessage(string methodName, object value = null) => mGameObject.BroadcastMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;
        public bool enabled
        {
            get => mEnabled;
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                Engine.OnEnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled => mEnabled && mGameObject != null && mGameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mStarted;
        internal List<Coroutine> mCoroutines = new List<Coroutine>();

        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator tRoutine = (IEnumerator)Engine.Invoke(this, methodName, value, value != null, true);
            return tRoutine == null ? null : Engine.StartCoroutine(this, tRoutine, methodName);
        }
        public void StopCoroutine(string methodName) { foreach (Coroutine c in mCoroutines.ToArray()) if (c.mMethodName == methodName) Engine.StopCoroutine(c); }
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in mCoroutines.ToArray()) if (c.mRoutine == routine) Engine.StopCoroutine(c); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopCoroutine(routine); }
        public void StopAllCoroutines() { foreach (Coroutine c in mCoroutines.ToArray()) Engine.StopCoroutine(c); }

        public void Invoke(string methodName, float time) => StartCoroutine(Engine.InvokeLater(this, methodName, time));
        /// <summary>
        /// Pending Invoke calls are not cancelled in this stub, because the body is empty, unlike
        /// Unity, which cancels every Invoke on this behaviour.
        /// </summary>
        public void CancelInvoke() { }

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs in this stub, unlike Unity, which also calls Awake and
        /// OnEnable on the new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        Vector3 mLocalPosition = Vector3.zero;
        Quaternion mLocalRotation = Quaternion.identity;
        Vector3 mLocalScale = Vector3.one;

        public Vector3 localPosition { get => mLocalPosition; set => mLocalPosition = value; }
        public Quaternion localRotation { get => mLocalRotation; set => mLocalRotation = value; }
        public Vector3 localScale { get => mLocalScale; set => mLocalScale = value; }
        public Vector3 localEulerAngles { get => mLocalRotation.eulerAngles; set => mLocalRotation = Quaternion.Euler(value); }

        public Quaternion rotation
        {
            get => mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation;
            set => mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale);
        public Vector3 position
        {
            get => mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition);
            set => mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value);
        }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void Rotate(float x, float y, float z) => mLocalRotation = mLocalRotation * Quaternion.Euler(x, y, z);
        public void Rotate(Vector3 e) => Rotate(e.x, e.y, e.z);
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
        public void LookAt(Transform target) => LookAt(target.position);
        public void Translate(Vector3 d) => position = position + rotation * d;

        public Transform parent { get => mParent; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }
        public int childCount => mChildren.Count;
        public Transform GetChild(int index) => mChildren[index];
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == mParent) return;
            Vector3 tPos = position; Quaternion tRot = rotation; Vector3 tScale = lossyScale;
            bool tWasActive = gameObject.activeInHierarchy;
            if (mParent != null) mParent.mChildren.Remove(this); else Engine.Unregister(gameObject);
            mParent = p;
            if (p != null) p.mChildren.Add(this); else Engine.Register(gameObject);
            gameObject.mIsAsset = p != null ? p.gameObject.mIsAsset : gameObject.mIsAsset;
            if (worldPositionStays)
            {
                position = tPos; rotation = tRot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                mLocalScale = new Vector3(ps.x == 0 ? 0 : tScale.x / ps.x, ps.y == 0 ? 0 : tScale.y / ps.y, ps.z == 0 ? 0 : tScale.z / ps.z);
            }
            bool tIsActive = gameObject.activeInHierarchy;
            if (tWasActive != tIsActive) Engine.OnActiveChanged(gameObject, tIsActive);
        }
        public void DetachChildren() { foreach (Transform c in mChildren.ToArray()) c.SetParent(null); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.mParent) if (t == p) return true; return false; }
        public void SetAsLastSibling() { if (mParent != null) { mParent.mChildren.Remove(this); mParent.mChildren.Add(this); } }
        public int GetSiblingIndex() => mParent == null ? 0 : mParent.mChildren.IndexOf(this);
        public void SetSiblingIndex(int index) { if (mParent != null) { mParent.mChildren.Remove(this); mParent.mChildren.Insert(Mathf.Clamp(index, 0, mParent.mChildren.Count), this); } }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string tPart in n.Split('/'))
            {
                t = t.mChildren.FirstOrDefault(c => c.name == tPart && !c.mDestroyed);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);

        public IEnumerator GetEnumerator() => mChildren.ToList().GetEnumerator();

        internal IEnumerable<Transform> SelfAndDescendants(bool pIncludeInactive)
        {
            if (mDestroyed || (!pIncludeInactive && !gameObject.activeInHierarchy)) yield break;
            yield return this;
            foreach (Transform c in mChildren.ToArray())
                foreach (Transform d in c.SelfAndDescendants(pIncludeInactive)) yield return d;
        }
        public new T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public new T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public new T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public new T[] GetComponentsInChildren<T>(bool includeInactive) =>
            SelfAndDescendants(includeInactive || gameObject.mIsAsset).SelectMany(t => t.gameObject.mComponents).Where(c => c is T && !c.mDestroyed).Cast<T>().ToArray();
        public new T GetComponentInParent<T>()
        {
            for (Transform t = this; t != null; t = t.mParent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }
}
