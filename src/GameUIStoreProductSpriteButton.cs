/*
 * Shows a store product's price: assigning StoreProductData refreshes priceLabel, and
 * UpdatePriceLabel can be called again when the data's price changes.
 */
using RenreRia.GlobalCommon;
using UnityEngine;

/// <summary>
/// A store product's button with its price.
/// </summary>
[AddComponentMenu("Game/UI/Store Product Button")]
public class GameUIStoreProductSpriteButton : TallenorUISpriteButton
{
	public GameStoreProductId storeProductId;
	public UILabel priceLabel;

	private TallenorStoreProductItemData mStoreProductData;

	public TallenorStoreProductItemData StoreProductData
	{
		get { return mStoreProductData; }
		set
		{
			mStoreProductData = value;
			UpdatePriceLabel();
		}
	}

	public void UpdatePriceLabel()
	{
		if (priceLabel != null && StoreProductData != null)
		{
			// Symbol and price are joined with no space, e.g. "$" and 0.99 give "$0.99".
			priceLabel.text = StoreProductData.CurrencySymbol + StoreProductData.Price;
		}
	}
}
