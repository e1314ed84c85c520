/*
 * Chooses the enemy that has the most other enemies near it, or returns null when the enemy query
 * returns nothing. For each enemy it counts the other enemies within a squared distance of 45. It
 * stores that count in an AvailablePoint and sorts the list so that the largest count comes first.
 * The result is the centre of the densest group of enemies.
 */
using System.Collections.Generic;
using CALRALIO.Players.AiMonitors;

using CALRALIO.Core;
using CALRALIO.Humanoid;

namespace CALRALIO.Players.AiMonitors {
	public class MonitorSpellLightningElectric {

		private readonly int team;

		public MonitorSpellLightningElectric(int team) {
			this.team = team;
		}

		public HumanoidController UpdateMonitor(HumanoidController mainBotController) {
            List<AvailablePoint> availablePointsList = new List<AvailablePoint>();
			// This overload takes the requesting bot and 6, unlike the team-only overload used by
			// the buff monitors.
			List<HumanoidController> oppositeHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetOppositeTeamList(team, mainBotController, 6);
			foreach (HumanoidController humanoidController in oppositeHumanoidControllerList) {
                int enemyPointFitness = 0;
				foreach (HumanoidController otherHumanoidController in oppositeHumanoidControllerList) {
                    // Comparing by reference keeps an enemy from counting itself, since its own
                    // distance would be 0.
                    if (otherHumanoidController != humanoidController) {
						float distance = (otherHumanoidController.GetPosition() - humanoidController.GetPosition()).sqrMagnitude;
						if (distance < 45f) {
							enemyPointFitness++;
						}
					}
				}
				// A count is never negative, so every enemy is added, including isolated ones with
				// 0.
				if (enemyPointFitness >= 0) {
					AvailablePoint availablePoint = new AvailablePoint();
					availablePoint.SetHumanoidController(humanoidController);
					availablePoint.SetPointFitness(enemyPointFitness);
					availablePointsList.Add(availablePoint);
				}
			}
			if (availablePointsList.Count > 0) {
				// For example, suppose enemy A is near B and C, but B and C are not near each
				// other. The counts are A=2, B=1 and C=1, so A is returned.
				availablePointsList.Sort();
				return availablePointsList[0].GetHumanoidController();
			} else {
				return null;
			}
		}

		public class AvailablePoint : System.IComparable<AvailablePoint> {
            private HumanoidController humanoidController;
            private int pointFitness;

			public AvailablePoint() {
			}

			public HumanoidController GetHumanoidController() {
				return humanoidController;
			}
			public void SetHumanoidController(HumanoidController value) {
				this.humanoidController = value;
			}

			public void SetPointFitness(int value) {
				this.pointFitness = value;
			}
			public int GetPointFitness() {
				return pointFitness;
			}

			/// <summary>
			/// The arguments are swapped so the sort is descending by neighbour count.
			/// </summary>
			public int CompareTo(AvailablePoint other) {
				return other.GetPointFitness().CompareTo(GetPointFitness());
			}
		}
	}
}
