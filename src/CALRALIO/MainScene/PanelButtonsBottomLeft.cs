/*
 * Forwards clicks on the serialized back button to the public OnBackButtonClickAction callback;
 * the subscription is made in InitializeInherit. Enabling and disabling the panel only switches
 * its GameObject on or off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CALRALIO;
using CALRALIO.Core;

namespace CALRALIO.MainScene
{
    public class PanelButtonsBottomLeft : PanelBase
    {
		public Action OnBackButtonClickAction = null;

		[SerializeField] private ButtonScaleController backButton = null;



		protected override void InitializeInherit(GameEngineToken token)
		{
			backButton.OnClickEvent += ListenerBackButtonClickAction;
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

		private void ListenerBackButtonClickAction()
		{
			// With no subscriber assigned, a click is simply ignored rather than throwing.
			if (OnBackButtonClickAction != null)
			{
				OnBackButtonClickAction();
			}
		}

		#endregion
	}
}
