using System;
using RenreRia.GlobalCommon;
using UnityEngine;

/// <summary>
/// The rate-us popup: its rate button opens the game's store page, and any button or the back key closes it.
/// </summary>
public class GameRetaus : MonoBehaviour
{
	public event Action onRetausProcessFinished;

	public GameUISpriteIDButton rateButton;

	private TallenorUITransitionPlayer mPanel;

	void Start()
	{
		mPanel = GetComponentInChildren<TallenorUITransitionPlayer>();
		mPanel.onUIDisappeared += OnPanelDisappeared;
		foreach (GameUISpriteIDButton tButton in GetComponentsInChildren<GameUISpriteIDButton>())
		{
			tButton.onWidgetClicked += OnButtonClicked;
		}
		mPanel.Appear();
	}

	private void OnButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
	{
		if (pButton == rateButton)
		{
			TallenorPlatformSpecialSettings.OpenUrl(GamePluginManager.ShareManager.appLinkUrl, true);
		}
		ProcessBackEvent();
	}

	public bool ProcessBackEvent()
	{
		mPanel.Disappear();
		return true;
	}

	private void OnPanelDisappeared(TallenorUITransitionPlayer pPanel)
	{
		if (onRetausProcessFinished != null)
		{
			onRetausProcessFinished();
		}
		Destroy(gameObject);
	}
}
