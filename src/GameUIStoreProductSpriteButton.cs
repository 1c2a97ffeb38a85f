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

	public TallenorStoreProductItemData StoreProductData { get; set; }

	public void UpdatePriceLabel()
	{
		if (priceLabel != null && StoreProductData != null)
		{
			priceLabel.text = StoreProductData.CurrencySymbol + StoreProductData.Price;
		}
	}
}
