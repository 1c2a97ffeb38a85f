/*
 * Adds off-state sprites to the button data. The base fields hold the on-state normal and selected
 * names, and the off fields hold their counterparts.
 */
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	#region ---------- ui frame sprite button data ----------
	[System.Serializable]
	public class TallenorUISwitchSpriteButtonData	: TallenorUISpriteButtonData
	{
		public				string			offNormalSprite;
		public				string			offSelectedSprite;

		public	TallenorUISwitchSpriteButtonData ( 
			string pOnNormalSprite,	string pOnSelectedSprite,
			string pOffNormalSprite, string pOffSelectedSprite	)
				: base( pOnNormalSprite, pOnSelectedSprite )
		{
			offNormalSprite				= pOffNormalSprite;
			offSelectedSprite			= pOffSelectedSprite;
		}
		
		
		
		
		
		#region ---------- properties ----------
		public	override bool	HasContent
		{
			get
			{
				// Both the on normal sprite and the off normal sprite are required; the selected
				// names on either side stay optional.
				return base.HasContent && !string.IsNullOrEmpty( offNormalSprite );
			}
		}
		#endregion ---------- properties ----------
	}
	#endregion ---------- ui frame sprite button data ----------
}
