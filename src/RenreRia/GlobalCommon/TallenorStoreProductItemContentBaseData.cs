/*
 * Abstract store product content: subclasses report whether the item is already obtained and grant
 * it through Obtain.
 */
using UnityEngine;
using LitJson;

namespace RenreRia.GlobalCommon
{
	#region ---------- store product ----------
	public abstract class TallenorStoreProductItemContentBaseData
	{
		#region ---------- obtain ----------
		public abstract bool IsObtained();
		public abstract void Obtain( bool pIsPurchasedNew );
		#endregion ---------- obtain ----------
	}
	#endregion ---------- store product ----------
}
