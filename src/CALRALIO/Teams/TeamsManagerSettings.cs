/*
 * Tracks ITeam objects in two lists, one for TEAM_1 and one for TEAM_2, and publishes itself to
 * ObjectReferences.teamsManagerSettings in Awake, which also creates the lists. Adds and removes
 * both go through ProcessObject, which ignores other team types and keeps each object at most once
 * per list. The ally and opposite queries return the live lists for the two known teams and a
 * fresh empty list otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using CALRALIO.Interfaces;

namespace CALRALIO.Teams
{
    public class TeamsManagerSettings : MonoBehaviour
    {
        List<ITeam> team1;

        List<ITeam> team2;

        /// <summary>
        /// Tells ProcessObject whether to add or remove, so both public entry points share one team
        /// switch.
        /// </summary>
        enum ObjectAction
        {
            ADD,
            REMOVE
        }

        void Awake()
        {
            CALRALIO.Core.ObjectReferences.teamsManagerSettings = this;

            team1 = new List<ITeam>();
            team2 = new List<ITeam>();
        }

        /// <summary>
        /// Team types other than TEAM_1 and TEAM_2 match no case, so the call does nothing.
        /// </summary>
        void ProcessObject(CALRALIO.Types.TeamType teamType, ITeam iTeamObject, ObjectAction objectAction)
        {
            switch (teamType)
            {
                case CALRALIO.Types.TeamType.TEAM_1:
                    if (objectAction == ObjectAction.ADD)
                    {
                        // The Contains check keeps duplicates out, so a repeated AddObject leaves
                        // one entry and a single RemoveObject clears it.
                        if (!team1.Contains(iTeamObject))
                        {
                            team1.Add(iTeamObject);
                        }
                    }
                    else if (objectAction == ObjectAction.REMOVE)
                    {
                        team1.Remove(iTeamObject);
                    }
                    break;
                case CALRALIO.Types.TeamType.TEAM_2:
                    if (objectAction == ObjectAction.ADD)
                    {
                        if (!team2.Contains(iTeamObject))
                        {
                            team2.Add(iTeamObject);
                        }
                    }
                    else if (objectAction == ObjectAction.REMOVE)
                    {
                        team2.Remove(iTeamObject);
                    }
                    break;
            }
        }

        public void AddObject(CALRALIO.Types.TeamType teamType, ITeam iTeamObject)
        {
            ProcessObject(teamType, iTeamObject, ObjectAction.ADD);
        }

        public void RemoveObject(CALRALIO.Types.TeamType teamType, ITeam iTeamObject)
        {
            ProcessObject(teamType, iTeamObject, ObjectAction.REMOVE);
        }

        /// <summary>
        /// Returns the stored list itself, so a caller's changes alter the registry. For an unknown
        /// type it returns a new empty list each call, so writes to that list are lost.
        /// </summary>
        public List<ITeam> GetAlliesTeamList(CALRALIO.Types.TeamType teamType)
        {
            switch (teamType)
            {
                case CALRALIO.Types.TeamType.TEAM_1:
                    return team1;
                case CALRALIO.Types.TeamType.TEAM_2:
                    return team2;
            }

            return new List<ITeam>();
        }

        /// <summary>
        /// Each team's opposite is simply the other list, returned live rather than copied.
        /// </summary>
        public List<ITeam> GetOppositeTeamList(CALRALIO.Types.TeamType teamType)
        {
            switch (teamType)
            {
                case CALRALIO.Types.TeamType.TEAM_1:
                    return team2;
                case CALRALIO.Types.TeamType.TEAM_2:
                    return team1;
            }

            return new List<ITeam>();
        }
    }
}
