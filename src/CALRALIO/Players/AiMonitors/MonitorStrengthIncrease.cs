/*
 * Chooses one ally to receive a strength increase, or returns null. An ally is a candidate only if
 * an enemy is within a squared distance of 40 of it and it does not already have
 * STRENGTH_INCREASE. It scores 1, or 2 when it carries STRENGTH_REDUCE. The candidates are sorted
 * so the highest score comes first, and that ally is returned.
 */
using System.Collections.Generic;
using CALRALIO.Players.AiMonitors;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Bot;

using UnityEngine;
using CALRALIO.Types;
using ModifierTypes = CALRALIO.Types.ModifierTypes;

namespace CALRALIO.Players.AiMonitors {
	public class MonitorStrengthIncrease {

		private readonly int team;
		
		public MonitorStrengthIncrease(int team) {
			this.team = team;
		}

		public HumanoidController UpdateMonitor(HumanoidController mainBotController) {
            List<AvailableHumanoid> availableStrengthIncreaseBotList = new List<AvailableHumanoid>();
			List<HumanoidController> alliesHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetAlliesTeamList(team, mainBotController, 6);
			List<HumanoidController> oppositeHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetOppositeTeamList(team);
			
			foreach (HumanoidController humanoidController in alliesHumanoidControllerList) {
                bool isNearEnemyBot = false;
				foreach (HumanoidController oppositeHumanoidController in oppositeHumanoidControllerList) {
					// The squared length is compared to 40, so the cut-off is about 6.32 units.
					Vector3 posDiff = humanoidController.GetPosition() - oppositeHumanoidController.GetPosition();
					float distance = posDiff.sqrMagnitude;
					// если дистанция между юнитами меньше простого попадания
					if (distance < 40f) {
						isNearEnemyBot = true;
					}
				}
				// Allies away from enemies or already strengthened are skipped.
				if (!isNearEnemyBot || humanoidController.IfHasModifier(ModifierTypes.ModifierType.STRENGTH_INCREASE)) {
					continue;
				}

				AvailableHumanoid availableHumanoid = new AvailableHumanoid(humanoidController);
				// Health is not considered. A weakened ally scores 2 against 1 for the others.
				int needIncreaseStrengthFitness = 1;
				if (humanoidController.IfHasModifier(ModifierTypes.ModifierType.STRENGTH_REDUCE)) {
					needIncreaseStrengthFitness++;
				}

				// The score starts at 1, so this holds for every ally that reaches here.
				if (needIncreaseStrengthFitness > 0) {
					availableHumanoid.SetPointFitness(needIncreaseStrengthFitness);
					availableStrengthIncreaseBotList.Add(availableHumanoid);
				}
			}
			if (availableStrengthIncreaseBotList.Count > 0) {
				// If several allies tie, which one ends up first is not fixed, because List.Sort
				// is unstable.
				availableStrengthIncreaseBotList.Sort();
				return availableStrengthIncreaseBotList[0].GetHumanoidController();
			} else {
				return null;
			}
		}

		private class AvailableHumanoid : System.IComparable<AvailableHumanoid> {
			private readonly HumanoidController humanoidController;
			private int pointFitness;

			public AvailableHumanoid(HumanoidController humanoidController) {
				this.humanoidController = humanoidController;
			}

			public HumanoidController GetHumanoidController() {
				return humanoidController;
			}

			public void SetPointFitness(int value) {
				pointFitness = value;
			}
			public int GetPointFitness() {
				return pointFitness;
			}

			/// <summary>
			/// The operands are swapped for a descending sort.
			/// </summary>
			public int CompareTo(AvailableHumanoid other) {
				return other.GetPointFitness().CompareTo(GetPointFitness());
			}
		}
	}
}
