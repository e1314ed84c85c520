/*
 * Picks one ally from the bot's team to receive a heal. It scores each ally returned by
 * GetAlliesTeamList for low health and poison, and gives a bonus to the ally whose health is
 * lowest. Allies that score zero are dropped, and the highest score wins. Returns null when no
 * ally qualifies.
 */
using System.Collections.Generic;
using CALRALIO.Bot;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Types.ModifierTypes;
using UnityEngine;

namespace CALRALIO.Players.AiMonitors {
    public class MonitorHeal {      
        
        private readonly int team;

        public MonitorHeal(int team){
            this.team = team;
        }

        public HumanoidController UpdateMonitor(HumanoidController mainBotController){
            List<AvailableHumanoid> listAvailableHumanoid = new List<AvailableHumanoid>();
            
            // The same list feeds both the scoring loop and the inner lowest-health comparison, so
            // every ally is compared against the same set.
            List<HumanoidController> alliesList = ObjectReferences.humanoidManagerSettings.GetAlliesTeamList(team, mainBotController, 6f); 
            
            foreach(HumanoidController humanoidController in alliesList) {
                AvailableHumanoid availableHumanoid = new AvailableHumanoid(humanoidController);
                // Worked example: an ally at 35% health who is poisoned scores 2 + 2 = 4. If no
                // other listed ally has a lower float health, it gets a further +1, giving 5.
                int pointFitness = 0;
                
                //HEALTH
                if(humanoidController.GetHealthInPercent() < 40)
                    pointFitness+=2;
                else if(humanoidController.GetHealthInPercent() < 60)
                    pointFitness+=1;

                //POISON
                if(humanoidController.IfHasModifier(ModifierType.POISON))
                    pointFitness+=2;

                //IS LOW HEALTH
                if(pointFitness != 0) {
                    // The inner loop also visits the ally itself, but the strict less-than never
                    // clears the flag for it. Two allies with exactly equal lowest health both
                    // keep the bonus.
                    bool isLowHealth = true;
                    foreach(HumanoidController compareHumanoid in alliesList)   
                        if(compareHumanoid.GetHealthInPercentFloat() < humanoidController.GetHealthInPercentFloat())   
                            isLowHealth = false;
                    if(isLowHealth)
                        pointFitness += 1;            
                }
                
                // The lowest-health bonus is applied only to an ally that already scored, so it
                // can never qualify an ally on its own. A healthy ally with no poison is never
                // returned.
                if(pointFitness != 0) {
                    availableHumanoid.SetPointFitness(pointFitness);
                    listAvailableHumanoid.Add(availableHumanoid);
                }
            }

            if(listAvailableHumanoid.Count > 0) {
                // The sort puts the highest fitness first. List.Sort is not stable, so when scores
                // tie, the original list order does not decide which ally is returned.
                listAvailableHumanoid.Sort();
                return listAvailableHumanoid[0].GetHumanoidController();
            }
            
            // A null here tells PlayerAi that the heal was not used, so the spell stays ready.
            return null;
        }

        /// <summary>
        /// Pairs an ally with the score it was given, so the candidates can be sorted by score.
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

            /// <summary>
            /// Higher fitness sorts first; allies with equal scores compare as equal.
            /// </summary>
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
