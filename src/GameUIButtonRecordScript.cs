using UnityEngine;

/// <summary>
/// What the makeup tool takes from a paint icon: its sprite, the atlas to show it with, and the point of
/// the tool that paints.
/// </summary>
public class GameUIButtonRecordScript : MonoBehaviour
{
	public UISprite SelfRecordUISprite;
	public UIAtlas targetReplaceAtlas;
	public Vector3 targetWorkPos;
}
