/*
 * Decides whether a mass heal is worth casting, from a weighted count of wounded allies. The
 * requesting bot below 50 percent counts 3, any other ally below 50 percent counts 2, and an ally
 * from 50 to 69 percent counts 1.
 */
using System.Collections.Generic;
using CALRALIO.Players.AiMonitors;
using CALRALIO.Humanoid;
using CALRALIO.Core;

namespace CALRALIO.Players.AiMonitors {
	public class MonitorSpellMassHeal {

		private readonly int team;

		public MonitorSpellMassHeal(int team) {
			this.team = team;
		}

		public bool UpdateMonitor(HumanoidController mainBotController) {
            int healHealthFitness = 0;
			List<HumanoidController> alliesHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetAlliesTeamList(team, mainBotController, 6);
			foreach (HumanoidController humanoidController in alliesHumanoidControllerList) {
                int health = humanoidController.GetHealthInPercent();
				// The requesting bot matches here first, so it never also takes the plus 2 branch.
				if (humanoidController == mainBotController && health < 50) {
					healHealthFitness += 3;
				} else if (health < 50) {
					healHealthFitness += 2;
				} else if (health < 70) {
					healHealthFitness++;
				}
			}
			// Death match lowers the threshold from more than 2 to 2 or more. For example, one
			// other ally at 40 percent gives 2, which triggers only in death match.
			if (healHealthFitness >= 2 && ObjectReferences.gameModule.IfDeathMatch()) {
				return true;
			}
			return healHealthFitness > 2;
		}
	}
}
