// The store popups: the normal store with every product, the mini store for one product beside the full
// pack, and the purchase object that they start.
using RenreRia.GlobalCommon;
using UnityEngine;
using static UnityPlayer.Build;

namespace UnityPlayer
{
    public static class StorePrefabs
    {
        static readonly (string name, GameStoreProductId id)[] Products =
        {
            ("Product - Full", GameStoreProductId.Unlock_All),
            ("Product - Dresses", GameStoreProductId.Dresses),
            ("Product - Dance", GameStoreProductId.SceneLimitation_Dance),
            ("Product - Spa", GameStoreProductId.SceneLimitation_Spa),
            ("Product - Photo", GameStoreProductId.SceneLimitation_Photo),
            ("Product - Boutique", GameStoreProductId.SceneLimitation_Boutique),
            ("Product - Pet", GameStoreProductId.Pets),
        };

        public static void Register()
        {
            Resource("common_normal_store", () => Store<GameNormalStoreManager>("common_normal_store", NormalStorePanel()));
            Resource("common_mini_store", () => Store<GameMiniStoreManager>("common_mini_store", MiniStorePanel()));
            Resource("store_uiatlas", () => Atlas("store_uiatlas", new[] { "store_bg" }));
            Engine.RegisterResource("bride_ministore_dabao_", () => BlankTexture("bride_ministore_dabao_", 64, 64));
        }

        static GameObject Store<T>(string name, GameObject panel) where T : GameStoreManagerBase => Prefab(name, go => go.With<T>(m =>
        {
            m.uiStoreUIAtlasResourceName = "store_uiatlas";
            m.uiStoreObjectPrefab = panel;
            m.storeProductPurchaseObjectPrefab = Prefab("store_product_purchase", p => p.With<GameStoreProductPurchase>());
        }));

        static void ProductButton(Transform parent, string name, GameStoreProductId id, float x, float y)
        {
            GameObject go = Go(name, parent).At(x, y);
            Sprite(go, name);
            Collider(go);
            go.With<UIPlaySound>();
            UILabel price = Label(go.transform, "Price");
            go.With<GameUIStoreProductSpriteButton>(b => { b.storeProductId = id; b.priceLabel = price; b.contentData = ButtonLook(name); });
        }

        static GameObject NormalStorePanel() => Prefab("normal_store_panel", go =>
        {
            go.With<TallenorUITransitionPlayer>();
            Button(go.transform, "Store_Close", GameButtonId.Store_Close, 560, 300);
            Button(go.transform, "Store_Restore", GameButtonId.Store_Restore, -300, -300);
            GameUISpriteIDButton god = Button(go.transform, "Store_GodMode", GameButtonId.Store_GodMode, 300, -300);
            Label(god.transform, "Label");
            for (int i = 0; i < Products.Length; i++)
                if (Products[i].id != GameStoreProductId.SceneLimitation_Boutique) ProductButton(go.transform, Products[i].name, Products[i].id, -450 + 150 * i, 0);
            ProductButton(go.transform, "Product - RemoveAds", GameStoreProductId.RemoveAds, -200, -300);
        });

        static GameObject MiniStorePanel() => Prefab("mini_store_panel", go =>
        {
            go.With<TallenorUITransitionPlayer>();
            Texture(go.transform, "Texture - Background", 800, 500);
            Button(go.transform, "Store_Close", GameButtonId.Store_Close, 380, 230);
            Button(go.transform, "UI - Sprite Button (Id) Shop", GameButtonId.Store_Shop, 0, -230);
            Sprite(Go("Sprite - Name", go).At(0, 200), "store_name");
            GameObject partyBuy = Go("Party_buy", go);
            Go("Party_buy - Title", partyBuy).Inactive();
            for (int i = 0; i < Products.Length; i++) ProductButton(go.transform, Products[i].name, Products[i].id, i == 0 ? -150 : 150, 0);
        });
    }
}
