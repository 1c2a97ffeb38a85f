using System;
using UnityEngine;

/// <summary>
/// The eraser of a painted category: it looks selected while held and reports its press.
/// </summary>
public class GameMakeupCleanerController : MonoBehaviour
{
	public event Action<GameObject, bool> OnPress;

	public GameObject selectTarget;

	void Start()
	{
		UIEventListener.Get(gameObject).onPress = OnButtonPressed;
	}

	private void OnButtonPressed(GameObject pObj, bool pIsPressed)
	{
		if (selectTarget != null)
		{
			selectTarget.SetActive(pIsPressed);
		}
		if (OnPress != null)
		{
			OnPress(pObj, pIsPressed);
		}
	}

	public void ResetSelectStatus()
	{
		if (selectTarget != null)
		{
			selectTarget.SetActive(false);
		}
	}
}
