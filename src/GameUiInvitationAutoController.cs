using UnityEngine;

/// <summary>
/// Shows the invitation card's content for the message it presents: the child named after the message type.
/// </summary>
public class GameUiInvitationAutoController : MonoBehaviour
{
	public PopupMessageTypes PopupMessageType
	{
		set
		{
			foreach (Transform tChild in transform)
			{
				tChild.gameObject.SetActive(tChild.name == value.ToString());
			}
		}
	}
}
