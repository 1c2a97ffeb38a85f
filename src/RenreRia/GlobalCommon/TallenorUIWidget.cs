using System;
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// The look of a widget, kept on the widget in the inspector.
	/// </summary>
	[Serializable]
	public abstract class TallenorUIWidgetData
	{
		public abstract bool HasContent { get; }
	}

	public interface ITallenorUIStringIdentifier
	{
		string StringIdentifier { get; set; }
	}

	/// <summary>
	/// A widget that turns NGUI's click and press messages into its own events.
	/// </summary>
	public class TallenorUIWidget<T> : MonoBehaviour where T : TallenorUIWidgetData
	{
		public T contentData;

		public event Action<TallenorUIWidget<T>> onWidgetClicked;
		public event Action<TallenorUIWidget<T>, bool> onWidgetPressed;

		private bool mPressed;

		public virtual bool Pressed
		{
			get { return mPressed; }
			set
			{
				mPressed = value;
				UpdateDisplay();
			}
		}

		protected virtual void UpdateDisplay()
		{
		}

		protected virtual void OnClick()
		{
			if (onWidgetClicked != null)
			{
				onWidgetClicked(this);
			}
		}

		protected virtual void OnPress(bool pIsDown)
		{
			if (onWidgetPressed != null)
			{
				onWidgetPressed(this, pIsDown);
			}
		}
	}

	/// <summary>
	/// A sprite that shows the normal or the selected sprite while pressed.
	/// </summary>
	[AddComponentMenu("RenreRia/Global Common/UI/Sprite Button (Plain)")]
	public class TallenorUISpriteButton : TallenorUIWidget<TallenorUISpriteButtonData>
	{
		public UISprite target;
		public bool pixelSnap;

		protected virtual void Awake()
		{
			if (target == null)
			{
				target = GetComponent<UISprite>();
			}
		}

		protected override void UpdateDisplay()
		{
			if (target == null || contentData == null || !contentData.HasContent)
			{
				return;
			}
			target.spriteName = Pressed && !string.IsNullOrEmpty(contentData.selectedSprite) ? contentData.selectedSprite : contentData.normalSprite;
			if (pixelSnap)
			{
				target.MakePixelPerfect();
			}
		}
	}

	/// <summary>
	/// A sprite button with an on and an off state, each with its own normal and pressed sprites.
	/// </summary>
	public class TallenorUISwitchSpriteButton : TallenorUIWidget<TallenorUISwitchSpriteButtonData>
	{
		public UISprite target;
		public bool isOn = true;

		public UISprite Target
		{
			get { return target; }
		}

		protected virtual void Awake()
		{
			Init();
		}

		protected virtual void Init()
		{
			if (target == null)
			{
				target = GetComponent<UISprite>();
			}
			UpdateDisplay();
		}

		public virtual bool IsOn
		{
			get { return isOn; }
			set
			{
				isOn = value;
				UpdateDisplay();
			}
		}

		protected override void UpdateDisplay()
		{
			if (target == null || contentData == null || !contentData.HasContent)
			{
				return;
			}
			if (isOn)
			{
				target.spriteName = Pressed ? contentData.selectedSprite : contentData.normalSprite;
			}
			else
			{
				target.spriteName = Pressed ? contentData.offSelectedSprite : contentData.offNormalSprite;
			}
		}
	}
}
