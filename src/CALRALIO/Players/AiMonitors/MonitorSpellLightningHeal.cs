/*
 * Chooses an ally as the target of a heal, or returns null. An ally qualifies if it is below 70
 * percent health or has a wounded ally within a squared distance of 45. Its score is the number of
 * other allies within that distance, plus 2 if it is the requesting bot and below 50 percent. The
 * qualifying ally with the highest score is returned.
 */
using System.Collections.Generic;
using CALRALIO.Players.AiMonitors;
using CALRALIO.Core;
using CALRALIO.Humanoid;


namespace CALRALIO.Players.AiMonitors {
	public class MonitorSpellLightningHeal {

		private readonly int team;

		public MonitorSpellLightningHeal(int team) {
			this.team = team;
		}

		public HumanoidController UpdateMonitor(HumanoidController mainBotController) {
            List<AvailablePoint> availablePointsList = new List<AvailablePoint>();
			List<HumanoidController> alliesHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetAlliesTeamList(team, mainBotController, 6);
			foreach (HumanoidController humanoidController in alliesHumanoidControllerList) {
                int healHealthFitness = 0;
                // Below 70 percent the ally qualifies by itself, whatever its neighbours are.
                bool needHeal = humanoidController.GetHealthInPercent() < 70;
				// This loop also reaches the ally itself. Its distance to itself is 0, so it
				// passes the proximity test, but it only recomputes its own health, which leaves
				// needHeal false.
				foreach (HumanoidController otherHumanoidController in alliesHumanoidControllerList) {
                    if (otherHumanoidController != humanoidController) {
						float distance = (otherHumanoidController.GetPosition() - humanoidController.GetPosition()).sqrMagnitude;
						// если дистанция между юнитами меньше простого попадания
						if (distance < 45f) {
							healHealthFitness ++;
						}
					}

					// A healthy ally still qualifies as a target if an ally close to it is below
					// 70 percent. Because of this, a healer standing next to the wounded can be
					// chosen instead of the wounded ally.
					if (!needHeal && (otherHumanoidController.GetPosition() - humanoidController.GetPosition()).sqrMagnitude < 45f) {
						// Once needHeal is true the check is skipped, so one wounded neighbour is
						// enough.
						needHeal = otherHumanoidController.GetHealthInPercent() < 70;
					}
				}
				// For example, a requesting bot at 40 percent with one ally within range scores 1
				// + 2 = 3.
				if (humanoidController == mainBotController && humanoidController.GetHealthInPercent() < 50) {
					healHealthFitness += 2;
				}
				// The score can be 0 for an isolated wounded ally. It is still added and can win
				// if it is the only candidate.
				if (needHeal) {
					AvailablePoint availablePoint = new AvailablePoint();
					availablePoint.SetHumanoidController(humanoidController);
					availablePoint.SetPointFitness(healHealthFitness);
					availablePointsList.Add(availablePoint);
				}
			}
			if (availablePointsList.Count > 0) {
				// The sort is descending by CompareTo, so the ally with the most neighbours,
				// boosted as above, comes first.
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

			public int CompareTo(AvailablePoint other) {
				return other.GetPointFitness().CompareTo(GetPointFitness());
			}
		}
	}
}
