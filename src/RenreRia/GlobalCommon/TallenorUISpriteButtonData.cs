/*
 * Serializable pair of sprite names for a button's normal and selected looks.
 */
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	#region ---------- ui frame sprite button data ----------
	[System.Serializable]
	public class TallenorUISpriteButtonData	: TallenorUIWidgetData
	{
		public				string			normalSprite;
		public				string			selectedSprite;

		public	TallenorUISpriteButtonData ( string pNomalSprite,	string pSelectSprite )
		{
			normalSprite				= pNomalSprite;
			selectedSprite				= pSelectSprite;
		}
		
		
		
		
		
		#region ---------- properties ----------
		public	override bool	HasContent
		{
			get
			{
				// Only normalSprite is required, so data with an empty selectedSprite still
				// reports content.
				return !string.IsNullOrEmpty( normalSprite );
			}
		}
		#endregion ---------- properties ----------
	}
	#endregion ---------- ui frame sprite button data ----------
}
