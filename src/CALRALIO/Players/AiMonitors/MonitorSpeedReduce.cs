/*
 * Chooses one enemy to slow down, or returns null. The controller passed in is the requesting bot,
 * and it is used only to build the allies query. An enemy qualifies if some ally is within a
 * squared distance of 40 of it and it is not already speed-reduced. Each qualifying enemy is
 * scored by health and by SPEED_INCREASE. The highest-scoring enemy is returned.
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
	public class MonitorSpeedReduce {

		private readonly int team;
		
		public MonitorSpeedReduce(int team) {
			this.team = team;
		}

		public HumanoidController UpdateMonitor(HumanoidController humanoidController) {
            List<AvailableHumanoid> availableSpeedReduceBotList = new List<AvailableHumanoid>();
			List<HumanoidController> alliesHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetAlliesTeamList(team, humanoidController, 6);
			List<HumanoidController> oppositeHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetOppositeTeamList(team);
			
			foreach (HumanoidController oppositeHumanoidController in oppositeHumanoidControllerList) {
                bool isNearAlliesBot = false;
				foreach (HumanoidController alliesHumanoidController in alliesHumanoidControllerList) {
					Vector3 posDiff = alliesHumanoidController.GetPosition() - oppositeHumanoidController.GetPosition();
					float distance = posDiff.sqrMagnitude;
					// если дистанция между юнитами меньше простого попадания
					if (distance < 40f) {
						isNearAlliesBot = true;
					}
				}
				// Enemies with no ally close by, or already slowed, are skipped.
				if (!isNearAlliesBot || oppositeHumanoidController.IfHasModifier(ModifierTypes.ModifierType.SPEED_REDUCE)) {
					continue;
				}
				AvailableHumanoid availableHumanoid = new AvailableHumanoid(oppositeHumanoidController);
				// For example, an enemy at 50 percent health with SPEED_INCREASE scores 1 + 1 + 2
				// = 4. A healthy enemy with no modifier scores 1.
				int needReduceSpeedFitness = 1;
				if (oppositeHumanoidController.GetHealthInPercent() < 60) {
					needReduceSpeedFitness ++;
				}
				if (oppositeHumanoidController.IfHasModifier(ModifierTypes.ModifierType.SPEED_INCREASE)) {
					needReduceSpeedFitness += 2;
				}
				// The score is never below 1 here, so each qualifying enemy is added.
				if (needReduceSpeedFitness > 0) {
					availableHumanoid.SetPointFitness(needReduceSpeedFitness);
					availableSpeedReduceBotList.Add(availableHumanoid);
				}
			}
			if (availableSpeedReduceBotList.Count > 0) {
				// The descending sort puts the highest score at index 0.
				availableSpeedReduceBotList.Sort();
				return availableSpeedReduceBotList[0].GetHumanoidController();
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
			/// Reversing the comparison makes List.Sort order from high score to low.
			/// </summary>
			public int CompareTo(AvailableHumanoid other) {
				return other.GetPointFitness().CompareTo(GetPointFitness());
			}
		}
	}
}
