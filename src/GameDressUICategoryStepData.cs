using System.Collections.Generic;
using RenreRia.DressOrganization;
using UnityEngine;

/// <summary>
/// 保存换装过程中的数据
/// 如从Face界面下钻到Eyelash界面的数据
/// </summary>
class GameDressUICategoryStepData
{
	/// <summary>
	/// TallenorDressSlotItemInfo中category类型的某些mask位（如Face、Body等）已更新到LastStepDressedSlotInfo终
	/// 用于记录在本层级，玩家已穿上哪些东西
	/// </summary>
	TallenorDressSlotItemInfo LastStepDressedSlotInfo { get; set; }

	/// <summary>
	/// 此UI Category对应下可使用的IconItem对象列表(List元素需按其对应的赠送先后进行排序）
	/// 如“眼影”下的绿色、白色、蓝色等。
	/// </summary>
	Dictionary<TallenorUIDressCategoryData, List<TallenorDressIconCategoryItemData>> AvailableIconItemDatas { get; set; }

	/// <summary>
	/// Starts with an empty dressed state: slot mask 0 and 32 per-layer mask codes, all zero.
	/// </summary>
	public GameDressUICategoryStepData ()
	{
		this.LastStepDressedSlotInfo = new TallenorDressSlotItemInfo ();
		this.LastStepDressedSlotInfo.slotMaskCode = 0;
		this.LastStepDressedSlotInfo.slotLayerMaskCodes = new byte[32];

		this.AvailableIconItemDatas = new Dictionary<TallenorUIDressCategoryData, List<TallenorDressIconCategoryItemData>> ();
	}

	/// <summary>
	/// 添加此UI Category对应下可使用的IconItem对象列表
	/// </summary>
	/// <param name="pUICategoryData">P UI category data.</param>
	/// <param name="pIconItemDatas">P icon item datas.</param>
	public void AddAvailableIconItemDatas (TallenorUIDressCategoryData pUICategoryData, List<TallenorDressIconCategoryItemData> pIconItemDatas)
	{
		if (pUICategoryData == null) {
			return;
		}
		// Null or empty lists are ignored, so a category key exists only when it has at least one
		// icon item; HasAvailableIconItemData and DressedSlotInfo rely on this.
		if (pIconItemDatas == null || pIconItemDatas.Count <= 0) {
			return;
		}
		// Adding the same category again replaces its list instead of merging into it.
		if (AvailableIconItemDatas.ContainsKey (pUICategoryData)) {
			AvailableIconItemDatas [pUICategoryData] = pIconItemDatas;
		} else {
			AvailableIconItemDatas.Add (pUICategoryData, pIconItemDatas);
		}
	}

	/// <summary>
	/// 取得此UI Category对应下可使用的IconItem对象列表
	/// </summary>
	/// <returns>The available icon item datas.</returns>
	/// <param name="pUICategoryData">P UI category data.</param>
	public List<TallenorDressIconCategoryItemData> GetAvailableIconItemDatas (TallenorUIDressCategoryData pUICategoryData)
	{
		// Unknown categories give null, not an empty list, so callers must null-check.
		if (!AvailableIconItemDatas.ContainsKey (pUICategoryData)) {
			return null;
		}
		return AvailableIconItemDatas [pUICategoryData];
	}

	/// <summary>
	/// 取得此UI Category下可使用到的CocoUIDressCategoryData对象
	/// </summary>
	public List<TallenorUIDressCategoryData> AvailableUICategoryDatas {
		get {
			if (!HasAvailableIconItemData) {
				return null;
			}
			// Returns a fresh copy of the keys, so changing the list does not change this step's
			// categories.
			return new List<TallenorUIDressCategoryData> (AvailableIconItemDatas.Keys);
		}
	}

	/// <summary>
	/// 是否有可使用的IconItem列表数据
	/// 即UI上是否可以显示xxx类型的Category Icons下钻界面（如眼影下钻界面，眼线下钻界面等）
	/// </summary>
	public bool HasAvailableIconItemData {
		get {
			return AvailableIconItemDatas.Count > 0;
		}
	}

	/// <summary>
	/// 添加新的已穿衣的槽存储信息
	/// </summary>
	/// <param name="pOtherSlotInfo">P other slot info.</param>
	public void AddDressedSlotInfo (TallenorDressSlotItemInfo pOtherSlotInfo)
	{
		LastStepDressedSlotInfo.AddSlotItemInfo (pOtherSlotInfo);
	}

	/// <summary>
	/// 判断本步骤对象是否和指定的CocoDressCategoryItemPackData兼容
	/// 即，指定的CocoDressCategoryItemPackData对象是否可以在本步骤上使用
	/// </summary>
	/// <returns><c>true</c>, if with category data was compatibled, <c>false</c> otherwise.</returns>
	/// <param name="pCategoryData">P category data.</param>
	public bool IsCompatibleWithCategoryData (TallenorDressCategoryItemPackData pCategoryData)
	{
		// Compatibility is checked against the slot info accumulated through AddDressedSlotInfo,
		// not against DressedSlotInfo.
		return LastStepDressedSlotInfo.IsCompatible (pCategoryData.LinkedSlotItemInfo);
	}

	/// <summary>
	/// 判断本步骤对象是否和指定的CocoDressIconCategoryItemData兼容
	/// 即，指定的CocoDressIconCategoryItemData加入后，是否可以存在
	/// 如换“眼型一”时发现与“脸型二”不兼容，则不允许
	/// </summary>
	/// <returns><c>true</c>, if with item data was compatibled, <c>false</c> otherwise.</returns>
	/// <param name="pItemData">P category data.</param>
	public bool IsCompatibleWithIconItemData (TallenorDressIconCategoryItemData pItemData)
	{
		return LastStepDressedSlotInfo.IsCompatible (pItemData.linkedSlotItemInfo);
	}

	/// <summary>
	/// 获得已穿衣槽存储信息
	/// </summary>
	/// <value>The dressed slot info.</value>
	public TallenorDressSlotItemInfo DressedSlotInfo {
		get {
			// A step with no icon categories reports only what earlier steps added.
			if (AvailableIconItemDatas.Count <= 0) {
				return LastStepDressedSlotInfo;
			}
			// Otherwise the result is rebuilt from what the dress controller reports as dressed
			// for each category. The first collected info object becomes the accumulator, and each
			// later one is added into it.
			TallenorDressSlotItemInfo result = null;
			TallenorDressController dressController = TallenorDressController.SharedController;
			foreach (TallenorUIDressCategoryData availableUIData in AvailableIconItemDatas.Keys) {
				TallenorDressSlotItemInfo categorySlotInfo = dressController.CollectDressedUICategorySlotInfo (availableUIData);
				if (result == null) {
					result = categorySlotInfo;
				} else {
					result.AddSlotItemInfo (categorySlotInfo);
				}
			}
			return result;
		}
	}
}
