/*
 * Holds one store product: an id built from a prefix, its display data, a price and currency
 * symbol that start empty until set, and the contents that buying it grants. IsContentsObtained
 * asks every content whether it is obtained, and ObtainContents hands each one the purchase flag.
 */
namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// A product of the store: its store id, its price and what buying it grants.
	/// </summary>
	public class TallenorStoreProductItemData
	{
		private readonly string mBundleId;
		private readonly TallenorStoreProductItemContentBaseData[] mContents;

		public TallenorStoreProductItemData(string pPrefix, string pBundleId, string pTitle, TallenorUIWidgetData pUiData, string pUiPreviewTexture,
			TallenorStoreProductItemContentBaseData[] pContents)
		{
			mBundleId = pPrefix + pBundleId;
			Title = pTitle;
			UiData = pUiData;
			UiPreviewTexture = pUiPreviewTexture;
			// A null contents array becomes an empty one, so the loops below never meet null.
			mContents = pContents ?? new TallenorStoreProductItemContentBaseData[0];
			Price = string.Empty;
			CurrencySymbol = string.Empty;
		}

		public string BundleId
		{
			get { return mBundleId; }
		}

		public string Title { get; private set; }
		public TallenorUIWidgetData UiData { get; private set; }
		public string UiPreviewTexture { get; private set; }
		public string Price { get; set; }
		public string CurrencySymbol { get; set; }

		public bool IsContentsObtained
		{
			get
			{
				foreach (TallenorStoreProductItemContentBaseData tContent in mContents)
				{
					if (!tContent.IsObtained())
					{
						return false;
					}
				}
				// Reached only when no content is missing, and an empty product counts as not
				// obtained.
				return mContents.Length > 0;
			}
		}

		public void ObtainContents(bool pIsPurchasedNew)
		{
			foreach (TallenorStoreProductItemContentBaseData tContent in mContents)
			{
				tContent.Obtain(pIsPurchasedNew);
			}
		}
	}
}
