/*
 * Chooses one enemy to receive a strength reduction, or returns null. An enemy qualifies if some
 * ally is within a squared distance of 40 of it and it is not already strength-reduced. It scores
 * 1, or 2 if it has STRENGTH_INCREASE. The list is sorted so the highest score comes first, and
 * that enemy is returned.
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
	public class MonitorStrengthReduce {
		

		private readonly int team;

		public MonitorStrengthReduce(int team) {
			this.team = team;
		}

		public HumanoidController UpdateMonitor(HumanoidController mainBotController) {
			List<AvailableHumanoid> availableStrengthReduceBotList = new List<AvailableHumanoid>();
			List<HumanoidController> alliesHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetAlliesTeamList(team, mainBotController, 6);
			List<HumanoidController> oppositeHumanoidControllerList = ObjectReferences.humanoidManagerSettings.GetOppositeTeamList(team);
			
			// The outer loop covers enemies and the inner loop covers allies, because the target
			// here is an enemy.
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
				// Enemies no ally is near, or that are already reduced, are skipped.
				if (!isNearAlliesBot || oppositeHumanoidController.IfHasModifier(ModifierTypes.ModifierType.STRENGTH_REDUCE)) {
					continue;
				}
				AvailableHumanoid availableHumanoid = new AvailableHumanoid(oppositeHumanoidController);
				// Health is not part of this score, unlike the shield and speed reduce monitors.
				int needReduceStrengthFitness = 1;
				if (oppositeHumanoidController.IfHasModifier(ModifierTypes.ModifierType.STRENGTH_INCREASE)) {
					needReduceStrengthFitness++;
				}
				// The score is at least 1 here, so each qualifying enemy is added.
				if (needReduceStrengthFitness > 0) {
					availableHumanoid.SetPointFitness(needReduceStrengthFitness);
					availableStrengthReduceBotList.Add(availableHumanoid);
				}
			}
			if (availableStrengthReduceBotList.Count > 0) {
				// After the descending sort, index 0 is a strengthened enemy whenever one
				// qualifies.
				availableStrengthReduceBotList.Sort();
				return availableStrengthReduceBotList[0].GetHumanoidController();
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
			/// Reversing the comparison gives a high-to-low order.
			/// </summary>
			public int CompareTo(AvailableHumanoid other) {
				return other.GetPointFitness().CompareTo(GetPointFitness());
			}
		}
	}
}
