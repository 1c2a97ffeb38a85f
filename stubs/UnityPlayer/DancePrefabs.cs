// The dance: its Unity scene "Dance" (stage, camera rig, effects), its manager prefab with the dance UI, the
// tap buttons, the score screen, the popups, the grooms, the hand trail and the screenshot capture.
using RenreRia.GlobalCommon;
using UnityEngine;
using static UnityPlayer.Build;

namespace UnityPlayer
{
    public static class DancePrefabs
    {
        /// <summary>How long a tap button shows; its ring shrinks from 1.2 to 0 meanwhile.</summary>
        public const float ButtonShowTime = 1.5f;

        static readonly string[] CameraClips = { "entrance_00", "entrance_01", "entrance_02", "entrance_03", "entrance_04", "entrance_05",
            "dance_001", "dance_002", "dance_003", "dance_004", "dance_005", "dance_006", "dance_007", "dance_008" };

        public static void Register()
        {
            Resource("scene_manager_dance", DanceManager);
            Resource("UI - GameObject - ScoreTotal - NO1", ScoreTotal);
            Resource("TrailBox", () => Prefab("TrailBox", go => { go.With<WeaponTrail>(); go.With<GameObjectTrailController>(); }, LayerDefault));
            Resource("common_screenshot_capture", ScreenshotCapture);
            for (int i = 1; i <= 3; i++)
            {
                string name = "groom_00" + i;
                Resource("Groom/" + name, () => Groom(name));
                Engine.RegisterResource("ice_prince0" + i, () => BlankTexture("ice_prince0" + i, 64, 64));
            }
        }

        public static void BuildDanceScene()
        {
            GameObject root = Go("3D_Scene_Root");
            Go("Stage", root).Tagged("DanceScene");
            GameObject cameraDance = Go("Camera Dance", root).Tagged("CameraDance");
            Anim(cameraDance, Clips(1f, CameraClips));
            Go("Camera Dance Pos", cameraDance).At(0, 1.5f, -8).Tagged("CameraDance_Pos");
            Go("Camera Dance Focus", cameraDance).At(0, 1f, 0).Tagged("CameraDance_Focus");
            GameObject ice = Go("Effect_Ice", root);
            ice.With<AudioSource>(a => a.playOnAwake = false);
            Go("Ice Particles", ice).With<ParticleSystem>();
            Anim(Go("Ice Animation", ice), ("ice", 3f));
            GameObject floor = Go("Effect_Floor", root);
            floor.With<AudioSource>(a => a.playOnAwake = false);
            Anim(Go("Floor Animation", floor), ("floor", 3.5f));
            GameObject scene = Go("Effect_Scene", root);
            scene.With<AudioSource>(a => a.playOnAwake = false);
            GameObject lights = Go("Particle_light_004", root);
            Go("Hearts", lights).With<ParticleSystem>();
            Go("Lights", lights).With<ChangeAniSpeed>(c => { Anim(c.gameObject, ("lights", 2f)); c.mSpeed = 1.5f; });
        }

        static GameObject DanceManager() => Prefab("scene_manager_dance", go =>
        {
            GameObject ui = Go("UI Root - Dance", go);
            GameObject scoreBg = Go("UI - Texture - Score BG", ui).At(0, 300);
            Label(scoreBg.transform, "Label - Tallenor - Score", "0");
            Anim(Go("UI - Texture - Read GO", ui), ("read_go", 1f));
            Anim(Go("UI - Texture - 321", ui), ("read_321", 1.5f));
            Go("UI - Texture - Mask", ui);
            Go("UI Panel - Popup DanceContinue", ui);
            GameObject combo = Go("Sprite - Combo", ui).At(400, 200);
            Label(combo.transform, "Label - Number", "0");
            Go("CongratulationParticle", ui).With<ParticleSystem>();
            GameObject fireworks = Go("Puppy_fireworks_001", ui);
            fireworks.With<ParticleSystem>();
            fireworks.With<GameFireWorkRandomTool>();
            Button(ui.transform, "UI - Sprite Button (map)", GameButtonId.Dance_Map, -580, 300);
            SwitchButton(ui.transform, "Dance_Pause", GameButtonId.Dance_Pause, -67, 300);
            Go("Dance Buttons", ui).Tagged("DanceButtonPos");
            Go("Show Time", ui).Tagged("DanceShowTime");
            Go("Score Position", ui).Tagged("DanceScorePos");
            go.With<GameDanceSceneManager>(m =>
            {
                m.uiRootTrans = ui.transform;
                m.mDanceOrder1 = new[] { "dance_001", "dance_002" };
                m.danceNamePrefab = Prefab("dance_name", n => Label(n.transform, "Name"));
                m.singleClickBtn = SingleClickButton();
                m.doubleClickBtn = DoubleClickButton();
                m.mPopupDanceTutorial = Prefab("popup_dance_tutorial", p => Button(p.transform, "Dance_Tutorial_Close", GameButtonId.Dance_Tutorial_Close));
                m.mPopupDancePause = Prefab("popup_dance_pause", p =>
                {
                    Button(p.transform, "Dance_Continue", GameButtonId.Dance_Continue, -100, 0);
                    Button(p.transform, "Dance_Map", GameButtonId.Dance_Map, 100, 0);
                });
            });
        });

        /// <summary>The score effects of a tap button, each with its effect clip.</summary>
        static GameObject Effect(GameObject parent, string name)
        {
            GameObject effect = Go(name, parent).Inactive();
            Anim(effect, ("Dance_UI_Cool_Effect", 0.5f));
            return effect;
        }

        /// <summary>A button that shows for ButtonShowTime: its show clip ends with the onButtonShowEnd event.</summary>
        static void TapTarget(GameObject go)
        {
            Sprite(go, "dance_button", 100, 100);
            Collider(go);
            go.With<UIPlaySound>();
            GameObject ring = Go("ClickEffects", go);
            Sprite(ring, "dance_ring", 100, 100);
            ring.transform.localScale = Vector3.one * 1.2f;
            ring.With<TweenScale>(t => { t.from = Vector3.one * 1.2f; t.to = Vector3.zero; t.duration = ButtonShowTime; t.ignoreTimeScale = false; });
        }

        static void ShowClip(GameObject go)
        {
            Animation show = Anim(go, ("dance_button_show", ButtonShowTime + 0.1f));
            show.GetClip("dance_button_show").AddEvent(new AnimationEvent { time = ButtonShowTime + 0.1f, functionName = "onButtonShowEnd" });
            show.playAutomatically = true;
        }

        static GameObject SingleClickButton() => Prefab("dance_single_click", go =>
        {
            TapTarget(go);
            ShowClip(go);
            go.With<DanceSceneButtonClick>(b =>
            {
                b.mScorePerfect = Effect(go, "Perfect");
                b.mScoreCool = Effect(go, "Cool");
                b.mScoreGood = Effect(go, "Good");
                b.mScoreMiss = Effect(go, "Miss");
            });
        });

        static GameObject DoubleClickButton() => Prefab("dance_double_click", go =>
        {
            GameObject first = Go("First", go);
            GameObject second = Go("Second", go);
            TapTarget(first);
            TapTarget(second);
            ShowClip(go);
            go.With<DanceSceneButtonDoubleClick>(b =>
            {
                b.firstButton = first;
                b.secondButton = second;
                b.mScorePerfect = Effect(go, "Perfect");
                b.mScoreCool = Effect(go, "Cool");
                b.mScoreGood = Effect(go, "Good");
                b.mScoreMiss = Effect(go, "Miss");
            });
        });

        static GameObject ScoreTotal() => Prefab("UI - GameObject - ScoreTotal - NO1", go =>
        {
            go.With<AudioSource>(a => a.playOnAwake = false);
            GameObject contents = Go("UI - GameObject - Contents", go);
            Go("UI - Sprite - NewHigh", contents).With<AudioSource>(a => a.playOnAwake = false);
            foreach (string line in new[] { "ScoreDance", "ScoreDressUp", "ScoreMakeUp", "ScoreSpa" }) Label(contents.transform, "UI - Label - " + line);
            UILabel total = Label(contents.transform, "UI - Label - ScoreTotal");
            Go("Count Sound", total.gameObject).With<AudioSource>(a => a.playOnAwake = false);
            Anim(Go("UI - Obj - Stars", contents), Clips(1f, "Dance_UI_Star1", "Dance_UI_Star2", "Dance_UI_Star3", "Dance_UI_Star4", "Dance_UI_Star5"));
            GameObject talk = Go("Talk", contents);
            talk.With<DanceShowPopelTalk>(t =>
            {
                t.mGoodTalk = Go("Good", talk).Inactive();
                t.mAwesomeTalk = Go("Awesome", talk).Inactive();
                t.mPerfectTalk = Go("Perfect", talk).Inactive();
            });
            Texture(contents.transform, "people");
            Go("Texture - Talk - BG", contents);
            Button(contents.transform, "try_again", GameButtonId.Dance_TryAgain, -150, -250);
            Button(contents.transform, "go_on", GameButtonId.Dance_GoOn, 150, -250);
        });

        public static GameObject Groom(string name) => Prefab(name, go =>
        {
            Anim(go, Clips(1f, "entrance_00", "entrance_01", "entrance_02", "entrance_03", "entrance_04", "entrance_05", "dance_001", "dance_002", "dance_xiemu",
                "crown_sc03", "crown_sc04", "crown_sc05", "crown_sc06", "crown_sc07", "crown_sc08", "crown_sc09", "crown_sc10", "crown_sc11"));
            Mesh(Go("head", go), name + "_head");
            Mesh(Go("body", go), name + "_body");
            GameObject shadow = Go("groom_shadow", go);
            shadow.With<MeshRenderer>();
            shadow.With<TallenorSceneObjectShadow>(s => s.followingRootTrans = go.transform);
        }, LayerDefault);

        static GameObject ScreenshotCapture() => Prefab("common_screenshot_capture", go =>
        {
            Anim(go, ("ScreenshotCapture_Flash", 0.3f));
            go.With<AudioSource>(a => a.playOnAwake = false);
            go.With<GameScreenshotCapture>(c => c.previewPopupObjectPrefab = Prefab("screenshot_preview", p =>
            {
                p.With<TallenorUITransitionPlayer>();
                UITexture photo = Texture(p.transform, "Photo", 640, 360);
                p.With<GameUIPopupPhotoContent>(pc => pc.photoTexture = photo);
                GameObject grid = Go("Share Buttons", p).At(0, -250);
                grid.With<UIGrid>(g => g.cellWidth = 120);
                foreach (GameButtonId id in new[] { GameButtonId.Share_PhotoAlbum, GameButtonId.Share_Mail, GameButtonId.Share_Contest, GameButtonId.Share_Facebook, GameButtonId.Share_SinaWeibo })
                    Button(grid.transform, id.ToString(), id);
                Button(p.transform, "Share_Closed", GameButtonId.Share_Closed, 360, 220);
            }));
        });
    }
}
