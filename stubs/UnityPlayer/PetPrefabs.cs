// The pets in Resources (PetHouse/pony, puppy, kitty, bunny): each with its animations, idle player, shadow,
// and the bones and parts that GamePetController looks up.
using RenreRia.GlobalCommon;
using UnityEngine;
using static UnityPlayer.Build;

namespace UnityPlayer
{
    public static class PetPrefabs
    {
        public static void Register()
        {
            Resource("PetHouse/pony", () => Pet("pony", "Horse001Pelvis/Horse001Spine1", "asset_pony_hair_001_item_009"));
            Resource("PetHouse/puppy", () => Pet("puppy", "puppy/puppy Pelvis", "asset_puppy_ear", "asset_puppy_tail"));
            Resource("PetHouse/kitty", () => Pet("kitty", "Bip001/Bip001 Pelvis"));
            Resource("PetHouse/bunny", () => Pet("bunny", "Bip001/Bip001 Pelvis", "asset_bunny_ear", "asset_bunny_tail"));
        }

        static GameObject Pet(string name, string pelvisPath, params string[] parts) => Prefab(name, go =>
        {
            Anim(go, ("pet_idle", 2f), ("pet_seat", 2f), ("entrance_02", 1f), ("dance_001", 2f), ("dance_xiemu", 2f), ("crown_sc05", 0.5f), ("crown_sc06", 0.5f), ("crown_sc11", 0.5f));
            go.With<TallenorRoleIdleAnimationPlayer>();
            Transform bone = go.transform;
            foreach (string boneName in pelvisPath.Split('/')) bone = Go(boneName, bone).transform;
            foreach (string part in parts) Go(part, go);
            GameObject shadow = Go("pet_shadow", go);
            shadow.With<MeshRenderer>();
            shadow.With<TallenorSceneObjectShadow>();
        }, LayerDefault);
    }
}
