/*
 * Keeps registries of humanoid controllers and answers team and distance queries about them. There
 * are four team lists, a list of active controllers and a list of every controller ever
 * registered. Awake publishes the instance and creates all the lists, so AddHumanoid and the
 * queries only work after it has run. AddHumanoid puts a controller into its team list and the
 * active list, and into the full list only once. RemoveHumanoid takes it out of the team and
 * active lists but leaves it in the full list. Queries built on the team lists see only registered
 * members, while GetAllOppositeHumanoidControllers and GetAllAlliesHumanoidControllers also see
 * removed ones.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CALRALIO.Humanoid
{
    public class HumanoidManagerSettings : MonoBehaviour, CALRALIO.Interfaces.ITargetContainerSettings
    {
        /// <summary>
        /// Feeds the generated names; it is incremented before use, so the first generated name is
        /// "HC_1".
        /// </summary>
        int humanoidIncrementer;

        public Transform botPrefab;

        public Transform robotSupportPrefab;

        public Transform robotPrefab;

        /// <summary>
        /// Team lists for teams 1 to 4, chosen by number in GetAlliesTeamList.
        /// </summary>
        List<HumanoidController> team1;

        List<HumanoidController> team2;

        List<HumanoidController> team3;

        List<HumanoidController> team4;

        /// <summary>
        /// Gains an entry on every AddHumanoid call with no duplicate check, and loses one on
        /// RemoveHumanoid.
        /// </summary>
        List<HumanoidController> allActiveHumanoidControllers;

        /// <summary>
        /// Entries are added once and never removed, so it keeps humanoids after RemoveHumanoid.
        /// </summary>
        List<HumanoidController> allHumanoidControllers;

        /*==========================================================*/

        void Awake()
        {
            // Other code reaches this component through this static reference, and a later Awake
            // on another instance replaces it.
            CALRALIO.Core.ObjectReferences.humanoidManagerSettings = this;

            team1 = new List<HumanoidController>();
            team2 = new List<HumanoidController>();
            team3 = new List<HumanoidController>();
            team4 = new List<HumanoidController>();

            allActiveHumanoidControllers = new List<HumanoidController>();
            allHumanoidControllers = new List<HumanoidController>();
        }

        /*==========================================================*/

        public List<HumanoidController> GetOppositeTeamList(int team, HumanoidController currentHumanoidController, float closeThan)
        {
            List<HumanoidController> res = new List<HumanoidController>();

            // The combined enemy list is a fresh copy, so filtering it does not touch the team
            // lists.
            List<HumanoidController> list = GetOppositeTeamList(team);

            foreach (HumanoidController humanoidController in list)
            {
                Vector3 targetRayPosition = humanoidController.GetPosition();

                // An enemy is kept only when the IfCloserToTargetThan extension returns true for
                // the caller's position, the enemy's position and closeThan.
                bool val = currentHumanoidController.GetPosition().IfCloserToTargetThan(targetRayPosition, closeThan);

                if (val)
                {
                    res.Add(humanoidController);
                }
            }

            return res;
        }

        public List<HumanoidController> GetOppositeTeamList(int team)
        {
            // Concatenates the three other team lists into a new list. For example, team 2 yields
            // team1, then team3, then team4. A number outside 1 to 4 yields an empty list.
            switch (team)
            {
                case 1:
                    var t1 = team2.Concat(team3).Concat(team4).ToList();
                    return t1;
                case 2:
                    var t2 = team1.Concat(team3).Concat(team4).ToList();
                    return t2;
                case 3:
                    var t3 = team1.Concat(team2).Concat(team4).ToList();
                    return t3;
                case 4:
                    var t4 = team1.Concat(team2).Concat(team3).ToList();
                    return t4;
            }

            return new List<HumanoidController>();
        }

        public List<HumanoidController> GetAlliesTeamList(int team, HumanoidController currentHumanoidController, float closeThan)
        {
            List<HumanoidController> res = new List<HumanoidController>();

            List<HumanoidController> list = GetAlliesTeamList(team);

            foreach (HumanoidController humanoidController in list)
            {
                // The caller is kept without a distance test, so it appears in its own ally result
                // when it is in its team list.
                if (humanoidController == currentHumanoidController)
                {
                    res.Add(humanoidController);
                }
                else
                {
                    Vector3 targetRayPosition = humanoidController.GetPosition();

                    bool val = currentHumanoidController.GetPosition().IfCloserToTargetThan(targetRayPosition, closeThan);

                    if (val)
                    {
                        res.Add(humanoidController);
                    }
                }
            }

            return res;
        }

        public List<HumanoidController> GetAlliesTeamList(int team)
        {
            // Returns the live list rather than a copy; AddHumanoid depends on this to append. Any
            // number outside 1 to 4 falls through to team3.
            switch (team)
            {
                case 1:
                    return team1;
                case 2:
                    return team2;
                case 3:
                    return team3;
                case 4:
                    return team4;
            }

            return team3;
        }

        public void AddHumanoid(int team, HumanoidController humanoidController)
        {
            humanoidIncrementer++;

            AddHumanoid(team, humanoidController, "HC_" + humanoidIncrementer);
        }

        public void AddHumanoid(int team, HumanoidController humanoid, string name)
        {
            // The live team list is used here, so an out-of-range team number lands in team3 while
            // SetTeam still records the given number.
            List<HumanoidController> list = GetAlliesTeamList(team);
            list.Add(humanoid);

            allActiveHumanoidControllers.Add(humanoid);

            // Contains keeps the full list free of duplicates even when the same controller is
            // added again after removal.
            if (!allHumanoidControllers.Contains(humanoid))
            {
                allHumanoidControllers.Add(humanoid);
            }

            humanoid.SetName(name).SetTeam(team);
        }

        public void RemoveHumanoid(HumanoidController humanoid)
        {
            // The humanoid's team is not looked up, so it is removed from all four lists. Remove
            // does nothing on lists that do not hold it.
            team1.Remove(humanoid);
            team2.Remove(humanoid);
            team3.Remove(humanoid);
            team4.Remove(humanoid);

            allActiveHumanoidControllers.Remove(humanoid);
        }

        /*==========================================================*/

        public Transform GetBotPrefab()
        {
            return botPrefab;
        }

        public Transform GetRobotSupportPrefab()
        {
            return robotSupportPrefab;
        }

        public Transform GetRobotPrefab()
        {
            return robotPrefab;
        }

        public List<HumanoidController> GetAllActiveHumanoidControllers()
        {
            return allActiveHumanoidControllers;
        }

        public List<HumanoidController> GetAllHumanoidControllers()
        {
            return allHumanoidControllers;
        }

        public List<HumanoidController> GetAllOppositeHumanoidControllers(int team)
        {
            // Filters by each controller's current GetTeam rather than by team list, so removed
            // humanoids are included; a new list is built on each call.
            return allHumanoidControllers.Where(humanoidController => humanoidController.GetTeam() != team).ToList();
        }

        public List<HumanoidController> GetAllAlliesHumanoidControllers(int team)
        {
            return allHumanoidControllers.Where(humanoidController => humanoidController.GetTeam() == team).ToList();
        }

        /*==========================================================*/

        public HumanoidController FindClosestTarget(HumanoidController humanoid)
        {
            // Returns null when there are no enemies. The first enemy seeds the distance, and a
            // later one replaces it only when strictly closer, so ties keep the earlier one.
            HumanoidController closestTarget = null;

            float distance = 0;

            List<HumanoidController> oppositeTeamList = GetOppositeTeamList(humanoid.GetTeam());

            foreach (HumanoidController target in oppositeTeamList)
            {
                if (null == closestTarget)
                {
                    closestTarget = target;

                    distance = Vector3.Magnitude(target.GetPosition() - humanoid.GetPosition());

                    continue;
                }

                float tempDistance = Vector3.Magnitude(target.GetPosition() - humanoid.GetPosition());

                if (tempDistance < distance)
                {
                    distance = tempDistance;

                    closestTarget = target;
                }
            }

            return closestTarget;
        }

        public HumanoidController FindClosestHumanoid(Vector3 position)
        {
            HumanoidController res = null;

            float currentDistanceSqr = 0;

            List<HumanoidController> controllers = GetAllActiveHumanoidControllers();

            foreach (HumanoidController potentialController in controllers)
            {
                // Squared distances avoid the square root and order the same way as real
                // distances. The search covers every active humanoid of any team.
                float tempDistSqr = (potentialController.GetPosition() - position).sqrMagnitude;

                if (null == res || tempDistSqr < currentDistanceSqr)
                {
                    res = potentialController;
                    currentDistanceSqr = tempDistSqr;
                }
            }

            return res;
        }
    }
}
