/*
 * Supplies a humanoid's sight tuning: a target check interval in milliseconds, target distance and
 * angle values, and the Thc sight height, step length, step count and debug options.
 */
using UnityEngine;

namespace CALRALIO.Interfaces
{
    public interface IHumanoidSightSettings
    {
        int GetTargetCheckSpeedInMs();

        int GetTargetMaxDist();

        int GetTargetAngleDethZone();

        float GetThcSightHeight();

        float GetThcStepLength();

        int GetThcMaxStepCount();

        bool GetThcDebug();

        Transform GetThcDebugPoint();
    }
}
