/*
 * Shows a dress category as a button: ItemData puts the category icon on target, and Selected
 * swaps frameTarget between the two frame sprites named in the widget's contentData.
 */
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using UnityEngine;

/// <summary>
/// A dress category button: the category's icon in a frame that shows whether it is selected.
/// </summary>
[AddComponentMenu("Game/UI/Dress Category Button")]
public class GameUIDressCategoryFrameSpriteButton : TallenorUIWidget<TallenorUIFrameSpriteButtonData>
{
	public UISprite target;
	public UISprite frameTarget;

	private TallenorUIDressCategoryData mItemData;
	private bool mSelected;

	public UIAtlas ItemUiAtlas { get; set; }

	public TallenorUIDressCategoryData ItemData
	{
		get { return mItemData; }
		// ItemUiAtlas is read at the moment of assignment, so set the atlas first; null data is
		// stored but leaves the sprite unchanged.
		set
		{
			mItemData = value;
			if (target != null && mItemData != null)
			{
				target.atlas = ItemUiAtlas;
				target.spriteName = mItemData.icon;
			}
		}
	}

	public bool Selected
	{
		get { return mSelected; }
		set
		{
			mSelected = value;
			// Without contentData only the flag is kept.
			if (frameTarget != null && contentData != null)
			{
				frameTarget.spriteName = mSelected ? contentData.frameSelectedSprite : contentData.frameNormalSprite;
			}
		}
	}
}
