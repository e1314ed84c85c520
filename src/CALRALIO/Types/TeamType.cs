/*
 * Names the two teams TEAM_1 and TEAM_2; ITeam returns this type.
 */
using UnityEngine;

namespace CALRALIO.Types
{
    public enum TeamType
    {
        TEAM_1, TEAM_2
    }
}
