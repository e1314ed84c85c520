/*
 * Chooses an ally position on which to drop a healing bullet. Each ally near the bot is a
 * candidate, scored up for poison, for being the lowest-health ally, for clustered allies and for
 * being the bot itself while hurt, and scored down for enemies close by. A candidate is kept only
 * when it or another ally is below 70% health. The highest score wins, even if it is negative;
 * null means nobody needs healing.
 */
using System.Collections.Generic;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Types.ModifierTypes;
using UnityEngine;

namespace CALRALIO.Players.AiMonitors {
    public class MonitorSpellHealFallBullet {      
        
        private int team;

        public MonitorSpellHealFallBullet(int team){
            this.team = team;
        }

        public AvailablePoint UpdateMonitor(HumanoidController mainBotController){
            List<AvailablePoint> listResult = new List<AvailablePoint>();
            
            // The allies come from the range-limited call around the bot, while the enemies come
            // from the whole opposite team. Only enemies close to each point end up mattering.
            List<HumanoidController> alliesList = ObjectReferences.humanoidManagerSettings.GetAlliesTeamList(team, mainBotController, 6f);
            List<HumanoidController> oppositeList = ObjectReferences.humanoidManagerSettings.GetOppositeTeamList(team);
            
            foreach(HumanoidController humanoidController in alliesList) {
                AvailablePoint availablePoint = new AvailablePoint();
                availablePoint.SetPosition(humanoidController.GetPosition());
                int pointFitness = 0;

                //if any enemy near
                foreach(HumanoidController oppositeController in oppositeList) {
                    Vector3 vectorDiff = oppositeController.GetPosition() - availablePoint.GetPosition();
                    float distance = vectorDiff.sqrMagnitude;
                    if(distance < 40) {
                        // Each enemy within squared distance 7 (about 2.65 units) costs 1 point,
                        // and a poisoned enemy costs 2.
                        if(distance < 7) {
                            pointFitness--;
                            if(oppositeController.IfHasModifier(ModifierType.POISON))
                                pointFitness--;
                        }
                    }
                }

                //if allie poison 
                if(humanoidController.IfHasModifier(ModifierType.POISON))
                    pointFitness++;
                
                //if allie low health
                bool checkIfLowHP = (humanoidController.GetHealthInPercent() < 70);
                
                // Unlike MonitorHeal, this loop skips the candidate itself. An ally with no others
                // in the list always keeps the lowest-health bonus.
                bool isLowHealth = true;
                //if diff allies health
                foreach(HumanoidController allieController in alliesList) {
                    if(allieController == humanoidController)
                        continue;

                    Vector3 vectorDiff = allieController.GetPosition() - availablePoint.GetPosition();
                    float distance = vectorDiff.sqrMagnitude;
                    // Every other ally within squared distance 7 adds a point, which favours drop
                    // points that can reach several allies.
                    if(distance < 7) {
                        pointFitness++;
                    }
                    
                    if(allieController.GetHealthInPercentFloat() < humanoidController.GetHealthInPercentFloat())
                        isLowHealth = false;

                    if(!checkIfLowHP) {
                        if (allieController.GetHealthInPercent() < 70)
                            checkIfLowHP = true;
                    }
                }
                if(isLowHealth)
                    pointFitness++;
                
                //IF MAIN CHARACTER SUPPORT
                if(humanoidController == mainBotController) {
                    // Extra weight goes to the bot itself when it is below half health.
                    if(humanoidController.GetHealthInPercent() < 50) {
                        pointFitness+=2;
                    }
                }

                
                // The score is not filtered here, so a negative score can still be returned if it
                // is the best available. Worked example: an ally at 60% health who is poisoned,
                // with one non-poisoned enemy and one ally at 90% close by, scores -1 + 1 + 1 + 1
                // = 2.
                if(checkIfLowHP) {
                    availablePoint.SetPointFitness(pointFitness);
                    listResult.Add(availablePoint);
                }
            }

            if(listResult.Count > 0) {
                listResult.Sort();
                // The sort orders by descending fitness, so the first entry is the best drop
                // point.
                return listResult[0];
            }
            
            return null;
        }

        /// <summary>
        /// This class is public so PlayerAi can aim at the chosen position. Equal fitness compares
        /// as equal, so the order among ties is not fixed.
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
