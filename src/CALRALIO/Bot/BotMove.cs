using UnityEngine;
using CALRALIO.Humanoid;
using CALRALIO.Interfaces;
using CALRALIO.Core;

namespace CALRALIO.Bot {
	public class BotMove : HumanoidMove {

		//public
		
		public BotMove() {

		}

		protected override void UpdateInherit () {
			
			// Locomotion parameters are refreshed only while in fight mode and moving.
			if (GetHumanoidController().IfFightMode() && GetHumanoidController().IfMoveingTo()) {
				UpdateLocomotionAnimationParameters();
			}
		}

		//private

		//доступные настройки для задания таких параметров как skatingSpeed и т.д

		protected override IHumanoidMoveSettings GethumanoidMoveSettings () {
			return ObjectReferences.botSettings;
		}
	}
}
