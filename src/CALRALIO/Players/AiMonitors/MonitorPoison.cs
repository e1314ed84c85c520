/*
 * Picks one enemy to poison. It only considers enemies standing near an ally in range of the bot
 * and never targets one that is already poisoned. Each remaining enemy is scored for low health,
 * active healing and shield modifiers. Only positive scores are kept, and the highest score is
 * returned; null means no enemy qualified.
 */
using System.Collections.Generic;
using CALRALIO.Bot;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Types.ModifierTypes;
using UnityEngine;

namespace CALRALIO.Players.AiMonitors {
    public class MonitorPoison {      
        
        private readonly int team;

        public MonitorPoison(int team){
            this.team = team;
        }

        public HumanoidController UpdateMonitor(HumanoidController mainBotController){
            List<AvailableHumanoid> listAvailableHumanoid = new List<AvailableHumanoid>();
            
            // The allies come from the range-limited call around the bot, while the enemies come
            // from the whole opposite team. Nearness to an ally is what filters the enemies.
            List<HumanoidController> alliesList = ObjectReferences.humanoidManagerSettings.GetAlliesTeamList(team, mainBotController, 6f);
            List<HumanoidController> oppositeList = ObjectReferences.humanoidManagerSettings.GetOppositeTeamList(team); 
            
            foreach(HumanoidController humanoidController in oppositeList) {
                
                //IF ALLIE STAY IN RANGE
                bool ifAnyAllie = false;
                // The squared distance is below 40 when the real distance is under about 6.32
                // units. The loop does not stop at the first match, but the outcome is the same
                // either way.
                foreach(HumanoidController allieHumanoid in alliesList) {
                    Vector3 vectorDiff = humanoidController.GetPosition() - allieHumanoid.GetPosition();
                    float distance = vectorDiff.sqrMagnitude;
                    if(distance < 40)
                        ifAnyAllie = true;
                }
                if(!ifAnyAllie)
                    continue;
                
                // Skipping enemies that are already poisoned stops the same target from being
                // poisoned again while the effect lasts.
                if(humanoidController.IfHasModifier(ModifierType.POISON)) {
                    continue;
                }

                AvailableHumanoid availableHumanoid = new AvailableHumanoid(humanoidController);
                // The health term is always 1 or 2, so a target with no shield modifier always
                // scores above zero. Example: an enemy at 50% health that is healing and has
                // SHIELD_REDUCE scores 2 + 2 + 2 = 6.
                int pointFitness = 0;
                
                //HEALTH
                if(humanoidController.GetHealthInPercent() < 60)
                    pointFitness+=2;
                else 
                    pointFitness += 1;

                //HEAL
                if(humanoidController.IfHasModifier(ModifierType.HEAL))
                    pointFitness+=2;

                //SHIELD
                if(humanoidController.IfHasModifier(ModifierType.SHIELD_INCREASE))
                    pointFitness-=2;
                else if(humanoidController.IfHasModifier(ModifierType.SHIELD_REDUCE))
                    pointFitness+=2;

                // A shield increase can cancel the health term entirely. For example, an enemy at
                // 80% health scores 1 - 2 = -1 and is dropped, and one at 50% health scores 2 - 2
                // = 0 and is dropped as well.
                if(pointFitness > 0) {
                    availableHumanoid.SetPointFitness(pointFitness);
                    listAvailableHumanoid.Add(availableHumanoid);
                }
            }

            if(listAvailableHumanoid.Count > 0) {
                listAvailableHumanoid.Sort();
                // The sort puts the highest score first; among tied scores, the winner is not
                // fixed by list order.
                return listAvailableHumanoid[0].GetHumanoidController();
            }
            
            return null;
        }

        /// <summary>
        /// Holds an enemy with its score. CompareTo orders by descending fitness, and equal scores
        /// compare as equal.
        /// </summary>
        private class AvailableHumanoid : System.IComparable<AvailableHumanoid> {
            
            private HumanoidController humanoidController;
            private int pointFitness;

            public AvailableHumanoid(HumanoidController humanoidController){
                this.humanoidController = humanoidController;
            }
            
            public HumanoidController GetHumanoidController(){
                return humanoidController;
            }
            public void SetPointFitness(int value) {
                pointFitness = value;
            }
            public int GetPointFitness() {
                return pointFitness;
            }

            public int CompareTo(AvailableHumanoid other){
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
