/*
 * Decides whether a mass poison is worth casting. It counts the enemies from the enemy query that
 * are not yet poisoned. It returns true if more than one such enemy exists. In death match it also
 * returns true whenever the list is non-empty, even if every enemy is already poisoned.
 */
using System.Collections.Generic;
using CALRALIO.Players.AiMonitors;
using CALRALIO.Humanoid;
using CALRALIO.Core;
using CALRALIO.Types;
using ModifierTypes = CALRALIO.Types.ModifierTypes;

namespace CALRALIO.Players.AiMonitors {
	public class MonitorSpellMassPoison {

		private readonly int team;

		public MonitorSpellMassPoison(int team) {
			this.team = team;
		}

		public bool UpdateMonitor(HumanoidController mainBotController) {
            int poisonedFitness = 0;
	
			List<HumanoidController> oppositeHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetOppositeTeamList(team, mainBotController, 6);
			foreach (HumanoidController humanoidController in oppositeHumanoidControllerList) {
				if (!humanoidController.IfHasModifier(ModifierTypes.ModifierType.POISON)) {
					// The counter tracks enemies still free of poison, not ones already poisoned.
					poisonedFitness++;
				}
			}
			if (oppositeHumanoidControllerList.Count > 0 && ObjectReferences.gameModule.IfDeathMatch()) {
				return true;
			}
			return poisonedFitness > 1;
		}
	}
}
