/*
 * Chooses where to drop a falling bullet. Each enemy near the bot is a candidate point, scored up
 * for other enemies clustered around it and down for allies close by. Points with a negative score
 * are discarded, and the highest score is returned as an AvailablePoint. PlayerAi reads its
 * position to aim the bullet; null means no safe target was found.
 */
using System.Collections.Generic;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using UnityEngine;

namespace CALRALIO.Players.AiMonitors {
    public class MonitorSpellFireFall {      
        
        private int team;

        public MonitorSpellFireFall(int team){
            this.team = team;
        }

        public AvailablePoint UpdateMonitor(HumanoidController mainBotController){
            List<AvailablePoint> listResult = new List<AvailablePoint>();
            
            // Both lists come from range-limited calls centred on the bot, so only fighters near
            // it affect the choice.
            List<HumanoidController> oppositeList = ObjectReferences.humanoidManagerSettings.GetOppositeTeamList(team, mainBotController, 6f);
            List<HumanoidController> alliesList = ObjectReferences.humanoidManagerSettings.GetAlliesTeamList(team, mainBotController, 6f);
            
            foreach(HumanoidController humanoidController in oppositeList) {
                AvailablePoint availablePoint = new AvailablePoint();
                int pointFitness = 0;
                // The candidate point is the enemy's own position at the moment of scoring.
                availablePoint.SetPosition(humanoidController.GetPosition());
                foreach(HumanoidController allieController in alliesList) {
                    float diffDistance = (allieController.GetPosition() - availablePoint.GetPosition()).sqrMagnitude;

                    // A squared distance below 3 is under about 1.73 units, and below 7 is under
                    // about 2.65 units. An ally in the inner band costs 2 points; one in the outer
                    // band costs 1.
                    if(diffDistance < 3)
                        pointFitness -= 2;
                    else if(diffDistance < 7)
                        pointFitness -= 1;
                }
                
                foreach(HumanoidController oppositeController in oppositeList) {
                    // The reference check skips the candidate itself, which would otherwise always
                    // count at distance zero.
                    if(oppositeController == humanoidController)
                        continue;
                    float diffDistance = (oppositeController.GetPosition() - availablePoint.GetPosition()).sqrMagnitude;
                    if(diffDistance < 7)
                        pointFitness += 1;
                }
            
                // Zero is accepted, so a lone enemy with no allies nearby still qualifies.
                // Example: two other enemies within range and one ally at squared distance 5 gives
                // 2 - 1 = 1.
                if(pointFitness >= 0) {
                    availablePoint.SetPointFitness(pointFitness);
                    listResult.Add(availablePoint);
                }
            }

            if(listResult.Count > 0) {
                listResult.Sort();
                // The sort puts the highest fitness first, so this is the best point found.
                return listResult[0];
            }
            
            return null;
        }

        /// <summary>
        /// This class is public because PlayerAi receives it and reads its position. The position
        /// is a copy taken when the point was scored.
        /// </summary>
        public class AvailablePoint : System.IComparable<AvailablePoint> {
            
            private Vector3 position;
            private int pointFitness;

            public AvailablePoint(){
            }
            
            public Vector3 GetPosition(){
                return position;
            }
            public void SetPosition(Vector3 value) {
                position = value;
            }
            public void SetPointFitness(int value) {
                pointFitness = value;
            }
            public int GetPointFitness() {
                return pointFitness;
            }

            /// <summary>
            /// Higher fitness sorts first; points with equal scores compare as equal.
            /// </summary>
            public int CompareTo(AvailablePoint other){
                if(GetPointFitness() > other.GetPointFitness()) {
                    return -1;
                } else if(GetPointFitness() < other.GetPointFitness()) {
                    return 1;
                }
                return 0;
            }

        }
    }
}
