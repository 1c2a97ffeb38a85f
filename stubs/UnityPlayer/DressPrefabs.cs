// The role and makeup scene managers with their panels, buttons and icons, and the dress assets that the dress
// info names (assetbundles_android/...): the model packs (a child model per item, with blank materials) and
// the icon atlases of the style packs.
using System;
using System.Linq;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using UnityEngine;
using static UnityPlayer.Build;

namespace UnityPlayer
{
    public static class DressPrefabs
    {
        static readonly string[] MakeupCategories = { "eyebrow", "eyelash", "eyecolor", "eyeshadow", "eyeliner", "cheek", "lipstick", "lip_gloss", "painting" };

        public static void Register()
        {
            Resource("scene_manager_role", RoleManager);
            Resource("scene_manager_makeup", MakeupManager);
            Resource("ice_uiatlas_home", () => Atlas("ice_uiatlas_home", new[] { "frame", "frame_selected" }));
            Resource("uiatlas_common", () => Atlas("uiatlas_common", new[] { "frame", "frame_selected" }));
            foreach (string prop in new[] { "Prop/spa@yanxian", "Prop/spa@yanying", "Prop/spa@saihong", "Prop/spa@zuichun" })
                Resource(prop, () => Prefab(prop, go => Anim(go, ("guide", 2f)), LayerDefault));
            Engine.RegisterResourceResolver(DressAsset);
        }

        /// <summary>The model pack or icon atlas that a dress bundle path names.</summary>
        static UnityEngine.Object DressAsset(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (path.StartsWith(TallenorDressAssetHelper.DressBundleModelPackDirectory))
            {
                TallenorDressModelPackInfo pack = TallenorDressAssetManager.SharedManager.GetModelPackInfo(name);
                return pack == null ? null : Prefab(name, go =>
                {
                    foreach (TallenorDressModelItemInfo item in pack.items) Model(go, item);
                }, LayerDefault);
            }
            if (path.StartsWith(TallenorDressAssetHelper.DressBundleStylePackDirectory))
                return Atlas(name, new[] { name });
            return null;
        }

        /// <summary>A worn item: a skinned mesh whose material has the properties its category's shader has.</summary>
        static void Model(GameObject pack, TallenorDressModelItemInfo item)
        {
            GameObject go = Go(item.name, pack);
            string texture = item.materialInfos[0].commonPropertyInfo.textures[0];
            switch (item.category)
            {
                case "face":
                    Mesh(go, texture, "_RimColor", "_DetailTex3");
                    go.With<MegaMorph>();
                    break;
                case "eyelash":
                case "eyecolor":
                    Mesh(go, texture);
                    go.With<MegaMorph>();
                    break;
                case "hair":
                    Mesh(go, texture, "_Graycolor", "_Discolor");
                    break;
                default:
                    Mesh(go, texture);
                    break;
            }
        }

        static GameObject CategoryButton() => Prefab("dress_category_button", go =>
        {
            UISprite icon = Sprite(go, "");
            GameObject frame = Go("Frame", go);
            UISprite frameSprite = Sprite(frame, "frame");
            Collider(go);
            go.With<UIPlaySound>();
            go.With<GameUIDressCategoryFrameSpriteButton>(b => { b.target = icon; b.frameTarget = frameSprite; b.contentData = new TallenorUIFrameSpriteButtonData("", "frame", "frame_selected"); });
        });

        static GameObject IconButton(string name, bool paint = false) => Prefab(name, go =>
        {
            UISprite icon = Sprite(go, "", 120, 114);
            UISprite select = Sprite(Go("Select", go).Inactive(), "icon_select");
            UISprite getFree = Sprite(Go("GetFree", go).Inactive(), "getfree_gp");
            GameObject lockIcon = Go("Lock", go).Inactive();
            Sprite(lockIcon, "icon_lock");
            GameObject newIcon = Go("New", go).Inactive();
            Sprite(newIcon, "icon_new");
            Collider(go, 120, 114);
            go.With<UIPlaySound>();
            go.With<GameUIDressIconSpriteButton>(b => { b.target = icon; b.selectTarget = select; b.getFreeTarget = getFree; b.lockTarget = lockIcon; b.newTarget = newIcon; b.contentData = ButtonLook(""); });
            if (paint)
            {
                go.With<GameUIButtonRecordScript>(r => { r.SelfRecordUISprite = icon; r.targetWorkPos = new Vector3(0, 40, 0); });
                go.With<GameMakeupDragButton>();
            }
        });

        static void IconPanel(GameObject ui, string panelTag, float x, bool transition)
        {
            GameObject panel = Go(panelTag, ui).At(x, 0).Tagged(panelTag);
            if (transition)
            {
                panel.With<TallenorUITransitionPlayer>();
                panel.With<UIScrollView>();
            }
            panel.With<UIPanel>();
            Go("Grid", panel).With<UIGrid>(g => { g.maxPerLine = 2; g.cellWidth = 130; g.cellHeight = 120; });
        }

        static void CommonButtons(GameObject ui, bool withBack)
        {
            Button(ui.transform, "Common_Map", GameButtonId.Common_Map, -580, 300);
            Button(ui.transform, "Common_Music", GameButtonId.Common_Music, -470, 300);
            Button(ui.transform, "Common_Store", GameButtonId.Common_Store, -360, 300);
            Button(ui.transform, "Common_Next", GameButtonId.Common_Next, 580, -300);
            if (withBack) Button(ui.transform, "Common_Back", GameButtonId.Common_Back, -580, -300);
        }

        static GameObject RoleManager() => Prefab("scene_manager_role", go =>
        {
            GameObject ui = Go("UI Root - Role", go);
            GameObject categoryTransition = Go("Category Transition", ui);
            categoryTransition.With<TallenorUITransitionPlayer>();
            IconPanel(categoryTransition, "UIPanel_RoleCategory", 560, false);
            IconPanel(ui, "UIPanel_RoleIcon", 380, true);
            CommonButtons(ui, false);
            go.With<GameRoleSceneManager>(m =>
            {
                m.uiRootTrans = ui.transform;
                m.uiCategoryButtonObjectPrefab = CategoryButton();
                m.uiIconItemObjectPrefab = IconButton("role_icon");
                m.uiIconItemHeadObjectPrefab = IconButton("role_head_icon");
                m.unlockEffectPrefab = Prefab("unlock_effect", e => { });
            });
        });

        static GameObject MakeupManager() => Prefab("scene_manager_makeup", go =>
        {
            GameObject ui = Go("UI Root (2D) - MakeUp", go);
            IconPanel(ui, "UIPanel_DressCategory", 580, false);
            IconPanel(ui, "UIPanel_DressIcon", -225, true);
            GameObject tool = Go("Makeup Tool", ui).At(-480, -250);
            Sprite(tool, "", 80, 160);
            Collider(tool, 80, 160);
            tool.With<GameMakeupToolController>();
            CommonButtons(ui, true);
            go.With<GameMakeUpSceneManager>(m =>
            {
                m.uiRootTrans = ui.transform;
                m.backgroundResourceName = "bride_spa_background";
                m.uiCategoryButtonObjectPrefab = CategoryButton();
                m.uiIconItemObjectPrefab_eyebrows_shap = IconButton("icon_eyebrow");
                m.uiIconItemObjectPrefab_eyelash = IconButton("icon_eyelash");
                m.uiIconItemObjectPrefab_pupil = IconButton("icon_eyecolor");
                m.uiIconItemObjectPrefab_painting = IconButton("icon_painting");
                m.uiIconItemObjectPrefab_eyeline = IconButton("icon_eyeliner", true);
                m.uiIconItemObjectPrefab_eyeshadow = IconButton("icon_eyeshadow", true);
                m.uiIconItemObjectPrefab_rouge = IconButton("icon_cheek", true);
                m.uiIconItemObjectPrefab_lipstick = IconButton("icon_lipstick", true);
                m.uiIconItemObjectPrefab_lip_gloss = IconButton("icon_lip_gloss", true);
                m.uiIconClearItemObjectPrefab = IconButton("icon_clear");
                m.uiIconItemObjectPrefab_Cleaner = Prefab("icon_cleaner", c =>
                {
                    Sprite(c, "icon_cleaner", 120, 114);
                    Collider(c, 120, 114);
                    GameObject select = Go("Select", c).Inactive();
                    Sprite(select, "icon_select");
                    c.With<GameMakeupCleanerController>(cc => cc.selectTarget = select);
                });
                m.unlockEffectPrefab = Prefab("unlock_effect", e => { });
            });
        });

        /// <summary>A dress colour swatch.</summary>
        public static GameObject ColorButtonPrefab() => Prefab("dress_color_button", go =>
        {
            UISprite swatch = Sprite(go, "color_default", 80, 80);
            UISprite select = Sprite(Go("Select", go).Inactive(), "color_select");
            UISprite getFree = Sprite(Go("GetFree", go).Inactive(), "getfree_gp");
            UISprite lockSprite = Sprite(Go("Lock", go).Inactive(), "color_lock");
            Collider(go, 80, 80);
            go.With<TweenScale>(t => { t.from = Vector3.one * 0.001f; t.to = Vector3.one; t.enabled = false; });
            go.With<GameDressColorButton>(b => { b.target = swatch; b.selectSprite = select; b.getfreeSprite = getFree; b.lockSprite = lockSprite; b.contentData = ButtonLook("color_default"); });
        });
    }
}
