/*
 * Checks two controllers on the map. The pet controller must load a pet with its basic dress, idle
 * animation and shadow. The color swatch controller must tint a worn dress and record the color.
 * The swatches are built by hand under the map's UI root after their target item is set, and
 * clicks on named swatch buttons drive the rest.
 */
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    public class PetColorTests
    {
        [Fact]
        public void SwitchingThePetLoadsItWithItsBasicDressShadowAndIdleAnimation()
        {
            GameWorld.Start();
            GameWorld.WaitForScene<GameMapSceneManager>();
            GamePetController pets = GamePetController.ShareController;

            pets.InitPetBoneData(PetType.Pony);
            // Pet loading is not finished when InitPetBoneData returns, so the checks wait for
            // IsPetInitFinished.
            GameWorld.WaitUntil(() => pets.IsPetInitFinished);

            Assert.Equal("pony", pets.CurPetTrans.name);
            Assert.True(TallenorPetDressController.SharedController.StyleItemIsDressed("basic_pony_horn"));
            Assert.Equal("pet_idle", pets.CharacterAnimPlayer.CurrentAnimName);
            // The shadow must follow the pony's spine bone rather than the pet root.
            Assert.Equal(pets.CurPetTrans.Find("Horse001Pelvis/Horse001Spine1"), pets.CurPetTrans.GetComponentInChildren<TallenorSceneObjectShadow>().followingRootTrans);
            GameWorld.NoExceptions();
        }

        [Fact]
        public void ASwatchTintsTheWornDressAndIsRecordedAndALockedSwatchStaysLocked()
        {
            GameWorld.Start();
            GameWorld.WaitForScene<GameMapSceneManager>();
            GameIconColorButtonController swatches = GameIconColorButtonController.ShareController;
            Transform parent = GameWorld.Find("UI Root - Map").transform;
            // SetTargetData comes before Create so that the swatches are built for dress_001.
            swatches.SetTargetData(TallenorDressController.SharedController.CurrStyleItemData("dress_001"), "dress_001", true);
            swatches.Create(parent);
            World.Wait(0.5f);
            SkinnedMeshRenderer gown = TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers["dress_001"];

            World.Click("dress_001_red");
            // The red swatch sets the material color to 230, 40, 60 out of 255 with full alpha,
            // and records "red" for the dress category.
            Assert.Equal(new Color(230 / 255f, 40 / 255f, 60 / 255f, 1f), gown.sharedMaterial.color);
            Assert.Equal("red", GameData.SharedData.GetTargetCategoryRecordColor("dress"));

            GameDressColorButton pink = GameWorld.Component<GameDressColorButton>("dress_001_pink");
            // The pink swatch starts locked, and clicking it changes neither its lock nor the
            // recorded red.
            Assert.True(pink.isLocked);
            World.Click("dress_001_pink");
            World.Wait(0.5f);
            Assert.True(pink.isLocked);
            Assert.Equal("red", GameData.SharedData.GetTargetCategoryRecordColor("dress"));

            // Building the swatches again must mark the recorded color as selected through the red
            // button's Select child.
            swatches.Create(parent);
            World.Wait(0.5f);
            Assert.True(GameWorld.Find("dress_001_red").transform.Find("Select").gameObject.activeSelf);
            GameWorld.NoExceptions();
        }
    }
}
