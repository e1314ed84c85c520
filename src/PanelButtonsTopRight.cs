/*
 * Forwards settings and pause clicks to their public callbacks and swaps the play and pause icons
 * as the paused state changes. Show and Hide slide the panel horizontally at speed 1600 using a
 * MoveTo3DUI that is found or added on first use. Enabling and disabling only switch the
 * GameObject on or off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CALRALIO;
using CALRALIO.Core;
using CALRALIO.MainScene;

public class PanelButtonsTopRight : PanelBase
{
	public Action OnSettingsButtonClickEvent = null;
	public Action OnPauseButtonClickEvent = null;

	[SerializeField] private ButtonScaleController settingsButton = null;
	[SerializeField] private ButtonScaleController pauseButton = null;
	[SerializeField] private Image pauseImage = null;
	[SerializeField] private Image playImage = null;

	private MoveTo3DUI hashMoveTo3D = null;



	protected override void InitializeInherit(GameEngineToken token)
	{
		settingsButton.OnClickEvent += ListenerSettingsButtonClickEvent;
		pauseButton.OnClickEvent += ListenerPauseButtonClickEvent;
	}

	protected override void DestroyInherit(GameEngineToken token)
	{
	}

	protected override void EnableInherit()
	{
		GetGameObject().SetActive(true);
	}

	protected override void DisableInherit()
	{
		GetGameObject().SetActive(false);
	}



	#region Listeners

	private void ListenerSettingsButtonClickEvent()
	{
		// With no subscriber assigned, a click is ignored.
		if (OnSettingsButtonClickEvent != null)
		{
			OnSettingsButtonClickEvent();
		}
	}

	private void ListenerPauseButtonClickEvent()
	{
		if (OnPauseButtonClickEvent != null)
		{
			OnPauseButtonClickEvent();
		}
	}

	#endregion



	/// <summary>
	/// When paused, the play icon is shown and the button runs an attention animation with argument
	/// 2.0 until unpaused, which restores the pause icon and stops the animation.
	/// </summary>
	public void PauseButtonChangeIcon(bool paused)
	{
		if (paused == true)
		{
			playImage.gameObject.SetActive(true);
			pauseImage.gameObject.SetActive(false);

			pauseButton.AttractAttentionAnimationStart(2.0f);
		}
		else
		{
			playImage.gameObject.SetActive(false);
			pauseImage.gameObject.SetActive(true);

			pauseButton.AttractAttentionAnimationStop();
		}
	}

	public void Show()
	{
		// The visible position is x = 11 and the hidden position is x = 584, set by Hide below.
		GetMoveTo3D().MoveToStart(new Vector2(11.0f, 0.0f), 1600.0f);
	}

	public void Hide()
	{
		GetMoveTo3D().MoveToStart(new Vector2(584.0f, 0.0f), 1600.0f);
	}

	public MoveTo3DUI GetMoveTo3D()
	{
		// The component is looked up once and added if missing, so later calls reuse the same
		// instance.
		if (hashMoveTo3D == null) hashMoveTo3D = GetComponent<MoveTo3DUI>();
		if (hashMoveTo3D == null) hashMoveTo3D = GetGameObject().AddComponent<MoveTo3DUI>();
		return hashMoveTo3D;
	}
}
