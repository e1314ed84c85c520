/*
 * Runs the player's hand of up to six spell card slots. Each call to CreateNguiSpellInfoController
 * spawns a card for the next slot, so slots fill in order from 1 to 6, and it subscribes to the
 * card's events. ActivateAllSpells and DeactivateAllSpellsExcept resize the slot placeholders as a
 * group and enable or disable the created cards. When a card reports that it has stopped moving,
 * the placeholder for its slot is destroyed and both of that slot's references are set to null,
 * which is why the resize code checks each modifier for null. Card clicks and FAQ clicks are
 * passed on to subscribers.
 */
using CALRALIO.Core;
using CALRALIO.Ngui;
using UnityEngine;
using System.Collections.Generic;
using CALRALIO.Settings;
using CALRALIO.Types.SpellTypes;

namespace CALRALIO.Ngui
{
public class PanelPlayerSpells : Panel
{
    /// <summary>
    /// Raised with the clicked card, and only from ListenerNguiSpellInfoControllerClickEvent.
    /// </summary>
    public delegate void SpellClickDelegate(NguiSpellInfoController script);
    public event SpellClickDelegate OnSpellClickEvent;

    /// <summary>
    /// Receives the card whose FAQ button was clicked; if nothing is assigned, the click is
    /// dropped.
    /// </summary>
    public System.Action<NguiSpellInfoController> OnSpellFaqClick;

    /// <summary>
    /// Slot placeholders 1 to 6, each needing a UiSpriteModifier and a UISprite component. A slot's
    /// field becomes null once its card stops moving.
    /// </summary>
    public Transform card1;

    public Transform card2;

    public Transform card3;

	public Transform card4;

	public Transform card5;

	public Transform card6;

	/// <summary>
	/// One modifier per slot, cached in InitializeInherit and set to null together with the
	/// matching card field.
	/// </summary>
	private UiSpriteModifier uiSpriteModifierCard1, uiSpriteModifierCard2, uiSpriteModifierCard3, uiSpriteModifierCard4, uiSpriteModifierCard5, uiSpriteModifierCard6;

	/// <summary>
	/// Number of the next slot to fill. It starts at 1 and goes up by one per created card; values
	/// above 6 match no slot.
	/// </summary>
	private int currentCardId;

	/// <summary>
	/// Cards in creation order, so index 0 holds slot 1's card. Nothing in this class removes
	/// entries.
	/// </summary>
	private List<NguiSpellInfoController> nguiSpellInfoControllers;

	private bool isSpellsDeactivated;

	protected override void InitializeInherit()
    {
		currentCardId = 1;

		nguiSpellInfoControllers = new List<NguiSpellInfoController>();

		// Binds each slot's modifier to the sprite on the same object and keeps whatever
		// SetUiSprite returns.
		uiSpriteModifierCard1 = card1.GetComponent<UiSpriteModifier>().SetUiSprite(card1.GetComponent<UISprite>());
        uiSpriteModifierCard2 = card2.GetComponent<UiSpriteModifier>().SetUiSprite(card2.GetComponent<UISprite>());
        uiSpriteModifierCard3 = card3.GetComponent<UiSpriteModifier>().SetUiSprite(card3.GetComponent<UISprite>());
        uiSpriteModifierCard4 = card4.GetComponent<UiSpriteModifier>().SetUiSprite(card4.GetComponent<UISprite>());
        uiSpriteModifierCard5 = card5.GetComponent<UiSpriteModifier>().SetUiSprite(card5.GetComponent<UISprite>());
        uiSpriteModifierCard6 = card6.GetComponent<UiSpriteModifier>().SetUiSprite(card6.GetComponent<UISprite>());

        // Parses the level-1 hand size setting as an int; int.Parse throws if the value is not a
        // number. A value of 4 hides slots 5 and 6, a value of 5 hides only slot 6, and 6 or more
        // keeps all slots. Hidden slots keep their modifiers, so they are still resized.
        int handLevelCards = int.Parse(CALRALIO.Core.ObjectReferences.openableSettings.GetBattleSettingValue(OpenableSettings.BattleSettings.MaxNumberOfSpellsInHandLevel1));
        if (handLevelCards < 6)
        {
            card6.gameObject.SetActive(false);
            if (handLevelCards < 5)
            {
                card5.gameObject.SetActive(false);
            }
        }
    }

	/// <summary>
	/// Fills slot currentCardId. If that number is past 6, or the slot's field was cleared,
	/// cardTransform stays null and reading its position throws.
	/// </summary>
	public NguiSpellInfoController CreateNguiSpellInfoController(SpellType spellType)
	{
		Transform cardTransform = null;
		switch(currentCardId)
		{
			case 1: cardTransform = card1; break;
			case 2: cardTransform = card2; break;
			case 3: cardTransform = card3; break;
			case 4: cardTransform = card4; break;
			case 5: cardTransform = card5; break;
			case 6: cardTransform = card6; break;
		}

		// Spawns the card as a child of this panel at the slot's local position with y replaced by
		// -300. For example, a slot at (150, 20) spawns its card at (150, -300);
		// TaskShowActiveSpell then receives the real slot position.
		Transform controllerPrefab = CALRALIO_Helper.Instantiate(CALRALIO.Core.ObjectReferences.commonSettings.GetSpellNguiInfoPrefab(), GetTransform(), cardTransform.localPosition.ModifyReplaceValues(y: -300));
		NguiSpellInfoController spellController = controllerPrefab.GetComponent<NguiSpellInfoController>();
		spellController.SetSpellType(spellType);
		spellController.TaskShowActiveSpell(cardTransform.localPosition);
		// The move-stop listener later uses this slot id to decide which placeholder to destroy.
		spellController.SetSlotId(currentCardId);
		spellController.OnMoveToStopEvent += ListenerNguiSpellInfoControllerMoveToStopEvent;
		spellController.OnClickAction += ListenerNguiSpellInfoControllerClickEvent;
		spellController.OnFaqClickAction += ListenerSpellFaqClickAction;

        if(CALRALIO.Core.ObjectReferences.gameModule.IfShowCardsFaq())
        {
            spellController.ShowFaqButton();
        }

        // In tutorial mode, new cards are created with clicks disabled.
        if(CALRALIO.Core.ObjectReferences.gameModule.IfTutorialMode())
        {
            spellController.DisableClicks();
        }

        nguiSpellInfoControllers.Add(spellController);

        // Incremented after the add, so slot numbers line up with list order.
        currentCardId++;

		return spellController;
	}

    /// <summary>
    /// Clears the deactivated flag, grows every placeholder that still exists, and enables every
    /// created card.
    /// </summary>
    public void ActivateAllSpells()
    {
        isSpellsDeactivated = false;

		// Active placeholders grow to 120 x 126. Deactivate uses the smaller size, 96 x 101.
		if (uiSpriteModifierCard1 != null) uiSpriteModifierCard1.Activate(120, 126, 2.5f, 5f);
		if (uiSpriteModifierCard2 != null) uiSpriteModifierCard2.Activate(120, 126, 2.5f, 5f);
		if (uiSpriteModifierCard3 != null) uiSpriteModifierCard3.Activate(120, 126, 2.5f, 5f);
		if (uiSpriteModifierCard4 != null) uiSpriteModifierCard4.Activate(120, 126, 2.5f, 5f);
		if (uiSpriteModifierCard5 != null) uiSpriteModifierCard5.Activate(120, 126, 2.5f, 5f);
		if (uiSpriteModifierCard6 != null) uiSpriteModifierCard6.Activate(120, 126, 2.5f, 5f);

		foreach (NguiSpellInfoController controller in nguiSpellInfoControllers)
        {
            controller.Enable();
        }
    }

    public void Pause()
    {
        foreach (NguiSpellInfoController controller in nguiSpellInfoControllers)
        {
            controller.Pause();
        }
    }

    public void Resume()
    {
        foreach (NguiSpellInfoController controller in nguiSpellInfoControllers)
        {
            controller.Resume();
        }
    }

    public void ShowSpellsFaqButton()
    {
        foreach (NguiSpellInfoController controller in nguiSpellInfoControllers)
        {
            controller.ShowFaqButton();
        }
    }

    public NguiSpellInfoController GetFirstNguiSpell()
    {
        // Throws if no card has been created yet.
        return nguiSpellInfoControllers[0];
    }

    public NguiSpellInfoController GetSecondNguiSpell()
    {
        // Needs at least two created cards.
        return nguiSpellInfoControllers[1];
    }


    public void HideSpellsFaqButton()
    {
        foreach (NguiSpellInfoController controller in nguiSpellInfoControllers)
        {
            controller.HideFaqButton();
        }
    }

    public void DeactivateAllSpells()
    {
        // Passing null excludes no controller, so every created card is disabled.
        DeactivateAllSpellsExcept(null);
    }

		/// <summary>
		/// Sets the flag, shrinks the remaining placeholders, and disables each card except script.
		/// The comparison is by reference.
		/// </summary>
		public void DeactivateAllSpellsExcept(NguiSpellInfoController script)
		{
			isSpellsDeactivated = true;

			if (uiSpriteModifierCard1 != null) uiSpriteModifierCard1.Deactivate(96, 101, 2.5f, 5f);
			if (uiSpriteModifierCard2 != null) uiSpriteModifierCard2.Deactivate(96, 101, 2.5f, 5f);
			if (uiSpriteModifierCard3 != null) uiSpriteModifierCard3.Deactivate(96, 101, 2.5f, 5f);
			if (uiSpriteModifierCard4 != null) uiSpriteModifierCard4.Deactivate(96, 101, 2.5f, 5f);
			if (uiSpriteModifierCard5 != null) uiSpriteModifierCard5.Deactivate(96, 101, 2.5f, 5f);
			if (uiSpriteModifierCard6 != null) uiSpriteModifierCard6.Deactivate(96, 101, 2.5f, 5f);
			
			foreach (NguiSpellInfoController controller in nguiSpellInfoControllers)
			{
				if(controller != script) controller.Disable();
			}
		}

    public bool IfSpellsDeactivated()
    {
        return isSpellsDeactivated;
    }

    public void ListenerSpellFaqClickAction(NguiSpellInfoController script)
    {
        if (OnSpellFaqClick != null)
        {
            OnSpellFaqClick(script);
        }
    }

    /// <summary>
    /// Destroys the placeholder of the slot the card settled in and clears both references to it,
    /// so later resize calls skip that slot.
    /// </summary>
    private void ListenerNguiSpellInfoControllerMoveToStopEvent(NguiSpellInfoController script)
    {
        int script_cardId = script.GetSlotId();
        switch (script_cardId)
        {
            case 1: { GameObject.Destroy(card1.gameObject); uiSpriteModifierCard1 = null; card1 = null; break;}
            case 2: { GameObject.Destroy(card2.gameObject); uiSpriteModifierCard2 = null; card2 = null; break; }
            case 3: { GameObject.Destroy(card3.gameObject); uiSpriteModifierCard3 = null; card3 = null; break; }
            case 4: { GameObject.Destroy(card4.gameObject); uiSpriteModifierCard4 = null; card4 = null; break; }
            case 5: { GameObject.Destroy(card5.gameObject); uiSpriteModifierCard5 = null; card5 = null; break; }
            case 6: { GameObject.Destroy(card6.gameObject); uiSpriteModifierCard6 = null; card6 = null; break; }
        }
    }

    private void ListenerNguiSpellInfoControllerClickEvent(NguiSpellInfoController script)
    {
        if (OnSpellClickEvent != null)
        {
            OnSpellClickEvent(script);
        }
    }
}
}
