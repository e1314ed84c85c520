/*
 * Decides whether a mass buff is worth casting. It tallies the allies from the allies query: each
 * ally below 30 percent health subtracts 1, and every other ally adds 1. In death match it returns
 * true whenever the list is non-empty. Otherwise it needs a tally of at least 2. For example,
 * three allies with one at 20 percent give 1 + 1 - 1 = 1, which is false.
 */
using System.Collections.Generic;
using CALRALIO.Players.AiMonitors;
using CALRALIO.Humanoid;
using CALRALIO.Core;

namespace CALRALIO.Players.AiMonitors {
	public class MonitorSpellMassBuff {

		private readonly int team;

		public MonitorSpellMassBuff(int team) {
			this.team = team;
		}

		public bool UpdateMonitor(HumanoidController mainBotController) {
            int healHealthFitness = 0;
			List<HumanoidController> alliesHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetAlliesTeamList(team, mainBotController, 6);
			
			foreach (HumanoidController humanoidController in alliesHumanoidControllerList) {
				if (humanoidController.GetHealthInPercent() < 30) {
					healHealthFitness--;
				} else {
					healHealthFitness++;
				}
			}
			// The death match check runs after the tally, but it ignores the tally.
			if (alliesHumanoidControllerList.Count > 0 && ObjectReferences.gameModule.IfDeathMatch()) {
				return true;
			}
			return healHealthFitness >= 2;
		}
	}
}
