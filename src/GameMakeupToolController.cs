using System;
using UnityEngine;

/// <summary>
/// The makeup tool that the player drags onto the face: it follows the drag and reports its press and drag.
/// </summary>
public class GameMakeupToolController : MonoBehaviour
{
	public event Action<GameMakeupToolController> onDragStart;
	public event Action<GameMakeupToolController> onDragUpdate;
	public event Action<GameMakeupToolController> onDragEnd;
	public event Action<GameMakeupToolController, bool> onPress;

	private Vector3 mHomePosition;

	public GameUIButtonRecordScript TargetButtonRecord { get; set; }

	public UISprite SelfUISprite
	{
		get { return GetComponent<UISprite>(); }
	}

	void Awake()
	{
		mHomePosition = transform.localPosition;
	}

	/// <summary>
	/// Puts the tool away with no paint.
	/// </summary>
	public void ResetSelfStatus()
	{
		TargetButtonRecord = null;
		SelfUISprite.spriteName = string.Empty;
		transform.localPosition = mHomePosition;
	}

	void OnPress(bool pIsPressed)
	{
		if (TargetButtonRecord != null && onPress != null)
		{
			onPress(this, pIsPressed);
		}
	}

	void OnDragStart()
	{
		if (TargetButtonRecord != null && onDragStart != null)
		{
			onDragStart(this);
		}
	}

	void OnDrag(Vector2 pDelta)
	{
		if (TargetButtonRecord == null)
		{
			return;
		}
		Camera tCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		Vector3 tScreenPos = tCamera.WorldToScreenPoint(transform.position);
		transform.position = tCamera.ScreenToWorldPoint(tScreenPos + (Vector3)pDelta);
		if (onDragUpdate != null)
		{
			onDragUpdate(this);
		}
	}

	void OnDragEnd()
	{
		if (TargetButtonRecord != null && onDragEnd != null)
		{
			onDragEnd(this);
		}
	}
}
