// The player's world: it starts the game as the Unity player would (a fresh process, scene 0 first) and
// turns the typed input into the touches, keys and gestures that Unity, NGUI and FingerGestures deliver.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using UnityEngine;

namespace UnityPlayer
{
    public static class World
    {
        static Dictionary<FieldInfo, object> sStatics;

        /// <summary>The scene that the main scene opens first, as its inspector value names it.</summary>
        public static GameSceneId FirstScene { get; private set; } = GameSceneId.Map;

        /// <summary>Starts the game afresh, as a new process would, with its saved data in pDataFolder.</summary>
        public static void Start(string pDataFolder, GameSceneId pFirstScene = GameSceneId.Map)
        {
            ResetStatics();
            Engine.Reset(pDataFolder);
            FirstScene = pFirstScene;
            Scenes.Register();
            Engine.LoadScene(0);
            Engine.Step();
        }

        /// <summary>Static fields go back to their first values, as a new process would have them.</summary>
        static void ResetStatics()
        {
            Assembly[] tAssemblies = { typeof(GameData).Assembly, typeof(UICamera).Assembly };
            if (sStatics == null)
            {
                sStatics = new Dictionary<FieldInfo, object>();
                foreach (Type t in tAssemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters))
                {
                    // Class constructors run before the snapshot, so each static holds its
                    // initialized value; readonly fields are left out and, unlike in a new
                    // process, keep whatever an earlier run left in them, and a restored reference
                    // is the same object, so changes made inside that object remain.
                    RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) sStatics[f] = f.GetValue(null);
                }
            }
            foreach (KeyValuePair<FieldInfo, object> p in sStatics) p.Key.SetValue(null, p.Value);
        }

        /// <summary>An object's state as the game left it: its pose and what its components show.</summary>
        public static string Describe(string pTarget)
        {
            GameObject go = Find(pTarget);
            if (go == null) return "no active target " + pTarget;
            Camera tCamera = NGUITools.FindCameraForLayer(go.layer);
            List<string> parts = new List<string> { go.name + " at " + go.transform.localPosition + " turned " + go.transform.localEulerAngles + " on screen " + (Vector2)tCamera.WorldToScreenPoint(go.transform.position) };
            foreach (Component c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case UILabel l: parts.Add("label \"" + l.text + "\""); break;
                    case UISprite s: parts.Add("sprite " + s.spriteName + (s.enabled ? "" : " (hidden)")); break;
                    case UITexture t: parts.Add("texture " + (t.mainTexture != null ? t.mainTexture.name : "none") + " uv " + t.uvRect); break;
                    case Renderer r when r.sharedMaterial != null:
                        parts.Add("colour " + r.sharedMaterial.color);
                        foreach (string tLayer in new[] { "_DetailTex1", "_DetailTex2", "_DetailTex3", "_DetailTex4" })
                            if (r.sharedMaterial.GetTexture(tLayer) is Texture2D tPaint && tPaint.GetPixels().Any(c => c.a > 0)) parts.Add("painted " + tLayer);
                        break;
                    case MegaMorph m: parts.Add("morphs " + string.Join(" ", Enumerable.Range(0, 18).Select(i => m.GetPercent(i).ToString("0.#")))); break;
                    case GameUIDressIconSpriteButton i: parts.Add((i.Selected ? "selected" : "not selected") + (i.Locked ? ", locked" : "")); break;
                }
            }
            return string.Join("; ", parts);
        }

        #region Input
        public static void Wait(float pSeconds) => Engine.Run(pSeconds);

        /// <summary>An active object by GameButtonId, by name, or by the dress category or item it shows.</summary>
        public static GameObject Find(string pTarget)
        {
            List<GameObject> tActive = Engine.AllSceneObjects().Where(g => g.activeInHierarchy).ToList();
            foreach (GameObject go in tActive)
            {
                IGameUIButtonIdentifier id = go.GetComponent<IGameUIButtonIdentifier>();
                if (id != null && id.ButtonId.ToString() == pTarget && id.ButtonId != GameButtonId.None) return go;
            }
            GameObject tNamed = tActive.LastOrDefault(g => g.name == pTarget);
            if (tNamed != null) return tNamed;
            foreach (GameObject go in tActive)
            {
                GameUIDressCategoryFrameSpriteButton c = go.GetComponent<GameUIDressCategoryFrameSpriteButton>();
                if (c != null && c.ItemData != null && c.ItemData.Name == pTarget) return go;
                GameUIDressIconSpriteButton i = go.GetComponent<GameUIDressIconSpriteButton>();
                if (i != null && i.ItemData != null && i.ItemData.itemInfo.name == pTarget) return go;
            }
            return null;
        }

        static bool UiInputEnabled()
        {
            if (UICamera.InputEnabled) return true;
            Debug.Log("Player: UI input is off");
            return false;
        }

        static GameObject Target(string pTarget)
        {
            GameObject go = Find(pTarget);
            if (go == null) Debug.Log("Player: no active target " + pTarget);
            return go != null && UiInputEnabled() ? go : null;
        }

        public static void Press(string pTarget)
        {
            GameObject go = Target(pTarget);
            if (go == null) return;
            UICamera.Notify(go, "OnPress", true);
            Engine.Step();
        }

        public static void Release(string pTarget)
        {
            GameObject go = Target(pTarget);
            if (go == null) return;
            UICamera.Notify(go, "OnPress", false);
            Engine.Step();
        }

        public static void Click(string pTarget)
        {
            GameObject go = Target(pTarget);
            if (go != null) Click(go);
        }

        static void Click(GameObject go)
        {
            UICamera.Notify(go, "OnPress", true);
            Engine.Step();
            UICamera.Notify(go, "OnPress", false);
            UICamera.Notify(go, "OnClick", null);
            Engine.Step();
        }

        /// <summary>A touch on a widget goes to NGUI; anywhere else it is a FingerGestures tap.</summary>
        public static void Tap(float x, float y)
        {
            GameObject go = UICamera.Raycast(new Vector3(x, y, 0));
            if (go != null)
            {
                if (UiInputEnabled()) Click(go);
                return;
            }
            // Only a finger-down and a tap are fired, with no finger-up between them, unlike a
            // real FingerGestures tap, which is recognized as the finger lifts.
            FingerGestures.FireEvent(new FingerDownEvent { Position = new Vector2(x, y) });
            FingerGestures.FireEvent(new TapGesture { Position = new Vector2(x, y), StartPosition = new Vector2(x, y) });
            Engine.Step();
        }

        /// <summary>A drag from a widget moves it with NGUI's drag messages; elsewhere it is a FingerGestures drag.</summary>
        public static void Drag(float x, float y, float dx, float dy)
        {
            const int Steps = 10;
            Vector2 tStart = new Vector2(x, y), tStep = new Vector2(dx, dy) / Steps;
            GameObject go = UICamera.Raycast(new Vector3(x, y, 0));
            if (go != null)
            {
                if (!UiInputEnabled()) return;
                UICamera.Notify(go, "OnPress", true);
                UICamera.Notify(go, "OnDragStart", null);
                Engine.Step();
                for (int i = 0; i < Steps; i++)
                {
                    UICamera.Notify(go, "OnDrag", tStep);
                    Engine.Step();
                }
                UICamera.Notify(go, "OnDragEnd", null);
                UICamera.Notify(go, "OnPress", false);
                Engine.Step();
                return;
            }
            FingerGestures.FireEvent(new FingerDownEvent { Position = tStart });
            FingerGestures.FireEvent(new DragGesture { Phase = ContinuousGesturePhase.Started, Position = tStart, StartPosition = tStart, DeltaMove = tStep });
            Engine.Step();
            for (int i = 1; i <= Steps; i++)
            {
                FingerGestures.FireEvent(new DragGesture { Phase = ContinuousGesturePhase.Updated, Position = tStart + tStep * i, StartPosition = tStart, DeltaMove = tStep });
                Engine.Step();
            }
            FingerGestures.FireEvent(new DragGesture { Phase = ContinuousGesturePhase.Ended, Position = tStart + tStep * Steps, StartPosition = tStart, DeltaMove = Vector2.zero });
            Engine.Step();
        }

        public static void Pinch(float pDelta)
        {
            Vector2 tCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
            FingerGestures.FireEvent(new PinchGesture { Phase = ContinuousGesturePhase.Started, Position = tCenter, StartPosition = tCenter });
            Engine.Step();
            FingerGestures.FireEvent(new PinchGesture { Phase = ContinuousGesturePhase.Updated, Position = tCenter, StartPosition = tCenter, Delta = pDelta });
            Engine.Step();
            FingerGestures.FireEvent(new PinchGesture { Phase = ContinuousGesturePhase.Ended, Position = tCenter, StartPosition = tCenter });
            Engine.Step();
        }

        /// <summary>The Android back key.</summary>
        public static void Back()
        {
            Input.PressKey(KeyCode.Escape);
            Engine.Step();
            Engine.Step();
        }
        #endregion
    }
}
