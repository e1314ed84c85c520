/*
 * Forwards clicks on the serialized new-tournament button to the public OnNewTournamentClickAction
 * callback; the subscription is made in InitializeInherit. Enabling and disabling the panel only
 * switches its GameObject on or off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CALRALIO;
using CALRALIO.Core;

namespace CALRALIO.MainScene
{
    public class PanelButtonsBottomRight : PanelBase
    {
		public Action OnNewTournamentClickAction = null;

		[SerializeField] private ButtonScaleController newTournament = null;



		protected override void InitializeInherit(GameEngineToken token)
		{
			newTournament.OnClickEvent += ListenerNewTournamentClickAction;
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

		private void ListenerNewTournamentClickAction()
		{
			// With no subscriber assigned, a click is simply ignored rather than throwing.
			if (OnNewTournamentClickAction != null)
			{
				OnNewTournamentClickAction();
			}
		}

		#endregion
	}
}
