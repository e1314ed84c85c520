using CALRALIO.Core;
using CALRALIO.Interfaces;
using UnityEngine;

namespace CALRALIO.Bot
{
    /// <summary>
    /// One shared settings object for all bots. Every getter returns the live field value, so
    /// Inspector edits made during play reach callers on their next read.
    /// </summary>
    public class BotSettings : MonoBehaviour, IHumanoidMoveSettings, IHumanoidSightSettings
	{
		public float rotateSpeed = 7f;
        public float blendSpeed = 10f;
        public float maxAngle = 90;
        public float moveSpeed = 1.5f;
        public float rootMotionWeight = 0f;
        /// <summary>
        /// Сколько жизней при старте игры.
        /// </summary>
        [Tooltip("Сколько жизней при старте игры.")]
        public int healthOnStart = 100;
        /// <summary>
        /// Максимальное количество модификатор.
        /// </summary>
        [Tooltip("Максимальное количество модификатор.")]
        public int maxModifyersCount = 3;
        /// <summary>
        /// 2D полоса жизней.
        /// </summary>
        [Tooltip("2D полоса жизней.")]
        public Transform uiInfoContainer;

        /// <summary>
        /// (Ms) Как часто производить проверку.
        /// </summary>
        [Tooltip("(Ms) Как часто производить проверку.")]
        public int targetCheckSpeedInMs = 500;
        /// <summary>
        /// Максимально расстояние до цели.
        /// </summary>
        [Tooltip("Максимально расстояние до цели.")]
        public int targetMaxDist = 40;
        /// <summary>
        /// Максимальнй угол между вами и целью.
        /// </summary>
        [Tooltip("Максимальнй угол между вами и целью.")]
        public int targetAngleDethZone = 65;

        /// <summary>
        /// На какой высоте глаза.
        /// </summary>
        [Tooltip("На какой высоте глаза.")]
        public float thcSightHeight = 1.45f;
        /// <summary>
        /// Длина шага между проверками. thc - Terrain Height Check.
        /// </summary>
        [Tooltip("Длина шага между проверками. thc - Terrain Height Check.")]
        public float thcStepLength = 2.5f;
        /// <summary>
        /// Если цель окажется слишком далеко, сколько максимум шагов разрешено.
        /// </summary>
        [Tooltip("Если цель окажется слишком далеко, сколько максимум шагов разрешено.")]
        public int thcMaxStepCount = 15;
        /// <summary>
        /// Дебаг поиска цели.
        /// </summary>
        [Tooltip("Дебаг поиска цели.")]
        public bool thcDebug = false;
        public Transform thcDebugPoint;

        /// <summary>
        /// Awake runs before any Start, so other scripts can read ObjectReferences.botSettings from
        /// Start onward. If several BotSettings are active, the last one to wake replaces the
        /// others.
        /// </summary>
        void Awake()
        {
            ObjectReferences.botSettings = this;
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

        /// <summary>
        /// The default 500 ms gives two target checks per second.
        /// </summary>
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

		/// <summary>
		/// The longest line-of-sight walk is thcStepLength × thcMaxStepCount. With the defaults, 15
		/// steps of 2.5 span 37.5 units.
		/// </summary>
		public int GetThcMaxStepCount()
		{
			return thcMaxStepCount;
		}

		public bool GetThcDebug()
		{
			return thcDebug;
		}

		/// <summary>
		/// Returns null when no debug point is assigned.
		/// </summary>
		public Transform GetThcDebugPoint()
		{
			return thcDebugPoint;
		}
        
        public int GetHealthOnStart()
        {
            return healthOnStart;
        }

        public int GetMaxModifyersCount()
        {
            return maxModifyersCount;
        }

        /// <summary>
        /// Returns null when no container is assigned.
        /// </summary>
        public Transform GetUiInfoContainer()
        {
            return uiInfoContainer;
        }
    }
}
