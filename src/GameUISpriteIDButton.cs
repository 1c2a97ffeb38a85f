using RenreRia.GlobalCommon;
using UnityEngine;

/// <summary>
/// A sprite button identified by its button id.
/// </summary>
[AddComponentMenu("Game/UI/Sprite Button (ID)")]
public class GameUISpriteIDButton : TallenorUISpriteButton, IGameUIButtonIdentifier
{
	public GameButtonId buttonId;

	public GameButtonId ButtonId
	{
		get { return buttonId; }
	}
}
