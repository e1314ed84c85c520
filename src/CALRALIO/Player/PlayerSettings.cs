/*
 * Inspector-tuned player values for movement, aiming, target search, health and modifiers. In
 * Awake the component publishes itself to ObjectReferences.playerSettings. Read-only getters
 * expose the values and serve as the implementation of the move and sight settings interfaces.
 * None of the getters change state, so they can be called in any order once the component exists.
 */
using UnityEngine;

namespace CALRALIO.Player
{	
    public class PlayerSettings : MonoBehaviour, CALRALIO.Interfaces.IHumanoidMoveSettings, CALRALIO.Interfaces.IHumanoidSightSettings
    {
		[Tooltip("Включён ли буллет менеджер.")]
		public bool enableBulletManager;

        [Tooltip("Дебаг поиска цели.")]
        public bool thcDebug;

        public Transform thcDebugPoint;

        public PlayerWeaponComponent weaponComponent;

        /// <summary>
        /// Field initializers only supply defaults for new components; values saved in the scene or
        /// prefab override them.
        /// </summary>
        public float rotateSpeed = 7f;

        public float blendSpeed = 10f;

        public float maxAngle = 90f;

        public float moveSpeed = 1.5f;

        [Tooltip("Прицел.")]
        public Transform sight;

        [Tooltip("Сколько жизней при старте игры.")]
        public int healthOnStart = 100;

        [Tooltip("Максимальное количество модификатор.")]
        public int maxModifyersCount = 3;

        [Tooltip("(f) Скорость отклонения прицела.")]
        public float sightDeviationSpeed = 0.04f;

        [Tooltip("(f) Величина отклонения прицела.")]
        public float sightDeviationRange = 1.0f;

        /// <summary>
        /// With the default of 500 ms, the check runs twice per second.
        /// </summary>
        [Tooltip("(Ms) Как часто производить проверку.")] 
        public int targetCheckSpeedInMs = 500;

        [Tooltip("Максимально расстояние до цели.")]
        public int targetMaxDist = 40;

        [Tooltip("Максимальнй угол между вами и целью.")]
        public int targetAngleDethZone = 65;

        [Tooltip("На какой высоте глаза.")]
        public float thcSightHeight = 1.45f;

        /// <summary>
        /// With the defaults, 15 steps of 2.5 span 37.5 units, a little under targetMaxDist of 40.
        /// </summary>
        [Tooltip("Длина шага между проверками. thc - Terrain Height Check.")]
        public float thcStepLength = 2.5f;

        [Tooltip("Если цель окажется слишком далеко, сколько максимум шагов разрешено.")]
        public int thcMaxStepCount = 15;

        /// <summary>
        /// Has no initializer, so it is 0 unless set in the inspector.
        /// </summary>
        public float rootMotionWeight;

        /*==========================================================*/

        void Awake()
        {
            // A later Awake on another instance replaces this reference.
            CALRALIO.Core.ObjectReferences.playerSettings = this;
        }

        /*==========================================================*/

        public PlayerWeaponComponent GetWeaponComponent()
        {
            return weaponComponent;
        }

        public Transform GetSight()
        {
            return sight;
        }

        public float GetSightDeviationSpeed()
        {
            return sightDeviationSpeed;
        }

        public float GetSightDeviationRange()
        {
            return sightDeviationRange;
        }

        public float GetRotateSpeed()
        {
            return rotateSpeed;
        }

        public float GetBlendSpeed()
        {
            return blendSpeed;
        }

        public float GetMaxAngle()
        {
            return maxAngle;
        }

        public float GetMoveSpeed()
        {
            return moveSpeed;
        }

        public float GetRootMotionWeight()
        {
            return rootMotionWeight;
        }

        public int GetTargetCheckSpeedInMs()
        {
            return targetCheckSpeedInMs;
        }

        public int GetTargetMaxDist()
        {
            return targetMaxDist;
        }

        public int GetTargetAngleDethZone()
        {
            return targetAngleDethZone;
        }

        public float GetThcSightHeight()
        {
            return thcSightHeight;
        }

        public float GetThcStepLength()
        {
            return thcStepLength;
        }

        public int GetThcMaxStepCount()
        {
            return thcMaxStepCount;
        }

        public int GetMaxModifyersCount()
        {
            return maxModifyersCount;
        }

        public bool GetThcDebug()
        {
            return thcDebug;
        }

        /// <summary>
        /// Returns the enableBulletManager flag unchanged.
        /// </summary>
        public bool IfEnableBulletManager()
        {
            return enableBulletManager;
        }

        public Transform GetThcDebugPoint()
        {
            return thcDebugPoint;
        }

        public int GetHealthOnStart()
        {
            return healthOnStart;
        }
    }
}
