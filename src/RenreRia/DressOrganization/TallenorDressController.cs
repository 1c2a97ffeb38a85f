/*
 * Keeps two sets of pending changes, items to add and item names to remove, and applies them in
 * UpdateStyleItems. Each added item's model is copied from its loaded model pack onto the
 * character and bound to the root bone. Worn items are tracked in two dictionaries with matching
 * keys. SetDressCharacter must come first; it also queues the basic dress once, and Update puts
 * that on as soon as every pending model pack is downloaded. Skin textures and rewarded unlocks
 * sit alongside, and the pet subclass drops the basic dress and uses its own unlock keys.
 */
using System.Collections.Generic;
using RenreRia.GlobalCommon;
using UnityEngine;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// Dresses a character: items are prepared (their model packs load), then put on the character's root
	/// bone together, one item per category. It also keeps the items unlocked by rewarded videos.
	/// </summary>
	public class TallenorDressController : MonoBehaviour
	{
		private static TallenorDressController mSharedController;

		/// <summary>
		/// The renderers of the worn items, by item name.
		/// </summary>
		public Dictionary<string, SkinnedMeshRenderer> mDressedSytleItemLinkedRenderers = new Dictionary<string, SkinnedMeshRenderer>();

		/// <summary>
		/// Worn item data. Its keys match mDressedSytleItemLinkedRenderers, since the two are
		/// filled, emptied and cleared together; that lets the code index one with the other's
		/// keys.
		/// </summary>
		private readonly Dictionary<string, TallenorDressStyleCategoryItemData> mDressedItemDatas = new Dictionary<string, TallenorDressStyleCategoryItemData>();
		/// <summary>
		/// Pending adds by item name. An item stays here until its model pack is loaded and it has
		/// been put on.
		/// </summary>
		private readonly Dictionary<string, TallenorDressStyleCategoryItemData> mWillAddedItemDatas = new Dictionary<string, TallenorDressStyleCategoryItemData>();
		/// <summary>
		/// Pending removals. Adding drops a name from here, and removing drops it from the adds, so
		/// outside UpdateStyleItems no item is pending both ways.
		/// </summary>
		private readonly List<string> mWillRemovedItemNames = new List<string>();
		private TallenorDressSkinCategoryItemData mWillSwitchSkinData;
		private string mSkinnedItemName;
		private Transform mCharacterTrans;
		private Transform mCharacterRootBoneTrans;
		/// <summary>
		/// Set when the basic dress is queued and never reset, so only the first SetDressCharacter
		/// call queues it.
		/// </summary>
		private bool mBasicDressIsPreparing;
		private bool mBasicDressIsReady;

		public static TallenorDressController SharedController
		{
			get { return mSharedController; }
		}

		protected virtual void Awake()
		{
			// The exact type check keeps a subclass instance, such as the pet controller, from
			// replacing the shared controller.
			if (GetType() == typeof(TallenorDressController))
			{
				mSharedController = this;
			}
		}

		/// <summary>
		/// Prefix for the PlayerPrefs unlock flags. The pet subclass returns its own prefix, so the
		/// two sets of unlocks stay apart.
		/// </summary>
		protected virtual string RewardUnlockPrefsKey
		{
			get { return "DressItemRewardUnlocked_"; }
		}

		protected virtual bool DressesBasicItems
		{
			get { return true; }
		}

		/// <summary>
		/// The character to dress. The first character also gets the basic dress.
		/// </summary>
		public void SetDressCharacter(Transform pCharacterTrans, string pRootBoneName)
		{
			// Switching to another character forgets the worn items without destroying their
			// objects; setting the same character again keeps them.
			if (mCharacterTrans != pCharacterTrans)
			{
				mDressedSytleItemLinkedRenderers.Clear();
				mDressedItemDatas.Clear();
			}
			mCharacterTrans = pCharacterTrans;
			Transform tRootBone = null;
			// Searches the character itself and all its descendants, inactive ones included, and
			// takes the first name match. With no match, the character's own transform serves as
			// the root bone.
			foreach (Transform tTrans in pCharacterTrans.GetComponentsInChildren<Transform>(true))
			{
				if (tTrans.name == pRootBoneName)
				{
					tRootBone = tTrans;
					break;
				}
			}
			mCharacterRootBoneTrans = tRootBone != null ? tRootBone : pCharacterTrans;
			if (DressesBasicItems && !mBasicDressIsPreparing)
			{
				mBasicDressIsPreparing = true;
				PrepareDesignStyleItems(TallenorDressAssetManager.SharedManager.BasicDressItems);
			}
		}

		public bool AllBasicDressPrepareIsReady
		{
			get { return mBasicDressIsReady; }
		}

		/// <summary>
		/// Puts the basic dress on once it is loaded.
		/// </summary>
		private void Update()
		{
			// Waits on every pending add, not just the basic items, so anything prepared in the
			// meantime is put on in the same pass. With nothing pending, the check is true at
			// once.
			if (mBasicDressIsPreparing && !mBasicDressIsReady && AllWillAddedStyleItemsIsReady)
			{
				UpdateStyleItems(false, false, true);
				mBasicDressIsReady = true;
			}
		}

		#region ---------- prepare ----------
		public void PrepareAddStyleItem(string pItemName, TallenorDressStyleCategoryItemData pItemData)
		{
			if (pItemData == null)
			{
				return;
			}
			mWillRemovedItemNames.Remove(pItemName);
			mWillAddedItemDatas[pItemName] = pItemData;
			float tProgress = pItemData.linkedModelPackBundleData.DownloadProgress;
		}

		public void removePrepareAddStyleItem(string pItemName)
		{
			mWillAddedItemDatas.Remove(pItemName);
		}

		public void PrepareRemoveStyleItem(string pItemName, TallenorDressStyleCategoryItemData pItemData)
		{
			mWillAddedItemDatas.Remove(pItemName);
			if (!mWillRemovedItemNames.Contains(pItemName))
			{
				mWillRemovedItemNames.Add(pItemName);
			}
		}

		public void PrepareRemoveStyleItemsByUICategory(TallenorUIDressCategoryData pUICategoryData)
		{
			if (pUICategoryData == null)
			{
				return;
			}
			// This only queues removals and never changes mDressedItemDatas while looping. The
			// items come off in the next UpdateStyleItems.
			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> tPair in mDressedItemDatas)
			{
				if (System.Array.IndexOf(pUICategoryData.Categories, tPair.Value.StyleItemInfo.category) >= 0)
				{
					PrepareRemoveStyleItem(tPair.Key, tPair.Value);
				}
			}
		}

		/// <summary>
		/// Prepares a set of items given as category and item name.
		/// </summary>
		public void PrepareDesignStyleItems(Dictionary<string, string> pDesignItems)
		{
			if (pDesignItems == null)
			{
				return;
			}
			// Only the item names are used, and the category keys are ignored. Unknown names are
			// logged and skipped.
			foreach (string tItemName in pDesignItems.Values)
			{
				TallenorDressStyleCategoryItemData tItemData = TallenorDressAssetManager.SharedManager.GetStyleCategoryItemData(tItemName);
				if (tItemData == null)
				{
					Debug.LogWarning("TallenorDressController: no style item " + tItemName);
					continue;
				}
				PrepareAddStyleItem(tItemName, tItemData);
			}
		}

		public bool AllWillAddedStyleItemsIsReady
		{
			get
			{
				// Starts true, so an empty pending set counts as ready; a single model pack that
				// is not downloaded makes it false.
				bool tReady = true;
				foreach (TallenorDressStyleCategoryItemData tItemData in mWillAddedItemDatas.Values)
				{
					tReady &= tItemData.linkedModelPackBundleData.IsDownloaded;
				}
				return tReady;
			}
		}

		/// <summary>
		/// Whether the icon atlases of a UI category are loaded; asking starts their load.
		/// </summary>
		public bool UiCategoryIconUiAtlasesIsReady(TallenorUIDressCategoryData pUICategoryData)
		{
			bool tReady = true;
			foreach (TallenorDressCategoryItemPackData tPackData in pUICategoryData.CategoryItemPackDatas)
			{
				foreach (TallenorDressIconCategoryItemData tItemData in tPackData.ItemDatas.Values)
				{
					tReady &= tItemData.linkedIconPackBundleData.IsDownloaded;
				}
			}
			return tReady;
		}
		#endregion

		#region ---------- dress ----------
		/// <summary>
		/// Takes off the items prepared for removal and puts on the prepared items that are loaded, each
		/// replacing the worn item of its category.
		/// </summary>
		public void UpdateStyleItems(bool pPlayDressEffect, bool pResetCharacterPose, bool pKeepWornItems)
		{
			// A worn item that is taken off gives its slot back to the basic dress's item of its category.
			foreach (string tItemName in mWillRemovedItemNames)
			{
				TallenorDressStyleCategoryItemData tItemData = CurrStyleItemData(tItemName);
				string tBasicItemName;
				// Queuing the basic item keeps the old item on until the basic model is loaded and
				// replaces it by category. Without a basic item for the category, or for the pet,
				// the old item comes off now.
				if (DressesBasicItems && tItemData != null && TallenorDressAssetManager.SharedManager.BasicDressItems.TryGetValue(tItemData.StyleItemInfo.category, out tBasicItemName))
				{
					mWillAddedItemDatas[tBasicItemName] = TallenorDressAssetManager.SharedManager.GetStyleCategoryItemData(tBasicItemName);
				}
				else
				{
					TakeOffStyleItem(tItemName);
				}
			}
			mWillRemovedItemNames.Clear();

			// Names put on are collected and removed after the loop, because a dictionary cannot
			// change while it is enumerated.
			List<string> tAddedItemNames = new List<string>();
			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> tPair in mWillAddedItemDatas)
			{
				GameObject tModel = tPair.Value.linkedModelPackBundleData.FindModel(tPair.Value.StyleItemInfo.modelItem);
				// An item whose model pack is not loaded yet stays pending for a later call.
				if (tModel == null || mCharacterTrans == null)
				{
					continue;
				}
				// Collected first because TakeOffStyleItem removes from mDressedItemDatas. This
				// also catches the same item if it is already worn, so it is put on again.
				List<string> tSameCategoryItems = new List<string>();
				foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> tDressed in mDressedItemDatas)
				{
					if (tDressed.Value.StyleItemInfo.category == tPair.Value.StyleItemInfo.category)
					{
						tSameCategoryItems.Add(tDressed.Key);
					}
				}
				// The new item takes the place of the item that it replaces among the character's children.
				int tSiblingIndex = -1;
				foreach (string tItemName in tSameCategoryItems)
				{
					SkinnedMeshRenderer tOldRenderer = mDressedSytleItemLinkedRenderers[tItemName];
					// Only the first replaced item that sits directly under the character gives
					// its position; e.g. an old veil at index 3 puts the new one at 3.
					if (tSiblingIndex < 0 && tOldRenderer != null && tOldRenderer.transform.parent == mCharacterTrans)
					{
						tSiblingIndex = tOldRenderer.transform.GetSiblingIndex();
					}
					TakeOffStyleItem(tItemName);
				}

				GameObject tItemObj = TallenorGlobalDefs.AddChild(mCharacterTrans.gameObject, tModel.name, tModel);
				if (tSiblingIndex >= 0)
				{
					// Destroy takes effect at the end of the frame, so the old object still holds
					// its index while the new one moves there.
					tItemObj.transform.SetSiblingIndex(tSiblingIndex);
				}
				SkinnedMeshRenderer tRenderer = tItemObj.GetComponentInChildren<SkinnedMeshRenderer>(true);
				if (tRenderer != null)
				{
					// Gives the copied mesh the character's root bone in place of the one it had
					// in the model pack.
					tRenderer.rootBone = mCharacterRootBoneTrans;
				}
				// A null renderer is stored too, which keeps the keys of both dictionaries in
				// step.
				mDressedSytleItemLinkedRenderers[tPair.Key] = tRenderer;
				mDressedItemDatas[tPair.Key] = tPair.Value;
				tAddedItemNames.Add(tPair.Key);
			}
			foreach (string tItemName in tAddedItemNames)
			{
				mWillAddedItemDatas.Remove(tItemName);
			}
		}

		private void TakeOffStyleItem(string pItemName)
		{
			SkinnedMeshRenderer tRenderer;
			if (mDressedSytleItemLinkedRenderers.TryGetValue(pItemName, out tRenderer) && tRenderer != null)
			{
				// The renderer's object is destroyed if there is one; the item is forgotten either
				// way.
				Destroy(tRenderer.gameObject);
			}
			mDressedSytleItemLinkedRenderers.Remove(pItemName);
			mDressedItemDatas.Remove(pItemName);
		}

		public bool StyleItemIsDressed(string pItemName)
		{
			// Worn means already put on by UpdateStyleItems, not just prepared.
			return pItemName != null && mDressedSytleItemLinkedRenderers.ContainsKey(pItemName);
		}

		/// <summary>
		/// The data of a worn item, by item name.
		/// </summary>
		public TallenorDressStyleCategoryItemData CurrStyleItemData(string pItemName)
		{
			TallenorDressStyleCategoryItemData tData;
			return mDressedItemDatas.TryGetValue(pItemName, out tData) ? tData : null;
		}

		public TallenorDressStyleCategoryItemData GetDressStyleCategoryItemData(GameObject pRendererObject)
		{
			// A linear search over the worn items for the one whose renderer sits on the given
			// object.
			foreach (KeyValuePair<string, SkinnedMeshRenderer> tPair in mDressedSytleItemLinkedRenderers)
			{
				if (tPair.Value != null && tPair.Value.gameObject == pRendererObject)
				{
					return CurrStyleItemData(tPair.Key);
				}
			}
			return null;
		}

		/// <summary>
		/// The slots taken by the worn items of a UI category's categories.
		/// </summary>
		public TallenorDressSlotItemInfo CollectDressedUICategorySlotInfo(TallenorUIDressCategoryData pUICategoryData)
		{
			TallenorDressSlotItemInfo tSlotInfo = new TallenorDressSlotItemInfo();
			foreach (TallenorDressStyleCategoryItemData tItemData in mDressedItemDatas.Values)
			{
				// Merges the slot info of every worn item whose category belongs to the UI
				// category.
				if (System.Array.IndexOf(pUICategoryData.Categories, tItemData.StyleItemInfo.category) >= 0)
				{
					tSlotInfo.AddSlotItemInfo(tItemData.linkedSlotItemInfo);
				}
			}
			return tSlotInfo;
		}

		public void StopCharacterIdleAnimation(bool pStop)
		{
			if (mCharacterTrans == null)
			{
				return;
			}
			TallenorRoleIdleAnimationPlayer tPlayer = mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
			if (tPlayer != null)
			{
				// Disabling stops the player's updates. Re-enabling only turns it back on; nothing
				// here restarts the animation.
				tPlayer.enabled = !pStop;
				if (pStop)
				{
					tPlayer.StopAnimation();
				}
			}
		}
		#endregion

		#region ---------- skin ----------
		public void PrepareSwitchSkin(TallenorDressSkinCategoryItemData pSkinData)
		{
			// Only one skin can be pending; a later call replaces it.
			mWillSwitchSkinData = pSkinData;
		}

		public bool AllWillSwitchSkinItemsIsReady
		{
			// Loads from Resources on every check; having no pending skin counts as ready.
			get { return mWillSwitchSkinData == null || Resources.Load(TallenorDressAssetHelper.DressBundleSkinPackDirectory + mWillSwitchSkinData.SkinItemInfo.name) != null; }
		}

		/// <summary>
		/// Puts the prepared skin's texture on the worn items of the skin's category.
		/// </summary>
		public void UpdateDressSkin()
		{
			if (mWillSwitchSkinData == null)
			{
				return;
			}
			Texture tSkin = Resources.Load(TallenorDressAssetHelper.DressBundleSkinPackDirectory + mWillSwitchSkinData.SkinItemInfo.name) as Texture;
			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> tPair in mDressedItemDatas)
			{
				SkinnedMeshRenderer tRenderer = mDressedSytleItemLinkedRenderers[tPair.Key];
				if (tPair.Value.StyleItemInfo.category == mWillSwitchSkinData.SkinItemInfo.category && tRenderer != null)
				{
					// Renderer.material gives this renderer its own material copy, so other
					// objects that share the material keep their texture.
					tRenderer.material.mainTexture = tSkin;
				}
			}
			// Remembered for StyleItemIsSkinned. The pending skin is then cleared, so a second
			// call does nothing.
			mSkinnedItemName = mWillSwitchSkinData.SkinItemInfo.name;
			mWillSwitchSkinData = null;
		}

		public bool StyleItemIsSkinned(string pSkinItemName)
		{
			return pSkinItemName != null && pSkinItemName == mSkinnedItemName;
		}
		#endregion

		#region ---------- reward unlock ----------
		public void AddRewardUnlockDressItem(string pItemName)
		{
			PlayerPrefs.SetInt(RewardUnlockPrefsKey + pItemName, 1);
		}

		public bool DressItemIsRewardUnlocked(string pItemName)
		{
			return PlayerPrefs.GetInt(RewardUnlockPrefsKey + pItemName, 0) != 0;
		}
		#endregion
	}

	/// <summary>
	/// Dresses the pet; its items and rewarded unlocks are kept apart from the bride's.
	/// </summary>
	public class TallenorPetDressController : TallenorDressController
	{
		private static TallenorPetDressController mSharedPetController;

		public new static TallenorPetDressController SharedController
		{
			get { return mSharedPetController; }
		}

		protected override void Awake()
		{
			// The base Awake is not called, so the pet instance registers only here.
			mSharedPetController = this;
		}

		protected override string RewardUnlockPrefsKey
		{
			get { return "PetDressItemRewardUnlocked_"; }
		}

		protected override bool DressesBasicItems
		{
			// With no basic dress, SetDressCharacter queues nothing and removed items come off at
			// once.
			get { return false; }
		}
	}
}
