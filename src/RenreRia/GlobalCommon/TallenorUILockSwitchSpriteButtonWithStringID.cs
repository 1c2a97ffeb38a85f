/*
 * Switch sprite button that can be locked. Locking greys the target and shows a lock sprite. While
 * it is locked, attempts to turn the switch on or press it are ignored, but turning it off or
 * releasing it still reaches the base class.
 */
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	[AddComponentMenu("RenreRia/Global Common/UI/Sprite Button - Switch [Lock](String ID)")]
	public class TallenorUILockSwitchSpriteButtonWithStringID : TallenorUISwitchSpriteButtonWithStringID
	{
		#region ---------- member ----------
		public				UISprite			lockSprite;
		#endregion ---------- member ----------


		#region ---------- private members ----------
		private	bool		mIsLocked;
		#endregion ---------- private members ----------


		#region ---------- properties ----------
		public		bool		IsLocked
		{
			get
			{
				return mIsLocked;
			}

			set
			{
				mIsLocked				= value;
				
				// Grey marks the locked state, and white restores the normal look when unlocked.
				Target.color			= (mIsLocked) ? Color.gray : Color.white;

				if ( null != LockSprite )
				{
					LockSprite.enabled	= mIsLocked;
				}
			}
		}

		private		UISprite		LockSprite
		{
			get
			{
				if (null == lockSprite)
				{
					// If no lock sprite is assigned, each direct child and its descendants are
					// searched in turn, and the first UISprite found is cached in the field for
					// later calls.
					foreach ( Transform element in transform )
					{
						lockSprite	= element.GetComponentInChildren<UISprite>();

						if ( null != lockSprite )
						{
							break;
						}
					}
				}

				return lockSprite;
			}
		}




		public	override	bool		IsOn
		{
			get
			{
				return base.IsOn;
			}
			
			set
			{
				// Only on or pressed requests are blocked, so a locked button can still be
				// switched off.
				if ( IsLocked && value )
				{
					return;
				}
				
				base.IsOn		= value;
			}
		}

		public	override	bool		Pressed
		{
			get
			{
				return base.Pressed;
			}
			
			set
			{
				if ( IsLocked && value )
				{
					return;
				}
				
				base.Pressed	= value;
			}
		}
		#endregion ---------- properties ----------
	}
} // namespace RenreRia.GlobalCommon
