// The wedding ceremony: its Unity scene "Wedding" (carriage, ponies, bishop, camera rig, flowers, fireworks),
// its manager prefab with the ceremony UI, the crown panel, and the crowns and wands.
using RenreRia.GlobalCommon;
using UnityEngine;
using static UnityPlayer.Build;

namespace UnityPlayer
{
    public static class WeddingPrefabs
    {
        static readonly string[] CeremonyClips = { "crown_sc02", "crown_sc03", "crown_sc04", "crown_sc05", "crown_sc06", "crown_sc07", "crown_sc08", "crown_sc09", "crown_sc10", "crown_sc11" };

        public static void Register()
        {
            Resource("scene_manager_wedding", WeddingManager);
            Engine.RegisterResource("coronation_dk", () => BlankTexture("coronation_dk", 64, 64));
            Engine.RegisterResource("Title", () => BlankTexture("Title", 64, 16));
            for (int i = 1; i <= 5; i++)
            {
                string crown = "crown_00" + i, wand = "wand_00" + i;
                Resource(crown, () => Prefab(crown, go => Anim(go, Clips(0.5f, "crown06", "crown07", "crown08", "crown09")), LayerDefault));
                Resource(wand, () => Prefab(wand, go => Anim(go, Clips(0.5f, "wand06", "wand07", "wand08", "wand09", "wand10", "wand11")), LayerDefault));
            }
        }

        static GameObject Pony(Transform parent, string name)
        {
            GameObject pony = Go(name, parent);
            Anim(pony, ("run", 1f), ("crown_sc03", 1f));
            Go("pony_hair_bone", pony);
            return pony;
        }

        public static void BuildWeddingScene()
        {
            GameObject root = Go("WeddingSceneRoot");
            GameObject rig = Go("Camera Rig", root).Tagged("weddingCameraAnim");
            Anim(rig, Clips(0.5f, CeremonyClips));
            Go("Camera", rig).At(0, 1.5f, -6).Tagged("weddingCamera");
            Go("Camera Target", rig).At(0, 1f, 0).Tagged("weddingCameraTarget");
            GameObject carriage = Go("Carriage", root);
            Anim(Go("Dumache", carriage), ("crown_sc02", 0.5f), ("crown_sc03", 0.5f), ("crown_sc04", 0.5f)).gameObject.With<AudioSource>(a => a.playOnAwake = false);
            Pony(root.transform, "pony_skin");
            Pony(root.transform, "pony_skin_1");
            Anim(Go("bishop", root), Clips(0.5f, "crown_sc06", "crown_sc07", "crown_sc08", "crown_sc09", "crown_sc11"));
            Go("CoronationGameObject", root);
            GameObject flowers = Go("Flower_particle", root);
            flowers.With<ParticleSystem>();
            flowers.With<AudioSource>(a => a.playOnAwake = false);
            GameObject fireworks = Go("Fireworks", root);
            fireworks.With<ParticleSystem>();
            fireworks.With<GameFireWorkRandomTool>();
        }

        static GameObject WeddingManager() => Prefab("scene_manager_wedding", go =>
        {
            GameObject ui = Go("UI Root (2D) - WeddingScene", go);
            GameObject map = Button(ui.transform, "map", GameButtonId.Common_Map, -580, 300).gameObject;
            GameObject skip = Button(ui.transform, "skin", GameButtonId.Map_Dance, 580, 300).gameObject;
            foreach (GameObject hidden in new[] { map, skip })
            {
                hidden.GetComponent<UISprite>().enabled = false;
                hidden.GetComponent<BoxCollider>().enabled = false;
            }
            Texture(ui.transform, "title_bg", 400, 80).transform.localPosition = new Vector3(0, 300);
            GameObject bottom = Go("Anchor(bottom)", ui).At(0, -360);
            GameObject next = Button(bottom.transform, "next", GameButtonId.Common_Next, 560, 60).gameObject;
            next.With<TweenPosition>(t => { t.from = new Vector3(560, -200); t.to = new Vector3(560, 60); t.duration = 0.3f; t.enabled = false; });
            go.With<GameWeddingSceneManager>(m =>
            {
                m.uiRootTrans = ui.transform;
                m.ringPerfab = Prefab("ring_panel", ring =>
                {
                    ring.With<UITexture>(t => { t.width = 1000; t.height = 200; });
                    ring.With<TweenPosition>(t => { t.from = new Vector3(0, -200); t.to = new Vector3(0, 132); t.duration = 0.3f; t.enabled = false; });
                    GameObject panel = Go("Crown Panel", ring).Tagged("UIPanel_DressIcon");
                    panel.With<UIPanel>();
                    Go("Grid", panel).With<UIGrid>(g => g.cellWidth = 150);
                });
                m.BrideRingPerfeb = Prefab("crown_icon", icon =>
                {
                    UISprite sprite = Sprite(icon, "", 120, 120);
                    UISprite select = Sprite(Go("Select", icon).Inactive(), "");
                    UISprite getFree = Sprite(Go("GetFree", icon).Inactive(), "getfree_gp");
                    GameObject lockIcon = Go("Lock", icon).Inactive();
                    Collider(icon, 120, 120);
                    icon.With<UIPlaySound>();
                    icon.With<GameUIDressIconSpriteButton>(b => { b.target = sprite; b.selectTarget = select; b.getFreeTarget = getFree; b.lockTarget = lockIcon; b.contentData = ButtonLook(""); });
                });
                m.ponyHairMesh = Prefab("pony_hair", hair => hair.With<SkinnedMeshRenderer>(r => r.bones = new[] { Go("pony_hair_bone", hair).transform }), LayerDefault);
                m.ponyMaterial = BlankMaterial("pony_hair");
                m.unlockEffectPrefab = Prefab("unlock_effect", e => { });
            });
        });
    }
}
