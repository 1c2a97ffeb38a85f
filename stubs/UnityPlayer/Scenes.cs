// The player's table of the scenes and prefabs that the game opens by name: each is built here, in its
// plainest form, in place of Unity's scene and prefab files.
using UnityEngine;

namespace UnityPlayer
{
    public static class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene(0, "Splash", MainScenes.BuildSplash);
            Engine.RegisterScene(1, "Main", MainScenes.BuildMain);
            Engine.RegisterScene(2, "Dance", DancePrefabs.BuildDanceScene);
            Engine.RegisterScene(3, "Wedding", WeddingPrefabs.BuildWeddingScene);
            Engine.RegisterScene(4, "Empty", () => { });
            MapPrefabs.Register();
            StorePrefabs.Register();
            DressPrefabs.Register();
            DancePrefabs.Register();
            WeddingPrefabs.Register();
            PetPrefabs.Register();
        }
    }
}
