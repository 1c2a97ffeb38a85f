using System.Collections;
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// A full-screen mask: its collider blocks the touches of what lies behind it, and its texture fades the
	/// screen to a colour.
	/// </summary>
	[RequireComponent(typeof(BoxCollider))]
	[RequireComponent(typeof(UITexture))]
	public class TallenorUIScreenMask : MonoBehaviour
	{
		public bool ColliderEnabled
		{
			get { return GetComponent<BoxCollider>().enabled; }
			set { GetComponent<BoxCollider>().enabled = value; }
		}

		public Color MaskColor
		{
			get { return GetComponent<UITexture>().color; }
		}

		public IEnumerator FadeMask(Color pColor, float pDuration)
		{
			UITexture tTexture = GetComponent<UITexture>();
			Color tFrom = tTexture.color;
			float tTime = 0f;
			while (tTime < pDuration)
			{
				yield return null;
				tTime += Time.unscaledDeltaTime;
				tTexture.color = Color.Lerp(tFrom, pColor, tTime / pDuration);
			}
			tTexture.color = pColor;
		}
	}
}
