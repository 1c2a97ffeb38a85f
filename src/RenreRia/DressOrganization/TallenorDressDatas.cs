using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenreRia.DressOrganization
{
	#region ---------- infos ----------
	/// <summary>
	/// How the scene frames the character for a dress category.
	/// </summary>
	public class TallenorDressGlobalCatetoryInfo
	{
		public string name;
		public Vector3 focusPos;
		public float focusScale = 1f;
		public float focusAngle;
	}

	/// <summary>
	/// The body slots that items take: a bit per slot, and per slot a bit per layer.
	/// Two items fit together unless they take the same layer of the same slot.
	/// </summary>
	public class TallenorDressSlotItemInfo
	{
		public int slotMaskCode;
		public byte[] slotLayerMaskCodes = new byte[32];

		public void AddSlotItemInfo(TallenorDressSlotItemInfo pOther)
		{
			if (pOther == null)
			{
				return;
			}
			slotMaskCode |= pOther.slotMaskCode;
			for (int i = 0; i < slotLayerMaskCodes.Length && i < pOther.slotLayerMaskCodes.Length; i++)
			{
				slotLayerMaskCodes[i] |= pOther.slotLayerMaskCodes[i];
			}
		}

		public bool IsCompatible(TallenorDressSlotItemInfo pOther)
		{
			if (pOther == null)
			{
				return true;
			}
			int tShared = slotMaskCode & pOther.slotMaskCode;
			for (int i = 0; i < slotLayerMaskCodes.Length && i < pOther.slotLayerMaskCodes.Length; i++)
			{
				if ((tShared & (1 << i)) != 0 && (slotLayerMaskCodes[i] & pOther.slotLayerMaskCodes[i]) != 0)
				{
					return false;
				}
			}
			return true;
		}
	}

	public class TallenorDressIconItemInfo
	{
		public string name;
		public string icon;
		public string iconInUiAtlas;
	}

	public class TallenorDressStyleItemInfo : TallenorDressIconItemInfo
	{
		public string id;
		public string category;
		public string modelPack;
		public string modelItem;
	}

	public class TallenorDressSkinItemInfo : TallenorDressIconItemInfo
	{
		public string category;
	}

	public class TallenorDressMaterialPropertyInfo
	{
		public string[] textures;
	}

	public class TallenorDressMaterialInfo
	{
		public TallenorDressMaterialPropertyInfo commonPropertyInfo;
	}

	public class TallenorDressModelItemInfo
	{
		public string name;
		public string category;
		public List<TallenorDressMaterialInfo> materialInfos = new List<TallenorDressMaterialInfo>();
	}

	public class TallenorDressIconPackInfo
	{
		public string name;
	}

	public class TallenorDressStylePackInfo : TallenorDressIconPackInfo
	{
		public List<TallenorDressStyleItemInfo> items = new List<TallenorDressStyleItemInfo>();
	}

	public class TallenorDressModelPackInfo
	{
		public string name;
		public bool locked;
		public bool hidden;
		public List<TallenorDressModelItemInfo> items = new List<TallenorDressModelItemInfo>();
	}
	#endregion

	#region ---------- datas ----------
	/// <summary>
	/// An item that a category shows as an icon.
	/// </summary>
	public class TallenorDressIconCategoryItemData
	{
		public TallenorDressIconItemInfo itemInfo;
		public TallenorDressIconPackBundleRefData linkedIconPackBundleData;
		public TallenorDressSlotItemInfo linkedSlotItemInfo;
		public GameUIDressIconSpriteButton linkedUiIconItem;
	}

	/// <summary>
	/// An item that is worn as a model.
	/// </summary>
	public class TallenorDressStyleCategoryItemData : TallenorDressIconCategoryItemData
	{
		public TallenorDressModelItemInfo linkedModelItemInfo;
		public TallenorDressModelPackBundleRefData linkedModelPackBundleData;

		public TallenorDressStyleItemInfo StyleItemInfo
		{
			get { return (TallenorDressStyleItemInfo)itemInfo; }
		}
	}

	/// <summary>
	/// An item that changes the character's skin.
	/// </summary>
	public class TallenorDressSkinCategoryItemData : TallenorDressIconCategoryItemData
	{
		public TallenorDressSkinItemInfo SkinItemInfo
		{
			get { return (TallenorDressSkinItemInfo)itemInfo; }
		}
	}

	/// <summary>
	/// The items of one pack in a UI category.
	/// </summary>
	public class TallenorDressCategoryItemPackData
	{
		public Dictionary<string, TallenorDressIconCategoryItemData> ItemDatas = new Dictionary<string, TallenorDressIconCategoryItemData>();
		public TallenorDressSlotItemInfo LinkedSlotItemInfo = new TallenorDressSlotItemInfo();
	}

	/// <summary>
	/// A category of the dress panel: the dress categories it shows and their item packs.
	/// </summary>
	public class TallenorUIDressCategoryData
	{
		public string Name;
		public string[] Categories;
		public string icon;
		public bool ShouldShowInPanel = true;
		public bool IsNew;
		public List<TallenorDressCategoryItemPackData> CategoryItemPackDatas = new List<TallenorDressCategoryItemPackData>();
	}
	#endregion
}
