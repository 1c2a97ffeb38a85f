using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using UnityEngine;

/// <summary>
/// A dress item's icon: it shows whether the item is selected, new or locked, and offers a free unlock
/// by rewarded video when one is ready.
/// </summary>
[AddComponentMenu("Game/UI/Dress Icon Button")]
public class GameUIDressIconSpriteButton : TallenorUISpriteButton
{
	public UISprite selectTarget;
	public UIWidget getFreeTarget;
	public GameObject lockTarget;
	public GameObject newTarget;

	private TallenorDressIconCategoryItemData mItemData;
	private bool mLocked;
	private bool mIsNew;
	private bool mSelected;

	public TallenorDressIconCategoryItemData ItemData
	{
		get { return mItemData; }
		set
		{
			mItemData = value;
			if (mItemData == null)
			{
				return;
			}
			mItemData.linkedUiIconItem = this;
			if (target != null)
			{
				target.atlas = mItemData.linkedIconPackBundleData.UseUiAtlas(mItemData.itemInfo.iconInUiAtlas);
				target.spriteName = mItemData.itemInfo.icon;
			}
		}
	}

	public bool Selected
	{
		get { return mSelected; }
		set
		{
			mSelected = value;
			if (selectTarget != null)
			{
				selectTarget.gameObject.SetActive(mSelected);
			}
		}
	}

	public bool IsNew
	{
		get { return mIsNew; }
		set
		{
			mIsNew = value;
			if (newTarget != null)
			{
				newTarget.SetActive(mIsNew);
			}
		}
	}

	public bool Locked
	{
		get { return mLocked; }
		set
		{
			mLocked = value;
			UpdateLockFlag();
		}
	}

	/// <summary>
	/// A locked item offers its free unlock while a rewarded video is ready.
	/// </summary>
	public bool IsGetFreeShowed
	{
		get { return mLocked && TallenorAdRewardController.SharedController.IsAdReady(); }
	}

	public void UpdateLockFlag()
	{
		bool tGetFree = IsGetFreeShowed;
		if (lockTarget != null)
		{
			lockTarget.SetActive(mLocked && !tGetFree);
		}
		if (getFreeTarget != null)
		{
			getFreeTarget.gameObject.SetActive(tGetFree);
		}
	}
}
