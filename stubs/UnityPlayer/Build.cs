// The player's helpers for building the plainest object trees that stand in for the Unity scene and prefab
// files: named objects with the components and inspector values that the scripts read, and blank art.
using System;
using System.Collections.Generic;
using RenreRia.GlobalCommon;
using UnityEngine;

namespace UnityPlayer
{
    public static class Build
    {
        public const int LayerDefault = 0;
        public const int LayerUI = 5;
        public const int LayerMail = 9;

        public static GameObject Go(string name, Transform parent = null, int layer = -1)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.layer = layer >= 0 ? layer : parent != null ? parent.gameObject.layer : LayerDefault;
            return go;
        }

        public static GameObject Go(string name, GameObject parent, int layer = -1) => Go(name, parent != null ? parent.transform : null, layer);

        public static T With<T>(this GameObject go, Action<T> init = null) where T : Component
        {
            T c = go.AddComponent<T>();
            init?.Invoke(c);
            return c;
        }

        public static GameObject At(this GameObject go, float x, float y, float z = 0)
        {
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        public static GameObject Tagged(this GameObject go, string tag)
        {
            go.tag = tag;
            return go;
        }

        public static GameObject Inactive(this GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        /// <summary>A prefab: built apart from the scene, copied by Instantiate.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build, int layer = LayerUI)
        {
            return Engine.CreateAsset(() =>
            {
                GameObject go = Go(name, (Transform)null, layer);
                build(go);
                return go;
            });
        }

        public static void Resource(string path, Func<GameObject> build) => Engine.RegisterResource(path, build);

        public static UISprite Sprite(GameObject go, string spriteName, int width = 100, int height = 100)
        {
            return go.With<UISprite>(s => { s.spriteName = spriteName; s.width = width; s.height = height; });
        }

        public static BoxCollider Collider(GameObject go, float width = 100, float height = 100)
        {
            return go.With<BoxCollider>(b => b.size = new Vector3(width, height, 1));
        }

        public static TallenorUISpriteButtonData ButtonLook(string name) => new TallenorUISpriteButtonData(name, name + "_pressed");

        /// <summary>A sprite button with its id, collider and click sound.</summary>
        public static GameUISpriteIDButton Button(Transform parent, string name, GameButtonId id, float x = 0, float y = 0)
        {
            GameObject go = Go(name, parent).At(x, y);
            Sprite(go, name);
            Collider(go);
            go.With<UIPlaySound>();
            return go.With<GameUISpriteIDButton>(b => { b.buttonId = id; b.contentData = ButtonLook(name); });
        }

        public static GameUISwitchSpriteIDButton SwitchButton(Transform parent, string name, GameButtonId id, float x = 0, float y = 0)
        {
            GameObject go = Go(name, parent).At(x, y);
            Sprite(go, name);
            Collider(go);
            go.With<UIPlaySound>();
            return go.With<GameUISwitchSpriteIDButton>(b => { b.buttonId = id; b.contentData = new TallenorUISwitchSpriteButtonData(name, name + "_pressed", name + "_off", name + "_off_pressed"); });
        }

        public static UILabel Label(Transform parent, string name, string text = "")
        {
            return Go(name, parent).With<UILabel>(l => l.text = text);
        }

        public static UITexture Texture(Transform parent, string name, int width = 100, int height = 100)
        {
            return Go(name, parent).With<UITexture>(t => { t.width = width; t.height = height; });
        }

        public static AnimationClip Clip(string name, float length)
        {
            return new AnimationClip { name = name, length = length };
        }

        /// <summary>An Animation with these clips (name, length); the first is its default clip.</summary>
        public static Animation Anim(GameObject go, params (string name, float length)[] clips)
        {
            Animation a = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
            a.playAutomatically = false;
            foreach ((string name, float length) in clips) a.AddClip(Clip(name, length), name);
            if (clips.Length > 0 && a.clip == null) a.clip = a.GetClip(clips[0].name);
            return a;
        }

        public static (string, float)[] Clips(float length, params string[] names)
        {
            List<(string, float)> r = new List<(string, float)>();
            foreach (string n in names) r.Add((n, length));
            return r.ToArray();
        }

        public static Texture2D BlankTexture(string name, int width = 16, int height = 16)
        {
            Texture2D t = new Texture2D(width, height) { name = name };
            Color[] white = new Color[width * height];
            for (int i = 0; i < white.Length; i++) white[i] = Color.white;
            t.SetPixels(white);
            return t;
        }

        public static Material BlankMaterial(string name, params string[] colorProperties)
        {
            Material m = new Material(Shader.Find("Standard")) { name = name };
            m.color = Color.white;
            m.mainTexture = BlankTexture(name + "_tex");
            foreach (string p in colorProperties) m.SetColor(p, Color.white);
            return m;
        }

        /// <summary>A skinned mesh with a blank material; more colour properties as the shader would have.</summary>
        public static SkinnedMeshRenderer Mesh(GameObject go, string textureName, params string[] colorProperties)
        {
            Material m = BlankMaterial(go.name, colorProperties);
            m.mainTexture = BlankTexture(textureName);
            return go.With<SkinnedMeshRenderer>(r => r.sharedMaterial = m);
        }

        /// <summary>An atlas prefab with a blank texture and a sprite for each name.</summary>
        public static GameObject Atlas(string name, IEnumerable<string> spriteNames)
        {
            return Prefab(name, go => go.With<UIAtlas>(a =>
            {
                a.spriteMaterial = new Material(Shader.Find("Unlit/Transparent Colored")) { mainTexture = BlankTexture(name + "_tex", 64, 64) };
                foreach (string s in spriteNames) a.spriteList.Add(new UISpriteData { name = s, width = 64, height = 64 });
            }));
        }
    }
}
