/*
 * Extends IGameObject so that an object also reports its TeamType.
 */
using UnityEngine;

namespace CALRALIO.Interfaces
{
    public interface ITeam : IGameObject
    {
        CALRALIO.Types.TeamType GetTeamType();
    }
}
