/*
 * Creates card objects from the common card prefab and gives each one card info, picked at random
 * when the spell type is NONE and looked up by type otherwise. One overload parents the card to
 * the cards panel and places it 8 units below the target point's local position. The other parents
 * it to any given panel at the prefab's default placement. EnableInherit must run first to cache
 * the settings and panel.
 */
using CALRALIO.Core;
using CALRALIO.Types.SpellTypes;

namespace CALRALIO.MainScene
{
	public class CardsManager : ManagerBase
	{
		private SettingsCommon settingsCommon;
		private SettingsCards settingsCards;
		private PanelMoveToPoints panelMoveToPoints;
		
		protected override void EnableInherit()
		{
			settingsCommon = GameEngineBase.GetInstance().GetSettings<SettingsCommon>();
			settingsCards = GameEngineBase.GetInstance().GetSettings<SettingsCards>();
			panelMoveToPoints = GameEngineBase.GetInstance().GetPanel<PanelMoveToPoints>();
		}

		protected override void DisableInherit()
		{
		}

		protected override void UpdateInherit(GameEngineToken token)
		{
		}

		protected override void FixedUpdateInherit(GameEngineToken token)
		{
		}

		public CardController CreateCardController(MoveToPointController point, SpellType spellType = SpellType.NONE)
		{
			// The -8 y offset places the card just below the point it belongs to.
			var transform = 
				CALRALIO_Helper.Instantiate(settingsCommon.GetCardPrefab(), panelMoveToPoints.GetPanelCards(),
					point.GetTransform().localPosition + new UnityEngine.Vector3(0.0f, -8.0f, 0.0f));
			CardController cardController = transform.GetComponent<CardController>();

			cardController.SetCardInfo(spellType == SpellType.NONE ? 
				settingsCards.GetRandomCardInfo() : settingsCards.GetCardInfo(spellType));
			// Range(0, 1000) returns 0 to 999, so two cards can end up with the same name.
			cardController.name = "CardController_" + UnityEngine.Random.Range(0, 1000);

			return transform.GetComponent<CardController>();
		}

		public CardController CreateCardController(UnityEngine.Transform panel, SpellType spellType = SpellType.NONE)
		{
			var transform = CALRALIO_Helper.Instantiate(settingsCommon.GetCardPrefab(), panel);
			CardController cardController = transform.GetComponent<CardController>();

			cardController.SetCardInfo(spellType == SpellType.NONE ? 
				settingsCards.GetRandomCardInfo() : settingsCards.GetCardInfo(spellType));
			cardController.name = "CardController_" + UnityEngine.Random.Range(0, 1000);

			return cardController;
		}
	}
}
