using UnityEngine;

/// <summary>
/// The hint that tells the player to tap the bird.
/// </summary>
public class GameBridPrompt : MonoBehaviour
{
	public GameObject promptObject;

	public void setPrompt(bool pShow)
	{
		promptObject.SetActive(pShow);
	}
}
