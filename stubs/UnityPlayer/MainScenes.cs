// Scene 0, the splash, and scene 1, the main scene: the persistent roots, the singletons that nothing
// creates in code, the cameras, the screen mask and the bride.
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using UnityEngine;
using static UnityPlayer.Build;

namespace UnityPlayer
{
    public static class MainScenes
    {
        const float ManualHeight = 768f;

        public static void BuildSplash()
        {
            GameObject splash = Go("Splash", (Transform)null, LayerUI);
            splash.With<TallenorGlobalSplash>();
            Texture(splash.transform, "Background");
            Go("Splash Camera", splash).With<Camera>(c => { c.orthographic = true; c.orthographicSize = 1; c.cullingMask = 1 << LayerUI; });
        }

        /// <summary>The bride's animations, with the lengths that the scenes wait for.</summary>
        static readonly (string, float)[] BrideClips =
        {
            ("role_idle", 2f), ("makeup_idle", 2f), ("makeup_eye", 2f), ("dance_idle", 2f),
            ("role_lookup", 0.5f), ("role_bow", 0.5f), ("role_relookup", 0.5f), ("role_rebow", 0.5f), ("makeup_facesee", 0.5f),
            ("entrance_01", 1f), ("entrance_02", 1f), ("entrance_03", 1f), ("entrance_04", 1f), ("entrance_05", 1f),
            ("dance_001", 5f), ("dance_002", 5f), ("dance_xiemu", 2f),
            ("crown_sc04", 0.5f), ("crown_sc05", 0.5f), ("crown_sc06", 0.5f), ("crown_sc07", 0.5f), ("crown_sc08", 0.5f),
            ("crown_sc09", 2.5f), ("crown_sc10", 0.5f), ("crown_sc11", 3f),
        };

        public static void BuildMain()
        {
            GameObject root = Go("Game Root");
            Camera mainCamera = Go("Main Camera", root).At(0, 0, -20).Tagged("MainCamera").With<Camera>(c => { c.fieldOfView = 60; c.cullingMask = 1 << LayerDefault; });
            Go("DressEffect Camera", root).With<Camera>(c => c.cullingMask = 0);

            GameObject sceneRoot = Go("Scene Root", root).Tagged("Scene_Content_Root");
            GameObject characterRoot = Go("Character Root", sceneRoot);
            characterRoot.With<WindowAutoYaw>();
            GameObject doll = Go("doll", characterRoot);
            Anim(doll, BrideClips);
            doll.With<TallenorRoleIdleAnimationPlayer>();
            doll.With<AudioSource>(a => a.playOnAwake = false);
            GameObject bones = Go("doll Root", doll).Tagged("Player");
            Go("doll Head", bones).At(0, 1.5f);
            Go("doll L Finger4", bones).At(-0.4f, 1f);
            Go("doll R Finger4", bones).At(0.4f, 1f);
            GameObject shadow = Go("doll_yinying(Clone)", doll);
            shadow.With<MeshRenderer>();
            shadow.With<TallenorSceneObjectShadow>(s => s.followingRootTrans = bones.transform);
            characterRoot.SetActive(false);

            // NGUI's root at its manual height: 768 UI units fill the screen's height, whatever its pixels.
            GameObject uiRoot = Go("UI Root", root, LayerUI).At(100, 0);
            uiRoot.transform.localScale = Vector3.one * (2f / ManualHeight);
            Camera sceneUiCamera = Go("Scene UI Camera", uiRoot).With<Camera>(c => { c.orthographic = true; c.orthographicSize = 1; c.cullingMask = 1 << LayerUI; });
            sceneUiCamera.gameObject.With<UICamera>();
            Camera screenUiCamera = Go("Screen UI Camera", uiRoot).With<Camera>(c => { c.orthographic = true; c.orthographicSize = 1; c.depth = 1; c.cullingMask = 1 << LayerUI; });
            screenUiCamera.gameObject.With<UICamera>();
            GameObject mask = Go("Screen Mask", screenUiCamera.gameObject).At(0, 0, 1);
            int tMaskWidth = Mathf.CeilToInt(ManualHeight * Screen.width / Screen.height);
            mask.With<UITexture>(t => { t.width = tMaskWidth; t.height = (int)ManualHeight; t.color = Color.clear; t.depth = 100; });
            Collider(mask, tMaskWidth, (int)ManualHeight).enabled = false;
            TallenorUIScreenMask screenMask = mask.With<TallenorUIScreenMask>();

            GameObject gesturePanel = Go("Gesture Panel", screenUiCamera.gameObject).At(-560, -320);
            Transform[] gestureIcons = { Go("Icon - Tap", gesturePanel).transform, Go("Icon - Drag", gesturePanel).transform, Go("Icon - Pinch", gesturePanel).transform };
            gesturePanel.With<GameGesturePanel>(g => { g.gestureTypes = new[] { TallenorGestureType.Tap, TallenorGestureType.Drag, TallenorGestureType.Pinch }; g.gestureIconTranses = gestureIcons; });

            Go("WelcomeVoice", root).With<AudioSource>(a => a.playOnAwake = false);
            Go("PhotoVoice", root).With<AudioSource>(a => a.playOnAwake = false);
            AudioSource music = Go("Background Music", root).With<AudioSource>(a => a.playOnAwake = false);

            root.With<TallenorDressController>();
            root.With<GameFaceController>();
            root.With<GameStoreController>();
            GameObject pets = Go("Pet Controller", root);
            pets.With<TallenorPetDressController>();
            pets.With<GamePetController>();
            Go("Icon Color Buttons", root).With<GameIconColorButtonController>(c =>
            {
                c.IconColorBtnPerfab = DressPrefabs.ColorButtonPrefab();
                c.unLockDressEffectPrefab = Prefab("unlock_effect", go => { });
            });
            root.With<GameMainController>(m =>
            {
                m.firstSceneId = World.FirstScene;
                m.screenRootTrans = screenUiCamera.transform;
                m.sceneRootTrans = sceneRoot.transform;
                m.sceneCharacterRootTrans = characterRoot.transform;
                m.sceneCharacterTrans = doll.transform;
                m.sceneUIRootTrans = sceneUiCamera.transform;
                m.sceneMainCamera = mainCamera;
                m.mainScreenMask = screenMask;
                m.bgMusicAudioSource = music;
            });
        }
    }
}
