/*
 * Shows three difficulty buttons. The selected one gets the active sprite and green text, the
 * others get the passive sprite and white text, and disabled ones are tinted grey and ignore
 * clicks. InitializeInherit selects the value from difficultSettings. The choice is then held in
 * currentDifficult and read back through GetDifficult; this class never writes it back. Enabling
 * activates the GameObject and slides it to y -100. Disabling slides it to y +100 and sets hide,
 * so the move-stop listener deactivates the object only after the hide motion ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CALRALIO;
using CALRALIO.Core;
using CALRALIO.MainScene;

public class PanelDifficulty : PanelBase
{
	[SerializeField] private MoveTo3DUI moveTo3Dui = null;

	[SerializeField] private ButtonScaleController buttonVeryEasy = null;
	[SerializeField] private ButtonScaleController buttonEasy = null;
	[SerializeField] private ButtonScaleController buttonNormal = null;

	[Header("Buttons Background")]
	[SerializeField] private Sprite activeSprite = null;
	[SerializeField] private Sprite passiveSprite = null;

	[SerializeField] private Image buttonVeryEasySprite = null;
	[SerializeField] private Text buttonVeryEasyText = null;

	[SerializeField] private Image buttonEasySprite = null;
	[SerializeField] private Text buttonEasyText = null;

	[SerializeField] private Image buttonNormalSprite = null;
	[SerializeField] private Text buttonNormalText = null;


	private bool hide = false; // true, when panel is hiding
	private PrefsKeys.Difficult currentDifficult;
	/// <summary>
	/// Kept free of duplicates by DisableButton; SetDifficult re-applies the grey tint from this
	/// list.
	/// </summary>
	private List<PrefsKeys.Difficult> disabledDifficulties = new List<PrefsKeys.Difficult>();



	protected override void InitializeInherit(GameEngineToken token)
	{
		// DestroyInherit removes these same four handlers.
		moveTo3Dui.OnMovingStop += ListenerMovingStop;
		buttonVeryEasy.OnClickEvent += ListenerButtonVeryEasyClickEvent;
		buttonEasy.OnClickEvent += ListenerButtonEasyClickEvent;
		buttonNormal.OnClickEvent += ListenerButtonNormalClickEvent;

		PrefsKeys.Difficult difficult = ObjectReferences.difficultSettings.GetCurrentDifficultySettings();
		// This runs before any DisableButton call, so nothing is greyed out at start.
		SetDifficult(difficult);
	}

	protected override void DestroyInherit(GameEngineToken token)
	{
		moveTo3Dui.OnMovingStop -= ListenerMovingStop;
		buttonVeryEasy.OnClickEvent -= ListenerButtonVeryEasyClickEvent;
		buttonEasy.OnClickEvent -= ListenerButtonEasyClickEvent;
		buttonNormal.OnClickEvent -= ListenerButtonNormalClickEvent;
	}

	protected override void EnableInherit()
	{
		GetGameObject().SetActive(true);

		hide = false;
		moveTo3Dui.MoveToStart(new Vector2(0.0f, -100.0f), 400.0f);
	}

	protected override void DisableInherit()
	{
		hide = true;
		moveTo3Dui.MoveToStart(new Vector2(0.0f, +100.0f), 400.0f);
	}



	#region Listeners

	private void ListenerMovingStop(MoveTo3DUI script)
	{
		// A stop at the end of the show motion leaves the object active.
		if (hide == true)
		{
			GetGameObject().SetActive(false);
		}
	}

	private void ListenerButtonVeryEasyClickEvent()
	{
		// Clicks on a disabled difficulty are ignored completely; the selection does not change.
		if (disabledDifficulties.Contains(PrefsKeys.Difficult.VeryEasy) == true)
		{
			return;
		}

		SetDifficult(PrefsKeys.Difficult.VeryEasy);
	}

	private void ListenerButtonEasyClickEvent()
	{
		if (disabledDifficulties.Contains(PrefsKeys.Difficult.Easy) == true)
		{
			return;
		}

		SetDifficult(PrefsKeys.Difficult.Easy);
	}

	private void ListenerButtonNormalClickEvent()
	{
		if (disabledDifficulties.Contains(PrefsKeys.Difficult.Normal) == true)
		{
			return;
		}

		SetDifficult(PrefsKeys.Difficult.Normal);
	}

	#endregion



	/// <summary>
	/// Grey tints both the button image colour and its text. Because SetDifficult resets only the
	/// text colours, the image tint persists until something else changes it.
	/// </summary>
	public void DisableButton(PrefsKeys.Difficult difficult)
	{
		if (disabledDifficulties.Contains(difficult) == false)
		{
			disabledDifficulties.Add(difficult);
		}

		switch (difficult)
		{
			case PrefsKeys.Difficult.VeryEasy:
				buttonVeryEasySprite.color = new Color(0.32f, 0.32f, 0.32f);
				buttonVeryEasyText.color = new Color(0.32f, 0.32f, 0.32f);
				break;
			case PrefsKeys.Difficult.Easy:
				buttonEasySprite.color = new Color(0.32f, 0.32f, 0.32f);
				buttonEasyText.color = new Color(0.32f, 0.32f, 0.32f);
				break;
			case PrefsKeys.Difficult.Normal:
				buttonNormalSprite.color = new Color(0.32f, 0.32f, 0.32f);
				buttonNormalText.color = new Color(0.32f, 0.32f, 0.32f);
				break;
		}
	}

	public PrefsKeys.Difficult GetDifficult()
	{
		return currentDifficult;
	}

	public void SetDifficult(PrefsKeys.Difficult difficult)
	{
		currentDifficult = difficult;

		// Order matters: reset everything to passive and white, re-grey disabled buttons, then
		// highlight the selection. A disabled but selected button therefore shows the active
		// sprite with a grey tint and green text.
		buttonVeryEasySprite.sprite = passiveSprite;
		buttonEasySprite.sprite = passiveSprite;
		buttonNormalSprite.sprite = passiveSprite;

		buttonVeryEasyText.color = new Color(1.0f, 1.0f, 1.0f);
		buttonEasyText.color = new Color(1.0f, 1.0f, 1.0f);
		buttonNormalText.color = new Color(1.0f, 1.0f, 1.0f);

		foreach (PrefsKeys.Difficult diff in disabledDifficulties)
		{
			// DisableButton adds only entries that are not already present, so calling it here
			// never modifies the list being enumerated.
			DisableButton(diff);
		}

		switch (difficult)
		{
			case PrefsKeys.Difficult.VeryEasy:
				buttonVeryEasySprite.sprite = activeSprite;
				buttonVeryEasyText.color = new Color(0.0f, 1.0f, 0.0f);
				break;
			case PrefsKeys.Difficult.Easy:
				buttonEasySprite.sprite = activeSprite;
				buttonEasyText.color = new Color(0.0f, 1.0f, 0.0f);
				break;
			case PrefsKeys.Difficult.Normal:
				buttonNormalSprite.sprite = activeSprite;
				buttonNormalText.color = new Color(0.0f, 1.0f, 0.0f);
				break;
		}
	}
}
