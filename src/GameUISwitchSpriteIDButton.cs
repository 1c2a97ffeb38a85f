using RenreRia.GlobalCommon;
using UnityEngine;

/// <summary>
/// An on/off sprite button identified by its button id.
/// </summary>
[AddComponentMenu("Game/UI/Switch Sprite Button (ID)")]
public class GameUISwitchSpriteIDButton : TallenorUISwitchSpriteButton, IGameUIButtonIdentifier
{
	public GameButtonId buttonId;

	public GameButtonId ButtonId
	{
		get { return buttonId; }
	}
}
