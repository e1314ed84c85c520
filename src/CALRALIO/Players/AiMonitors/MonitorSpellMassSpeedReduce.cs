/*
 * Decides whether a mass slow is worth casting. It counts the enemies from the enemy query that do
 * not yet have SPEED_REDUCE. It returns true when two or more are unslowed. In death match it
 * returns true whenever any enemy is listed.
 */
using System.Collections.Generic;
using CALRALIO.Players.AiMonitors;
using CALRALIO.Humanoid;
using CALRALIO.Core;
using CALRALIO.Types;
using ModifierTypes = CALRALIO.Types.ModifierTypes;

namespace CALRALIO.Players.AiMonitors {
	public class MonitorSpellMassSpeedReduce {

		private readonly int team;

		public MonitorSpellMassSpeedReduce(int team) {
			this.team = team;
		}

		public bool UpdateMonitor(HumanoidController mainBotController) {
            int poisonedFitness = 0;
	
			List<HumanoidController> oppositeHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetOppositeTeamList(team, mainBotController, 6);
			foreach (HumanoidController humanoidController in oppositeHumanoidControllerList) {
				if (!humanoidController.IfHasModifier(ModifierTypes.ModifierType.SPEED_REDUCE)) {
					poisonedFitness++;
				}
			}
			// For example, two enemies that are both already slowed give a count of 0. That is
			// false normally but true in death match.
			if (oppositeHumanoidControllerList.Count > 0 && ObjectReferences.gameModule.IfDeathMatch()) {
				return true;
			}
			return poisonedFitness > 1;
		}
	}
}
