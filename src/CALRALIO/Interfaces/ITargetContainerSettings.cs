/*
 * Gives access to humanoids by team number: the opposing and allied lists for a team, and the
 * closest target for a given humanoid.
 */
using UnityEngine;
using System.Collections.Generic;
using CALRALIO.Humanoid;

namespace CALRALIO.Interfaces
{
    public interface ITargetContainerSettings
    {
        List<HumanoidController> GetOppositeTeamList(int team);

        List<HumanoidController> GetAlliesTeamList(int team);

        HumanoidController FindClosestTarget(HumanoidController humanoid);
    }
}
