// The map scene's manager prefab and the popups that the map opens: the first-game tutorial, the bird with
// its letter, the invitation, the rate-us popup and the locked-scene mask.
using RenreRia.GlobalCommon;
using UnityEngine;
using static UnityPlayer.Build;

namespace UnityPlayer
{
    public static class MapPrefabs
    {
        static readonly (string name, GameButtonId id)[] Buildings =
        {
            ("UI - Sprite Button (Dressup)", GameButtonId.Map_Dressup),
            ("UI - Sprite Button (Role)", GameButtonId.Map_Role),
            ("UI - Sprite Button (Makeup)", GameButtonId.Map_Makeup),
            ("UI - Sprite Button (Dressup01)", GameButtonId.Map_Dressup01),
            ("UI - Sprite Button (Dance)", GameButtonId.Map_Dance),
            ("UI - Sprite Button (SPA)", GameButtonId.Map_SPA),
            ("UI - Sprite Button (Photo)", GameButtonId.Map_Photo),
        };

        public static void Register()
        {
            Resource("scene_manager_map", MapManager);
            Resource("common_retaus", Retaus);
            Resource("common_scene_lock_mask", LockMask);
            Resource("atlas_map_title", () => Atlas("atlas_map_title", new[] { "map_title" }));
        }

        static GameObject MapManager() => Prefab("scene_manager_map", go =>
        {
            GameObject ui = Go("UI Root - Map", go);
            Texture(ui.transform, "BackGround", 1366, 768).depth = -10;
            GameObject map = Go("Map", ui);
            map.With<TallenorUITransitionPlayer>();
            // The row scrolls 330 a step between the two ends that the map's bounds name: with the root at
            // world x 100, the grid stands at 459 (the first building shown) down to -531 (the last shown).
            GameObject grid = Go("Grid", map).At(459, -22);
            for (int i = 0; i < Buildings.Length; i++)
            {
                GameUISpriteIDButton b = Button(grid.transform, Buildings[i].name, Buildings[i].id, -990 + 330 * i, 0);
                b.gameObject.With<GameUIMapFrameAnimManager>(f => { f.target = b.GetComponent<UISprite>(); f.frameSprites = new[] { Buildings[i].name + "_1", Buildings[i].name + "_2" }; });
                if (Buildings[i].id == GameButtonId.Map_Dance) Go("CardPosition", b.gameObject).At(0, 60);
            }
            GameObject topLeft = Go("Top Left", ui).At(-560, 300);
            topLeft.With<GameSceneContentAutoEvade>(e => { e.evadedHorizontally = true; e.evadedOffset = new Vector2(0.01f, 0); });
            Button(topLeft.transform, "Common_Home", GameButtonId.Common_Home, 0, 0);
            Button(topLeft.transform, "Common_Music", GameButtonId.Common_Music, 110, 0);
            Button(topLeft.transform, "Main_ForParents", GameButtonId.Main_ForParents, 220, 0);
            Button(topLeft.transform, "Main_TermsOfUse", GameButtonId.Main_TermsOfUse, 330, 0);
            GameUISpriteIDButton store = Button(ui.transform, "Map_Store", GameButtonId.Map_Store, 400, 300);
            store.gameObject.With<GameUIMapFrameAnimManager>(f => f.target = store.GetComponent<UISprite>());
            Button(ui.transform, "Main_Close", GameButtonId.Main_Close, 560, 180);
            Button(ui.transform, "UI - Sprite Button (PetHouse)", GameButtonId.Map_PetHouse, -300, -280);
            Button(ui.transform, "UI - Sprite Button (PlayerChoose)", GameButtonId.Map_PlayerChoose, 300, -280);
            Button(ui.transform, "Main_Left", GameButtonId.Main_Left, -600, -250);
            Button(ui.transform, "Main_Right", GameButtonId.Main_Right, 600, -250);
            GameObject title = Go("Title", ui).At(0, 300);
            Sprite(title, "map_title");
            title.With<TallenorUIAtlasLocalize>(l => l.key = "atlas_map_title");
            GameObject prompt = Go("BridPrompt", ui).At(440, 230).Tagged("BridPrompt");
            GameObject promptHand = Go("Prompt Hand", prompt);
            Sprite(promptHand, "prompt_hand");
            promptHand.SetActive(false);
            prompt.With<GameBridPrompt>(p => p.promptObject = promptHand);
            // The promo's first child is its button, which it hides while no promo is ready.
            GameObject crossPromo = Go("Cross Promo", ui).At(-560, -150);
            Sprite(Go("Cross Promo Icon", Button(crossPromo.transform, "Cross Promo Button", GameButtonId.None).gameObject), "cross_promo");
            crossPromo.With<CrossPromo>();

            go.With<GameInvitationController>(c =>
            {
                c.invitationPresentObjectPrefab = InvitationPresent();
                c.remainingTimeLabelObjectPrefab = Prefab("remaining_time_label", l => l.With<UILabel>(t => t.text = "00:00:00"));
            });
            go.With<GameMapSceneManager>(m =>
            {
                m.uiRootTrans = ui.transform;
                m.firstGameTutorialPrefab = Tutorial();
                m.birdAndMail = BirdAndMail();
            });
        });

        static GameObject Tutorial() => Prefab("first_game_tutorial", go =>
        {
            Button(go.transform, "Tutorial - Select Role", GameButtonId.Map_Tutorial_SelectRole, -200, 0);
            Button(go.transform, "Tutorial - Phone News", GameButtonId.Map_Tutorial_PhoneNews, 200, 0);
        });

        /// <summary>The bird and its letter, seen by their own camera.</summary>
        static GameObject BirdAndMail() => Prefab("bird_and_mail", go =>
        {
            Camera mailCamera = Go("Mail Camera", go, LayerMail).With<Camera>(c => { c.orthographic = true; c.orthographicSize = 1; c.cullingMask = 1 << LayerMail; c.depth = 2; });
            GameObject parent = Go("Bird Parent", go, LayerMail).At(0, 0, 10);
            GameObject bird = Go("Bird", parent);
            Anim(bird, ("map_in", 1f), ("map_stand", 1f), ("map_out", 1.5f));
            bird.With<AudioSource>(a => a.playOnAwake = false);
            Go("Bird Body", bird).With<CapsuleCollider>(c => { c.radius = 0.5f; c.height = 1f; });
            GameObject mailParent = Go("Mail Parent", parent);
            GameObject mail = Go("Mail", mailParent);
            Anim(mail, ("map_in", 1f), ("map_stand", 1f), ("map_open", 1f));
            go.With<GameMailController>(m =>
            {
                m.mailCamera = mailCamera;
                m.parentObj = parent;
                m.birdAnim = bird.GetComponent<Animation>();
                m.mailAnim = mail.GetComponent<Animation>();
                m.mailParent = mailParent.transform;
            });
        }, LayerMail);

        static GameObject InvitationPresent() => Prefab("invitation_present", go =>
        {
            go.With<AudioSource>(a => a.playOnAwake = false);
            go.With<GameInvitationPresent>(p => p.popupObjectPrefab = Prefab("invitation_popup", popup =>
            {
                Anim(popup, ("invitation_appear", 0.3f), ("invitation_disappear", 0.3f));
                popup.With<TallenorUITransitionPlayer>(t => { t.appearAnimationClip = "invitation_appear"; t.disappearAnimationClip = "invitation_disappear"; });
                GameObject card = Go("Card", popup);
                card.With<GameUiInvitationAutoController>();
                foreach (PopupMessageTypes type in new[] { PopupMessageTypes.msg_FirstInvitation, PopupMessageTypes.msg_NewInviation, PopupMessageTypes.msg_FinishedInviation, PopupMessageTypes.msg_FirstInvitationRemaind })
                    Label(card.transform, type.ToString(), "txt_invitation_" + type);
                Button(popup.transform, "Invitation_Go", GameButtonId.Invitation_Go, -150, -200);
                Button(popup.transform, "Invitation_Dressup", GameButtonId.Invitation_Dressup, 150, -200);
                Button(popup.transform, "Invitation_Close", GameButtonId.Invitation_Close, 300, 250);
            }));
        });

        static GameObject Retaus() => Prefab("common_retaus", go =>
        {
            GameObject panel = Go("Rate Us Panel", go);
            panel.With<TallenorUITransitionPlayer>();
            GameUISpriteIDButton rate = Button(panel.transform, "Retaus_Rate", GameButtonId.None, -100, -100);
            Button(panel.transform, "Retaus_Later", GameButtonId.None, 100, -100);
            go.With<GameRetaus>(r => r.rateButton = rate);
        });

        static GameObject LockMask() => Prefab("common_scene_lock_mask", go =>
        {
            go.With<GameSceneLockMask>(m => { m.mSelfLockMaskType = GameSceneLockMaskType.ShowMiniStoreFirst; m.lockMaskObjectPrefab = Prefab("scene_lock_panel", panel =>
            {
                GameUISpriteIDButton leftTime = Button(panel.transform, "SceneLock_LeftTime", GameButtonId.SceneLock_LeftTime, 0, 0);
                Label(leftTime.transform, "Remaining Time");
                Button(panel.transform, "SceneLock_UnLock", GameButtonId.SceneLock_UnLock, 0, -120);
                Button(panel.transform, "Common_Map", GameButtonId.Common_Map, -500, 280);
            }); });
        });
    }
}
