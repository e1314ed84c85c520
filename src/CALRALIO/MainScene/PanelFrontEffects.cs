/*
 * Front-effects panel whose enable and disable just switch its GameObject on and off; initialize
 * and destroy do nothing.
 */
using CALRALIO.Core;
using UnityEngine;

namespace CALRALIO.MainScene
{
	public class PanelFrontEffects : PanelBase
	{
		#region Override
		protected override void InitializeInherit (GameEngineToken token)
		{

		} 

		protected override void DestroyInherit (GameEngineToken token)
		{

		}

		protected override void EnableInherit ()
		{
			GetGameObject ().SetActive (true);
		}

		protected override void DisableInherit ()
		{
			GetGameObject ().SetActive (false);
		}
		#endregion
	}
}
