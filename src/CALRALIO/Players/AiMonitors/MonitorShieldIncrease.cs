/*
 * Chooses one ally to receive a shield increase, or returns null when none qualifies. For each
 * ally from the manager's allies query, it checks whether any enemy is within a squared distance
 * of 40 and then scores the ally. Scored allies are wrapped in AvailableHumanoid and collected.
 * The list is sorted so that the highest score comes first, and that ally's controller is
 * returned. An ally far from enemies, or one already shielded, can still be chosen if it is
 * poisoned and below 60 percent health.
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
	public class MonitorShieldIncrease {

		private readonly int team;
		
		public MonitorShieldIncrease(int team) {
			this.team = team;
		}

		public HumanoidController UpdateMonitor(HumanoidController mainBotController) {
            List<AvailableHumanoid> availableShieldIncreaseBotList = new List<AvailableHumanoid>();
			List<HumanoidController> alliesHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetAlliesTeamList(team, mainBotController, 6);
			List<HumanoidController> oppositeHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetOppositeTeamList(team);
			
			foreach (HumanoidController humanoidController in alliesHumanoidControllerList) {
                bool isNearEnemyBot = false;
				foreach (HumanoidController oppositeHumanoidController in oppositeHumanoidControllerList) {
					// The squared length is compared directly, so the limit of 40 means a real
					// distance of about 6.32 units, with no square root taken.
					Vector3 posDiff = humanoidController.GetPosition() - oppositeHumanoidController.GetPosition();
					float distance = posDiff.sqrMagnitude;
					// если дистанция между юнитами меньше простого попадания
					if (distance < 40f) {
						isNearEnemyBot = true;
					}
				}
				int needIncreaseDefenceFitness = 0;
				// Allies that are away from enemies or already shielded are skipped, unless they
				// are poisoned and below 60 percent health. Those get a starting point of 1. For
				// example, a poisoned ally at 50 percent far from enemies scores 1 + 2 + 2 = 5.
				if (!isNearEnemyBot || humanoidController.IfHasModifier(ModifierTypes.ModifierType.SHIELD_INCREASE)) {
					if (humanoidController.IfHasModifier(ModifierTypes.ModifierType.POISON) && humanoidController.GetHealthInPercent() < 60) {
						needIncreaseDefenceFitness ++;
					} else {
						continue;
					}
				}
				AvailableHumanoid availableHumanoid = new AvailableHumanoid(humanoidController);
				if (humanoidController.GetHealthInPercent() < 60) {
					needIncreaseDefenceFitness += 2;
				} else {
					needIncreaseDefenceFitness ++;
				}
				if (humanoidController.IfHasModifier(ModifierTypes.ModifierType.SHIELD_REDUCE)) {
					needIncreaseDefenceFitness += 2;
				}
				if (humanoidController.IfHasModifier(ModifierTypes.ModifierType.POISON)) {
					needIncreaseDefenceFitness += 2;
				}
				// The score is at least 1 by this point, because the health branch always adds, so
				// every ally that reaches here is added.
				if (needIncreaseDefenceFitness > 0) {
					availableHumanoid.SetPointFitness(needIncreaseDefenceFitness);
					availableShieldIncreaseBotList.Add(availableHumanoid);
				}
			}
			if (availableShieldIncreaseBotList.Count > 0) {
				// CompareTo orders from high score to low. Ties come out in no fixed order because
				// List.Sort is not stable.
				availableShieldIncreaseBotList.Sort();
				return availableShieldIncreaseBotList[0].GetHumanoidController();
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
			/// The operands are swapped so that sorting is descending by score.
			/// </summary>
			public int CompareTo(AvailableHumanoid other) {
				return other.GetPointFitness().CompareTo(GetPointFitness());
			}
		}
	}
}
