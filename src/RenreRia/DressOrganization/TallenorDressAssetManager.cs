/*
 * Builds the whole dress catalogue once, from a JSON text asset in Resources, and answers lookups
 * on it. The shared instance is created on first access, and LoadGlobalInfo fills the dictionaries
 * in a fixed order: categories with their slots, model packs with their bundle data, style packs
 * whose items link to both, UI categories that group style pack items, and finally the basic
 * dress. Pack unlocks and new-item flags live in PlayerPrefs under per-name keys, so they outlast
 * the session, while the catalogue itself is rebuilt on each run.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// Reads the dress info and keeps the categories, packs and items it lists, with their locks.
	/// </summary>
	public class TallenorDressAssetManager
	{
		#region ---------- info file ----------
		internal class CategoryInfoJson
		{
			public string name;
			/// <summary>
			/// The category's slot as a bit index. It is used as 1 &lt;&lt; slot, so 0 to 31 give
			/// distinct masks; C# masks the shift count, so 32 wraps back to 1.
			/// </summary>
			public int slot;
			public int layer;
			/// <summary>
			/// Three numbers, x, y and z. When absent, the focus is the origin.
			/// </summary>
			public float[] focusPos;
			/// <summary>
			/// Keeps 1 when an entry gives no focusScale, since the mapper sets only the fields
			/// present in the JSON.
			/// </summary>
			public float focusScale = 1f;
			public float focusAngle;
		}

		internal class ModelPackInfoJson
		{
			public string name;
			/// <summary>
			/// A locked pack stays locked until UnlockDressModelPack stores its PlayerPrefs flag.
			/// </summary>
			public bool locked;
			public bool hidden;
		}

		internal class StylePackInfoJson
		{
			public string name;
			/// <summary>Each item: name, category, model pack.</summary>
			public string[][] items;
		}

		internal class UiCategoryInfoJson
		{
			public string name;
			public string[] categories;
			public string icon;
			/// <summary>
			/// Each name must also appear in stylePacks. Only the items of this entry's categories
			/// are taken from each pack.
			/// </summary>
			public string[] stylePacks;
		}

		internal class GlobalInfoJson
		{
			public CategoryInfoJson[] categories;
			public ModelPackInfoJson[] modelPacks;
			public StylePackInfoJson[] stylePacks;
			public UiCategoryInfoJson[] uiCategories;
			/// <summary>
			/// Category name to the item worn before anything is chosen.
			/// </summary>
			public Dictionary<string, string> basicDress;
		}
		#endregion

		/// <summary>
		/// The pack name or item id is appended to these prefixes to form one PlayerPrefs key per
		/// pack or item.
		/// </summary>
		private const string PrefsKey_UnlockedModelPack = "DressModelPackUnlocked_";
		private const string PrefsKey_NewUnlockedItem = "DressItemNewUnlocked_";

		private static TallenorDressAssetManager mSharedManager;

		/// <summary>
		/// All of these are keyed by names from the info file; a later entry with the same name
		/// replaces the earlier one.
		/// </summary>
		private readonly Dictionary<string, TallenorDressGlobalCatetoryInfo> mCategoryInfos = new Dictionary<string, TallenorDressGlobalCatetoryInfo>();
		/// <summary>
		/// Each category's slot mask and layer. The same object is shared by reference with every
		/// style item of that category.
		/// </summary>
		private readonly Dictionary<string, TallenorDressSlotItemInfo> mCategorySlotInfos = new Dictionary<string, TallenorDressSlotItemInfo>();
		private readonly Dictionary<string, TallenorDressModelPackInfo> mModelPackInfos = new Dictionary<string, TallenorDressModelPackInfo>();
		/// <summary>
		/// One bundle reference per model pack and one per style pack (icons); the Clean methods
		/// walk these two dictionaries.
		/// </summary>
		private readonly Dictionary<string, TallenorDressModelPackBundleRefData> mModelPackBundleDatas = new Dictionary<string, TallenorDressModelPackBundleRefData>();
		private readonly Dictionary<string, TallenorDressIconPackBundleRefData> mIconPackBundleDatas = new Dictionary<string, TallenorDressIconPackBundleRefData>();
		/// <summary>
		/// Every style item by name, across all packs; GetStyleCategoryItemData and the dress
		/// controller look items up here.
		/// </summary>
		private readonly Dictionary<string, TallenorDressStyleCategoryItemData> mStyleItemDatas = new Dictionary<string, TallenorDressStyleCategoryItemData>();
		private readonly Dictionary<string, TallenorUIDressCategoryData> mUiCategoryDatas = new Dictionary<string, TallenorUIDressCategoryData>();
		private readonly Dictionary<string, string> mBasicDressItems = new Dictionary<string, string>();

		public static TallenorDressAssetManager SharedManager
		{
			get
			{
				// If the info asset is missing, the instance still exists with empty dictionaries,
				// so lookups give null or defaults and it is never loaded again.
				if (mSharedManager == null)
				{
					mSharedManager = new TallenorDressAssetManager();
					mSharedManager.LoadGlobalInfo();
				}
				return mSharedManager;
			}
		}

		private void LoadGlobalInfo()
		{
			TextAsset tInfoAsset = Resources.Load(TallenorDressAssetHelper.DressBundleInfoDirectory + TallenorDressAssetHelper.DressBundleInfoName) as TextAsset;
			if (tInfoAsset == null)
			{
				Debug.LogError("TallenorDressAssetManager: can NOT find the dress info.");
				return;
			}
			GlobalInfoJson tInfo = JsonMapper.ToObject<GlobalInfoJson>(tInfoAsset.text);

			foreach (CategoryInfoJson tCategory in tInfo.categories)
			{
				TallenorDressGlobalCatetoryInfo tCategoryInfo = new TallenorDressGlobalCatetoryInfo();
				tCategoryInfo.name = tCategory.name;
				// When present, focusPos must hold at least three numbers; e.g. [1, 2, 0.5]
				// becomes Vector3(1, 2, 0.5).
				tCategoryInfo.focusPos = tCategory.focusPos != null ? new Vector3(tCategory.focusPos[0], tCategory.focusPos[1], tCategory.focusPos[2]) : Vector3.zero;
				tCategoryInfo.focusScale = tCategory.focusScale;
				tCategoryInfo.focusAngle = tCategory.focusAngle;
				mCategoryInfos[tCategory.name] = tCategoryInfo;

				TallenorDressSlotItemInfo tSlotInfo = new TallenorDressSlotItemInfo();
				// E.g. slot 3 gives mask 8, and the layer goes into element 3. The byte cast keeps
				// only the low 8 bits, so layer 300 would become 44.
				tSlotInfo.slotMaskCode = 1 << tCategory.slot;
				tSlotInfo.slotLayerMaskCodes[tCategory.slot] = (byte)tCategory.layer;
				mCategorySlotInfos[tCategory.name] = tSlotInfo;
			}

			foreach (ModelPackInfoJson tModelPack in tInfo.modelPacks)
			{
				TallenorDressModelPackInfo tPackInfo = new TallenorDressModelPackInfo();
				tPackInfo.name = tModelPack.name;
				tPackInfo.locked = tModelPack.locked;
				tPackInfo.hidden = tModelPack.hidden;
				mModelPackInfos[tPackInfo.name] = tPackInfo;
				// Every model pack gets bundle version 1.
				mModelPackBundleDatas[tPackInfo.name] = new TallenorDressModelPackBundleRefData(tPackInfo, 1);
			}

			// Keeps each style pack's items in file order, so the UI categories below can pick
			// them pack by pack.
			Dictionary<string, List<TallenorDressStyleCategoryItemData>> tStylePackItems = new Dictionary<string, List<TallenorDressStyleCategoryItemData>>();
			foreach (StylePackInfoJson tStylePack in tInfo.stylePacks)
			{
				TallenorDressStylePackInfo tPackInfo = new TallenorDressStylePackInfo();
				tPackInfo.name = tStylePack.name;
				TallenorDressIconPackBundleRefData tIconPackData = new TallenorDressIconPackBundleRefData(tPackInfo, 1);
				mIconPackBundleDatas[tPackInfo.name] = tIconPackData;
				List<TallenorDressStyleCategoryItemData> tItems = new List<TallenorDressStyleCategoryItemData>();
				foreach (string[] tItem in tStylePack.items)
				{
					TallenorDressStyleItemInfo tItemInfo = new TallenorDressStyleItemInfo();
					// One name serves as the item's id, icon sprite name and model child name, so
					// the assets must use that same name for all three.
					tItemInfo.name = tItemInfo.id = tItemInfo.icon = tItemInfo.modelItem = tItem[0];
					tItemInfo.category = tItem[1];
					tItemInfo.modelPack = tItem[2];
					// Icons are read from the atlas named after the style pack.
					tItemInfo.iconInUiAtlas = tPackInfo.name;
					tPackInfo.items.Add(tItemInfo);

					TallenorDressModelItemInfo tModelItem = new TallenorDressModelItemInfo();
					tModelItem.name = tItemInfo.modelItem;
					tModelItem.category = tItemInfo.category;
					TallenorDressMaterialInfo tMaterialInfo = new TallenorDressMaterialInfo();
					tMaterialInfo.commonPropertyInfo = new TallenorDressMaterialPropertyInfo();
					// The texture is expected to be named after the model item plus "_tex"; e.g.
					// "veil01" needs "veil01_tex".
					tMaterialInfo.commonPropertyInfo.textures = new string[] { tItemInfo.modelItem + "_tex" };
					tModelItem.materialInfos.Add(tMaterialInfo);
					// The indexer throws KeyNotFoundException if the item's model pack is not
					// listed in modelPacks. The category lookup below throws the same way for an
					// unlisted category, so the info file must declare both.
					mModelPackInfos[tItemInfo.modelPack].items.Add(tModelItem);

					TallenorDressStyleCategoryItemData tItemData = new TallenorDressStyleCategoryItemData();
					tItemData.itemInfo = tItemInfo;
					tItemData.linkedIconPackBundleData = tIconPackData;
					tItemData.linkedSlotItemInfo = mCategorySlotInfos[tItemInfo.category];
					tItemData.linkedModelItemInfo = tModelItem;
					tItemData.linkedModelPackBundleData = mModelPackBundleDatas[tItemInfo.modelPack];
					// Item names are global: a duplicate name in another pack replaces this entry
					// here, but the item stays in both packs' lists.
					mStyleItemDatas[tItemInfo.name] = tItemData;
					tItems.Add(tItemData);
				}
				tStylePackItems[tPackInfo.name] = tItems;
			}

			foreach (UiCategoryInfoJson tUiCategory in tInfo.uiCategories)
			{
				TallenorUIDressCategoryData tUiCategoryData = new TallenorUIDressCategoryData();
				tUiCategoryData.Name = tUiCategory.name;
				tUiCategoryData.Categories = tUiCategory.categories;
				tUiCategoryData.icon = tUiCategory.icon;
				foreach (string tStylePackName in tUiCategory.stylePacks)
				{
					TallenorDressCategoryItemPackData tPackData = new TallenorDressCategoryItemPackData();
					foreach (TallenorDressStyleCategoryItemData tItemData in tStylePackItems[tStylePackName])
					{
						// E.g. a UI category with ["veil", "crown"] over a pack holding veil01
						// (veil) and dress01 (dress) gets only veil01. A pack that matches no item
						// is left out.
						if (System.Array.IndexOf(tUiCategory.categories, tItemData.StyleItemInfo.category) >= 0)
						{
							// Add throws if one pack repeats an item name.
							tPackData.ItemDatas.Add(tItemData.itemInfo.name, tItemData);
						}
					}
					if (tPackData.ItemDatas.Count > 0)
					{
						tUiCategoryData.CategoryItemPackDatas.Add(tPackData);
					}
				}
				mUiCategoryDatas[tUiCategoryData.Name] = tUiCategoryData;
			}

			foreach (KeyValuePair<string, string> tPair in tInfo.basicDress)
			{
				mBasicDressItems[tPair.Key] = tPair.Value;
			}
		}

		#region ---------- queries ----------
		public TallenorUIDressCategoryData DressUICategoryData(string pUiCategoryName)
		{
			TallenorUIDressCategoryData tData;
			// The null check is needed because Dictionary.TryGetValue throws on a null key;
			// unknown names give null.
			return pUiCategoryName != null && mUiCategoryDatas.TryGetValue(pUiCategoryName, out tData) ? tData : null;
		}

		public TallenorDressGlobalCatetoryInfo GetDressCategoryInfo(string pCategory)
		{
			TallenorDressGlobalCatetoryInfo tInfo;
			// Unlike the other lookups, this one returns a fresh empty info instead of null, so
			// callers can read its fields without checking.
			return pCategory != null && mCategoryInfos.TryGetValue(pCategory, out tInfo) ? tInfo : new TallenorDressGlobalCatetoryInfo();
		}

		public TallenorDressStyleCategoryItemData GetStyleCategoryItemData(string pItemName)
		{
			TallenorDressStyleCategoryItemData tData;
			return pItemName != null && mStyleItemDatas.TryGetValue(pItemName, out tData) ? tData : null;
		}

		public TallenorDressModelPackInfo GetModelPackInfo(string pModelPack)
		{
			TallenorDressModelPackInfo tInfo;
			return pModelPack != null && mModelPackInfos.TryGetValue(pModelPack, out tInfo) ? tInfo : null;
		}

		/// <summary>
		/// The items that a character wears before anything is chosen, by category.
		/// </summary>
		public Dictionary<string, string> BasicDressItems
		{
			get { return mBasicDressItems; }
		}
		#endregion

		#region ---------- locks ----------
		public bool DressModelPackIsLocked(string pModelPack)
		{
			TallenorDressModelPackInfo tInfo = GetModelPackInfo(pModelPack);
			// A pack is locked only while the info marks it locked and no unlock flag is stored;
			// unknown packs read as unlocked.
			return tInfo != null && tInfo.locked && PlayerPrefs.GetInt(PrefsKey_UnlockedModelPack + pModelPack, 0) == 0;
		}

		public bool DressModelPackIsHidden(string pModelPack)
		{
			TallenorDressModelPackInfo tInfo = GetModelPackInfo(pModelPack);
			return tInfo != null && tInfo.hidden;
		}

		/// <summary>
		/// Unlocks the packs for good; a new unlock marks their items as new.
		/// </summary>
		public void UnlockDressModelPack(string[] pModelPacks, bool pIsNewUnlocked)
		{
			if (pModelPacks == null)
			{
				return;
			}
			foreach (string tModelPack in pModelPacks)
			{
				// Skipping packs that are already unlocked (or unknown) keeps a repeated unlock
				// from marking their items as new again.
				if (!DressModelPackIsLocked(tModelPack))
				{
					continue;
				}
				PlayerPrefs.SetInt(PrefsKey_UnlockedModelPack + tModelPack, 1);
				if (!pIsNewUnlocked)
				{
					continue;
				}
				// Scans every style item for each newly unlocked pack and flags those whose model
				// pack matches.
				foreach (TallenorDressStyleCategoryItemData tItemData in mStyleItemDatas.Values)
				{
					if (tItemData.StyleItemInfo.modelPack == tModelPack)
					{
						PlayerPrefs.SetInt(PrefsKey_NewUnlockedItem + tItemData.StyleItemInfo.id, 1);
					}
				}
			}
		}

		public bool DressStylePackIsItemNewUnlocked(TallenorDressStylePackInfo pStylePackInfo, string pItemId)
		{
			// Only the per-item flag decides the result; the pack just has to be non-null.
			return pStylePackInfo != null && PlayerPrefs.GetInt(PrefsKey_NewUnlockedItem + pItemId, 0) != 0;
		}

		public void DressStylePackCancelNewUnlockFlag(TallenorDressStylePackInfo pStylePackInfo, string pItemId)
		{
			if (PlayerPrefs.HasKey(PrefsKey_NewUnlockedItem + pItemId))
			{
				PlayerPrefs.DeleteKey(PrefsKey_NewUnlockedItem + pItemId);
			}
		}
		#endregion

		#region ---------- clean ----------
		public void CleanAllUnusedModelDatas()
		{
			// Each bundle reference decides for itself what is unused; model packs also count
			// their textures in use (see HasUsingDatas).
			foreach (TallenorDressModelPackBundleRefData tData in mModelPackBundleDatas.Values)
			{
				tData.CleanAllUnusedDatas();
			}
		}

		public void CleanAllUnusedUiAtlasDatas()
		{
			foreach (TallenorDressIconPackBundleRefData tData in mIconPackBundleDatas.Values)
			{
				tData.CleanAllUnusedDatas();
			}
		}
		#endregion
	}
}
