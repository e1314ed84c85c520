/*
 * Chooses one ally to receive a speed increase, or returns null. An ally is a candidate only if
 * some enemy is within a squared distance of 40 of it and it does not already have SPEED_INCREASE.
 * Candidates score 1, or 2 if they are speed-reduced. The list is sorted high to low, and the
 * first entry is returned.
 */
using System.Collections.Generic;
using CALRALIO.Players.AiMonitors;
using CALRALIO.Core;
using CALRALIO.Humanoid;

using UnityEngine;
using CALRALIO.Types;
using ModifierTypes = CALRALIO.Types.ModifierTypes;

namespace CALRALIO.Players.AiMonitors {
	public class MonitorSpeedIncrease {

		private readonly int team;
		
		public MonitorSpeedIncrease(int team) {
			this.team = team;
		}

		public HumanoidController UpdateMonitor(HumanoidController mainBotController) {
            List<AvailableHumanoid> availableSpeedIncreaseBotList = new List<AvailableHumanoid>();
			List<HumanoidController> alliesHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetAlliesTeamList(team, mainBotController, 6);
			List<HumanoidController> oppositeHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetOppositeTeamList(team);
			
			foreach (HumanoidController humanoidController in alliesHumanoidControllerList) {
                bool isNearEnemyBot = false;
				foreach (HumanoidController oppositeHumanoidController in oppositeHumanoidControllerList) {
					// Squared distance is compared to 40, which is a real distance of about 6.32
					// units.
					Vector3 posDiff = humanoidController.GetPosition() - oppositeHumanoidController.GetPosition();
					float distance = posDiff.sqrMagnitude;
					// если дистанция между юнитами меньше простого попадания
					if (distance < 40f) {
						isNearEnemyBot = true;
					}
				}
				// Allies not in contact with an enemy, or already sped up, are skipped entirely.
				if (!isNearEnemyBot || humanoidController.IfHasModifier(ModifierTypes.ModifierType.SPEED_INCREASE)) {
					continue;
				}
				AvailableHumanoid availableHumanoid = new AvailableHumanoid(humanoidController);
				// Health plays no part here. A slowed ally scores 2 and beats an unslowed one
				// scoring 1, so among equals the pick depends on the unstable sort.
				int needIncreaseSpeedFitness = 1;
				if (humanoidController.IfHasModifier(ModifierTypes.ModifierType.SPEED_REDUCE)) {
					needIncreaseSpeedFitness++;
				}
				// The score starts at 1, so this condition holds for every ally that gets this
				// far.
				if (needIncreaseSpeedFitness > 0) {
					availableHumanoid.SetPointFitness(needIncreaseSpeedFitness);
					availableSpeedIncreaseBotList.Add(availableHumanoid);
				}
			}
			if (availableSpeedIncreaseBotList.Count > 0) {
				// List.Sort uses CompareTo, which sorts from high score to low.
				availableSpeedIncreaseBotList.Sort();
				return availableSpeedIncreaseBotList[0].GetHumanoidController();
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
			/// The arguments are reversed to give a descending order.
			/// </summary>
			public int CompareTo(AvailableHumanoid other) {
				return other.GetPointFitness().CompareTo(GetPointFitness());
			}
		}
	}
}
