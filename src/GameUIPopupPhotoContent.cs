using UnityEngine;

/// <summary>
/// The photo shown in the screenshot's preview popup.
/// </summary>
public class GameUIPopupPhotoContent : MonoBehaviour
{
	public UITexture photoTexture;

	public Texture2D TextureContent
	{
		set { photoTexture.mainTexture = value; }
	}
}
