/*
 * Switch sprite button tagged with a string id, so it can be handled as an
 * ITallenorUIStringIdentifier. Init runs the base setup first and then reapplies the id through
 * the property.
 */
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	[AddComponentMenu("RenreRia/Global Common/UI/Sprite Button")]
	public class TallenorUISwitchSpriteButtonWithStringID : TallenorUISwitchSpriteButton, ITallenorUIStringIdentifier
	{
		#region ---------- member ----------
		public		string			stringId;
		#endregion ---------- member ----------


		#region ---------- properties ----------
		/// <summary>
		/// Exposes stringId for ITallenorUIStringIdentifier; reads and writes go straight to the
		/// field.
		/// </summary>
		public		string			StringIdentifier
		{
			get
			{
				return stringId;
			}
			
			set
			{
				stringId			= value;
			}
		}
		#endregion ---------- properties ----------


		#region ---------- override methods ----------
		protected	override		void				Init()
		{
			base.Init();
			
			// This assigns the field to itself through the property, so the stored id is the same
			// after Init as before.
			StringIdentifier		= stringId;
		}
		#endregion ---------- override methods ----------
	}
} // namespace RenreRia.GlobalCommon
