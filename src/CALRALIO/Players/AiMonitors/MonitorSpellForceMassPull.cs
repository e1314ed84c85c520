/*
 * Chooses the point at which to cast a mass pull. It uses the same scoring as the fire fall: each
 * enemy near the bot is a candidate, nearby allies lower its score, and other enemies near it
 * raise the score. Candidates below zero are dropped, and the best remaining point is returned, or
 * null when none remain.
 */
using System.Collections.Generic;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Types.ModifierTypes;
using UnityEngine;

namespace CALRALIO.Players.AiMonitors {
    public class MonitorSpellForceMassPull {      
        
        private int team;

        public MonitorSpellForceMassPull(int team){
            this.team = team;
        }

        public AvailablePoint UpdateMonitor(HumanoidController mainBotController){
            List<AvailablePoint> listResult = new List<AvailablePoint>();
            
            // The enemy and ally lists both come from range-limited calls around the bot.
            List<HumanoidController> oppositeList = ObjectReferences.humanoidManagerSettings.GetOppositeTeamList(team, mainBotController, 6f);
            List<HumanoidController> alliesList = ObjectReferences.humanoidManagerSettings.GetAlliesTeamList(team, mainBotController, 6f);
            
            foreach(HumanoidController humanoidController in oppositeList) {
                AvailablePoint availablePoint = new AvailablePoint();
                int pointFitness = 0;
                // The point is fixed at the enemy's position when it is scored. PlayerAi later
                // checks for ground just above this point before casting there.
                availablePoint.SetPosition(humanoidController.GetPosition());
                
                foreach(HumanoidController allieController in alliesList) {
                    float diffDistance = (allieController.GetPosition() - availablePoint.GetPosition()).sqrMagnitude;

                    // The squared thresholds 3 and 7 correspond to about 1.73 and 2.65 units. Each
                    // ally costs 2 points in the inner band and 1 point in the outer band.
                    if(diffDistance < 3)
                        pointFitness -= 2;
                    else if(diffDistance < 7)
                        pointFitness -= 1;
                }
                
                foreach(HumanoidController oppositeController in oppositeList) {
                    // Excluding the candidate itself keeps a single enemy from counting toward its
                    // own cluster.
                    if(oppositeController == humanoidController)
                        continue;
                    float diffDistance = (oppositeController.GetPosition() - availablePoint.GetPosition()).sqrMagnitude;
                    if(diffDistance < 7)
                        pointFitness += 1;
                }
            
                // Example: an enemy with one ally at squared distance 2 and one other enemy nearby
                // scores -2 + 1 = -1 and is dropped. Without that ally it would score 1.
                if(pointFitness >= 0) {
                    availablePoint.SetPointFitness(pointFitness);
                    listResult.Add(availablePoint);
                }
            }

            if(listResult.Count > 0) {
                listResult.Sort();
                // The sort orders by descending fitness, so the first entry is the strongest
                // cluster.
                return listResult[0];
            }
            
            return null;
        }

        /// <summary>
        /// This class is public so PlayerAi can read the chosen position. CompareTo sorts higher
        /// fitness first.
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
