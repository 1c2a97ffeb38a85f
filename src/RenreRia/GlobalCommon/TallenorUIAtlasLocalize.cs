/*
 * Points a UISprite at a localized atlas. The key is resolved with Localization.Get, and the
 * result is loaded as a UIAtlas from Resources. The component also runs in edit mode, so the swap
 * shows in the editor.
 */
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	[ExecuteInEditMode]
	[AddComponentMenu("RenreRia/Global Common/UI/UIAtlas - Localize")]
	[RequireComponent(typeof(UISprite))]
	public class TallenorUIAtlasLocalize : MonoBehaviour
	{
		#region ---------- member ----------
		public string			key;
		#endregion ---------- member ----------


		#region ---------- private members ----------
		private bool			mStarted;
		#endregion ---------- private members ----------


		#region ---------- mono methods ----------
		void OnEnable ()
		{
			// On first activation OnEnable runs before Start, so this flag skips a duplicate
			// lookup until Start has run.
			if ( mStarted )
			{
				OnLocalize();
			}
		}

		// Use this for initialization
		void Start ()
		{
			mStarted	= true;

			OnLocalize();
		}
		#endregion ---------- mono methods ----------


		#region ---------- callback ----------
		private  void OnLocalize ()
		{
			if ( !string.IsNullOrEmpty( key ) )
			{
				value = Localization.Get( key );
			}
		}
		#endregion ---------- callback ----------


		#region ---------- properties ----------
		public string value
		{
			set
			{
				if ( null != value )
				{
					UISprite	sprite	= GetComponent<UISprite>();
					
					if ( null != sprite )
					{
						// The localized string must be a path under a Resources folder; if the
						// asset is missing, only a warning is logged and the sprite keeps its
						// current atlas.
						UIAtlas		atlas	= Resources.Load( value, typeof(UIAtlas) ) as UIAtlas;
						
						if (atlas != null)
						{
							sprite.atlas	= atlas;
							sprite.MakePixelPerfect();
						}
						else
						{
							Debug.LogWarning( "Load Atlas Failed. [" + value + "] must be placed in Resources folder." );
						}
					}
				}
			}
		}
		#endregion ---------- properties ----------
	}
} // RenreRia.GlobalCommon
