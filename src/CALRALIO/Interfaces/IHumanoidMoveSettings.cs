/*
 * Exposes a humanoid's movement tuning as float getters: rotation, blend and move speeds, maximum
 * angle and root motion weight.
 */
using UnityEngine;

namespace CALRALIO.Interfaces
{
    public interface IHumanoidMoveSettings
    {
        float GetRotateSpeed();

        float GetBlendSpeed();

        float GetMaxAngle();

        float GetMoveSpeed();

        float GetRootMotionWeight();
    }
}
