using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// Global constants, settings and helpers of the studio's games.
	/// </summary>
	public static class TallenorGlobalDefs
	{
		public const string Game_BundleID = "com.example.weddingdressup";
		public const string Game_FACEBOOK_PAGE_ID = "0";
		public const string Game_FACEBOOK_PAGE_URL = "http://studio.example/facebook";
		public const string Game_ForParentsURL = "http://studio.example/forparents.html";
		public const string Game_TermsOfUseURL = "http://studio.example/termsofuse.html";

		public const string ResourceName_TextureWhite = "texture_fade_white";

		private const string SettingsKey_MusicIsOn = "Settings_MusicIsOn";

		/// <summary>
		/// The music setting, kept between starts.
		/// </summary>
		public static bool Settings_MusicIsOn
		{
			get { return PlayerPrefs.GetInt(SettingsKey_MusicIsOn, 1) != 0; }
			set { PlayerPrefs.SetInt(SettingsKey_MusicIsOn, value ? 1 : 0); }
		}

		#region Hierarchy
		public static GameObject AddChild(this GameObject pParent, GameObject pPrefab)
		{
			return AddChild(pParent, null, pPrefab);
		}

		/// <summary>
		/// Clones pPrefab (or makes an empty object) under pParent, keeping the prefab's local pose and the parent's layer.
		/// </summary>
		public static GameObject AddChild(this GameObject pParent, string pName, GameObject pPrefab)
		{
			GameObject go = pPrefab != null ? (GameObject)Object.Instantiate(pPrefab, pParent != null ? pParent.transform : null) : new GameObject();
			if (pParent != null)
			{
				if (pPrefab == null)
				{
					go.transform.SetParent(pParent.transform, false);
				}
				go.layer = pParent.layer;
			}
			if (!string.IsNullOrEmpty(pName))
			{
				go.name = pName;
			}
			return go;
		}

		public static T FindInParents<T>(this GameObject pGo) where T : Component
		{
			return pGo == null ? null : pGo.transform.GetComponentInParent<T>();
		}
		#endregion

		#region Math
		/// <summary>
		/// An angle in degrees brought into (-180, 180].
		/// </summary>
		public static float WrapAngle(float pAngle)
		{
			while (pAngle > 180f)
			{
				pAngle -= 360f;
			}
			while (pAngle <= -180f)
			{
				pAngle += 360f;
			}
			return pAngle;
		}

		/// <summary>
		/// The world point that a screen point shows at distance pDistance from the camera.
		/// </summary>
		public static Vector3 GetWorldPos(Camera pCamera, Vector2 pScreenPos, float pDistance)
		{
			return pCamera.ScreenToWorldPoint(new Vector3(pScreenPos.x, pScreenPos.y, pDistance));
		}

		public static Vector3 GetWorldPosFromViewport(Camera pCamera, Vector2 pViewportPos, float pDistance)
		{
			return pCamera.ViewportToWorldPoint(new Vector3(pViewportPos.x, pViewportPos.y, pDistance));
		}
		#endregion

		#region Assets
		/// <summary>
		/// Crops the texture's uv rect to the widget's aspect, around the centre (or from the left edge).
		/// </summary>
		public static void NormalizeUITextureUVRect(UITexture pUiTexture, bool pFromCenter)
		{
			Texture tTexture = pUiTexture.mainTexture;
			if (tTexture == null || tTexture.height == 0 || pUiTexture.height == 0)
			{
				return;
			}
			float tWidgetRatio = Mathf.Abs(pUiTexture.width * pUiTexture.transform.localScale.x) / Mathf.Abs(pUiTexture.height * pUiTexture.transform.localScale.y);
			float tTextureRatio = tTexture.width / (float)tTexture.height;
			if (tWidgetRatio < tTextureRatio)
			{
				float tValue = tWidgetRatio / tTextureRatio;
				pUiTexture.uvRect = new Rect(pFromCenter ? (1f - tValue) / 2f : 0f, 0f, tValue, 1f);
			}
			else
			{
				float tValue = tTextureRatio / tWidgetRatio;
				pUiTexture.uvRect = new Rect(0f, (1f - tValue) / 2f, 1f, tValue);
			}
		}

		public static void CleanUnusedAssets()
		{
			Resources.UnloadUnusedAssets();
		}
		#endregion
	}
}
