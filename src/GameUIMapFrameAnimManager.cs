using UnityEngine;

/// <summary>
/// Plays a map building's frame animation on its sprite while enabled.
/// </summary>
public class GameUIMapFrameAnimManager : MonoBehaviour
{
	public UISprite target;
	public string[] frameSprites = new string[0];
	public float frameInterval = 0.2f;

	private float mTime;
	private int mFrame;

	void Update()
	{
		if (target == null || frameSprites.Length == 0)
		{
			return;
		}
		mTime += Time.deltaTime;
		if (mTime >= frameInterval)
		{
			mTime = 0f;
			mFrame = (mFrame + 1) % frameSprites.Length;
			target.spriteName = frameSprites[mFrame];
		}
	}
}
