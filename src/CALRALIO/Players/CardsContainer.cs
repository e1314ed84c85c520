/*
 * Keeps a shop of spell cards for one team: a random hand of up to showCount cards is dealt from
 * the remaining spell properties, and each dealt property is removed so it cannot be dealt again.
 * A purchase comes either from the confirmation popup after a card click or from BuyCardRandom. It
 * raises OnBuyEvent, removes the card and, until canBuyCount reaches zero, deals a replacement
 * into the bought card's slot. When isVisual is set each card gets an on-screen controller;
 * otherwise only the lists change.
 */
using System.Collections.Generic;
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.Ngui;
using CALRALIO.Types.SpellTypes;

namespace CALRALIO.Players
{
	public class CardsContainer
	{
		/**
		 * Classes:
		 */
		public class SpellProperty
		{
			/// <summary>
			/// cost is public so UpdateSpellsPrice can overwrite it for undealt properties.
			/// </summary>
			public SpellType spellType;
			public int cost;

			public SpellProperty ()
			{

			}

			public SpellType GetSpellType()
			{
				return spellType;
			}

			public int GetCost()
			{
				return cost;
			}
		}

		public class Card
		{
			/// <summary>
			/// Stays null while showProperty.isVisual is false; only CreateVisualCard assigns it.
			/// </summary>
			public NguiSpellInfoController nguiSpellInfoController;
			public SpellProperty spellProperty;
			public SpellType spellType;
			/// <summary>
			/// Copied from the property when dealt; after UpdateSpellsPrice it can differ from
			/// spellProperty.cost, and BuyCardRandom checks this copy.
			/// </summary>
			public int cost;

			public Card ()
			{

			}
		}

		public class ShowProperty
		{
			public bool isVisual;
			public int showCount;
			public float defaultPositionX;
			/// <summary>
			/// Purchases left; BuyCard ends the sale only when its decrement makes this exactly
			/// zero.
			/// </summary>
			public int canBuyCount;

			public ShowProperty ()
			{
				
			}
		}

		public delegate void CardDelegate (CardsContainer script, Card card);
		public event CardDelegate OnBuyEvent;

		/**
		 * Variables:
		 */
		private List<SpellProperty> leftSpellProperties;
		private List<Card> activeCards;
		public ShowProperty showProperty;

		private int team;



		public CardsContainer (int team, ShowProperty showProperty, List<SpellProperty> spellProperties)
		{
			// The list is stored by reference, so dealing cards also removes entries from the
			// caller's list.
			this.leftSpellProperties = spellProperties;
			this.showProperty = showProperty;
			this.team = team;

			this.activeCards = new List<Card> ();

			// Subscribe buy provement:
			ObjectReferences.bottomRightAnchor.GetSpellsPanel ().buyProvementPopup.OnButtonYesClickEvent += ListenerBuyProvementPopupButtonYesClickEvent;

			// Prepare active cards:
			for (int i=this.activeCards.Count; i<showProperty.showCount; i++)
			{
				// Dealing stops when properties run out, so showCount 3 with 2 properties deals
				// only 2 cards.
				if (this.leftSpellProperties.Count == 0) {
					break;
				}

				// Get random spell property:
				int r = Random.Range (0, this.leftSpellProperties.Count);
				// Random.Range with int arguments excludes the upper bound, so r is always a valid
				// index.
				SpellProperty spellProperty = this.leftSpellProperties [r];

				// Add to active cards:
				Card card = new Card ();
				card.spellProperty = spellProperty;
				card.cost = spellProperty.GetCost();
				card.spellType = spellProperty.GetSpellType();
				this.activeCards.Add (card);

				// Remove from left:
				this.leftSpellProperties.RemoveAt (r);
			}

			// Create caards:
			CreateVisualCards();
		}

		private void CreateVisualCards ()
		{
			if (showProperty.isVisual) {
				// c starts at -1 so the first card gets index 0: cards stack at y 55, 155, 255 and
				// so on, all at x 60.
				int c = -1;
				foreach (Card card in this.activeCards) {
					c++;
					Vector3 targetPosition = new Vector3 (60, 55 + 100 * c);
					CreateVisualCard (card, targetPosition);
				} 
			}
		}

		private void CreateVisualCard (Card activeCard, Vector3 targetPosition)
		{
			// Create visual:
			NguiSpellInfoController nguiSpellInfoController = ObjectReferences.bottomRightAnchor.GetSpellsPanel().CreateNguiSpellInfoController(targetPosition);
			activeCard.nguiSpellInfoController = nguiSpellInfoController;
			nguiSpellInfoController.SetTeam(team).SetSpellType(activeCard.spellProperty.GetSpellType()).SetCost(activeCard.spellProperty.GetCost());
			// Launch to screen:
			nguiSpellInfoController.TaskShowForSale (nguiSpellInfoController.GetTransform ().localPosition.ModifyReplaceValues (showProperty.defaultPositionX));
			// Faq button:
			if (ObjectReferences.gameModule.IfShowCardsFaq ()) {
				nguiSpellInfoController.ShowFaqButton ();
			}

			nguiSpellInfoController.OnClickAction += ListenerNguiSpellInfoControllerClickAction;
		}

		public void UpdateSpellsPrice(int cost)
		{
			foreach (Card card in this.activeCards) {
				card.cost = cost;

				// Non-visual cards have no controller, so only visual cards get their display
				// updated.
				if (showProperty.isVisual) {
					card.nguiSpellInfoController.SetCost (cost);
					card.nguiSpellInfoController.UpdateCard ();
				}
			}

			// Undealt properties are repriced too, so replacement cards dealt later show the same
			// price.
			foreach (SpellProperty property in this.leftSpellProperties) {
				property.cost = cost;
			}
		}

		/**
		 * Public Method:
		 */
		public void BuyCardRandom(int team)
		{
			if (this.activeCards.Count == 0) {
				return;
			}

			// Only one random card is tried; if the team's sign count is below its cost, nothing
			// is bought.
			int r = Random.Range (0, this.activeCards.Count);
			if (ObjectReferences.topRightAnchor.GetSignsPanel ().GetSingsCount (team) >= this.activeCards[r].cost) {
				BuyCard (this.activeCards [r]);
			}
		}

		/**
		 * Private:
		 */
		private void BuyCard(Card card)
		{
			// Notify listeners:
			if (OnBuyEvent != null) {
				// Listeners run before removal, so the card is still in GetActiveCards while they
				// handle it.
				OnBuyEvent.Invoke (this, card);
			}

			// Remove card:
			this.activeCards.Remove (card);

			// Decrease possible buy count:
			showProperty.canBuyCount--;
			// After the last permitted purchase, the remaining cards slide to x 60 at their own
			// heights and the hand is emptied.
			if (showProperty.canBuyCount == 0) {
				// Finish:
				if (showProperty.isVisual) {
					foreach (Card c in this.activeCards) {
						c.nguiSpellInfoController.TaskHideFromSale (new Vector3 (60, c.nguiSpellInfoController.GetTransform().localPosition.y));
					}
				}
				// Reset active cards:
				this.activeCards = new List<Card>();
			}
			else 
			{
				// Add left:
				if (this.leftSpellProperties.Count != 0) {
					int r = Random.Range (0, this.leftSpellProperties.Count);

					SpellProperty spellProperty = this.leftSpellProperties [r];

					// Add to active cards:
					Card c = new Card ();
					c.spellProperty = spellProperty;
					c.cost = spellProperty.GetCost();
					c.spellType = spellProperty.GetSpellType();
					this.activeCards.Add (c);

					// Remove from left:
					this.leftSpellProperties.RemoveAt (r);

					// Create visual:
					if (showProperty.isVisual) {
						// The replacement reuses the bought card's height, taking over its slot.
						this.CreateVisualCard (c, new Vector3 (60, card.nguiSpellInfoController.GetTransform ().localPosition.y));
					}
				}
			}
		}

		public List<Card> GetActiveCards()
		{
			return activeCards;
		}

		/**
		 * Listeners:
		 */
		private void ListenerNguiSpellInfoControllerClickAction (NguiSpellInfoController script)
		{
			// Disabled cards ignore clicks; the popup keeps the clicked controller for the Yes
			// handler.
			if (script.IfEnable ()) {
				ObjectReferences.bottomRightAnchor.GetSpellsPanel ().buyProvementPopup.Activate (script);
			}
		}

		/// <summary>
		/// Every container listens to the shared popup, so a container that does not hold the
		/// confirmed card returns without buying.
		/// </summary>
		private void ListenerBuyProvementPopupButtonYesClickEvent ()
		{
			// Get script:
			NguiSpellInfoController script = ObjectReferences.bottomRightAnchor.GetSpellsPanel ().buyProvementPopup.GetNguiSpellInfoController ();
			// Get card:
			Card card = null;
			foreach (Card c in this.activeCards) {
				if (c.nguiSpellInfoController == script) {
					card = c;
					break;
				}
			}
			if (card == null) {
				return;
			}

			// Buy:
			BuyCard (card);
			// Hide:
			script.TaskHideFromSale (new Vector3 (60, script.GetTransform ().localPosition.y));
		}
	}
}
