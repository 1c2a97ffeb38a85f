using UnityEngine;

/// <summary>
/// A paint icon whose item the makeup tool takes: whether it may be dragged, and the atlas of its pressed look.
/// </summary>
public class GameMakeupDragButton : MonoBehaviour
{
	public bool AllowDrag = true;
	public UIAtlas pressedAtlas;
}
