/*
 * Chooses one enemy to receive a shield reduction, or returns null when none qualifies. An enemy
 * qualifies only if it is within a squared distance of 40 of some ally from the allies query and
 * does not already carry SHIELD_REDUCE. Each qualifying enemy is scored from its health and its
 * current modifiers. The list is sorted so that the highest score comes first, and that enemy is
 * returned.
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
	public class MonitorShieldReduce {

		private readonly int team;
		
		public MonitorShieldReduce(int team) {
			this.team = team;
		}

		public HumanoidController UpdateMonitor(HumanoidController mainBotController) {
            List<AvailableHumanoid> availableShieldReduceBotList = new List<AvailableHumanoid>();
			List<HumanoidController> alliesHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetAlliesTeamList(team, mainBotController, 6);
			List<HumanoidController> oppositeHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetOppositeTeamList(team);
			
			// The outer loop runs over enemies and the inner loop over allies, the reverse of the
			// shield increase monitor, because here the target is the enemy.
			foreach (HumanoidController oppositeHumanoidController in oppositeHumanoidControllerList) {
                bool isNearAlliesBot = false;
				foreach (HumanoidController humanoidController in alliesHumanoidControllerList) {
					Vector3 posDiff = humanoidController.GetPosition() - oppositeHumanoidController.GetPosition();
					float distance = posDiff.sqrMagnitude;
					// если дистанция между юнитами меньше простого попадания
					if (distance < 40f) {
						isNearAlliesBot = true;
					}
				}
				// An enemy with no ally nearby, or one already shield-reduced, is never a
				// candidate.
				if (!isNearAlliesBot || oppositeHumanoidController.IfHasModifier(ModifierTypes.ModifierType.SHIELD_REDUCE)) {
					continue;
				}
				AvailableHumanoid availableHumanoid = new AvailableHumanoid(oppositeHumanoidController);
				// The score favours weakened or buffed enemies. For example, an enemy at 40
				// percent health with SHIELD_INCREASE and POISON scores 2 + 2 + 2 = 6, while a
				// healthy enemy with neither scores 1.
				int needReduceFitness = 0;
				if (oppositeHumanoidController.GetHealthInPercent() < 60) {
					needReduceFitness += 2;
				} else {
					needReduceFitness ++;
				}
				if (oppositeHumanoidController.IfHasModifier(ModifierTypes.ModifierType.SHIELD_INCREASE)) {
					needReduceFitness += 2;
				}
				if (oppositeHumanoidController.IfHasModifier(ModifierTypes.ModifierType.POISON)) {
					needReduceFitness += 2;
				}
				// The score is at least 1 here, so each enemy that reaches this point is added.
				if (needReduceFitness > 0) {
					availableHumanoid.SetPointFitness(needReduceFitness);
					availableShieldReduceBotList.Add(availableHumanoid);
				}
			}
			if (availableShieldReduceBotList.Count > 0) {
				// The sort is descending because of CompareTo, so index 0 holds the
				// highest-scoring enemy.
				availableShieldReduceBotList.Sort();
				return availableShieldReduceBotList[0].GetHumanoidController();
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

			public int CompareTo(AvailableHumanoid other) {
				return other.GetPointFitness().CompareTo(GetPointFitness());
			}
		}
	}
}
