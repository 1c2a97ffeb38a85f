/*
 * Serializable data for a button drawn as a sprite on a frame. It names the content sprite and the
 * frame's normal and selected sprites, and can also name a selected content sprite.
 */
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	#region ---------- ui frame sprite button data ----------
	[System.Serializable]
	public class TallenorUIFrameSpriteButtonData : TallenorUIWidgetData
	{
		#region ---------- member ----------
		public		string		sprite;
		public		string		spriteSelectedName;
		public		string		frameNormalSprite;
		public		string		frameSelectedSprite;
		#endregion ---------- member ----------


		#region ---------- constructor ----------
		/// <summary>
		/// This constructor does not set spriteSelectedName, so it stays null; use the
		/// four-argument form to supply it.
		/// </summary>
		public	TallenorUIFrameSpriteButtonData(
			string		pSprite,
			string		pFrameNormalSprite,
			string		pFrameSelectSprite
			)
		{
			sprite						= pSprite;

			frameNormalSprite			= pFrameNormalSprite;
			frameSelectedSprite			= pFrameSelectSprite;
		}


		public	TallenorUIFrameSpriteButtonData(
			string		pSprite,
			string		pFrameNormalSprite,
			string		pFrameSelectSprite,
			string		pSpriteSelectedName
			)
		{
			sprite						= pSprite;

			frameNormalSprite			= pFrameNormalSprite;
			frameSelectedSprite			= pFrameSelectSprite;

			spriteSelectedName			= pSpriteSelectedName;
		}
		#endregion ---------- constructor ----------


		#region ---------- properties ----------
		public	override bool	HasContent
		{
			get 
			{
				// Only sprite decides whether there is content, and the frame and selected names
				// may be empty. For example, sprite "x" with null frame sprites still returns
				// true.
				return !string.IsNullOrEmpty( sprite );
			}
		}
		#endregion ---------- properties ----------
	}
	#endregion ---------- ui frame sprite button data ----------
} // RenreRia.GlobalCommon
