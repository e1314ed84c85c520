using UnityEngine;

namespace CALRALIO.Bullets.Settings
{
    /// <summary>
    /// Speed, damage and lifetime of every shot kind, read by BulletsManager for each new shot.
    /// It registers itself globally in Awake.
    /// </summary>
    public class BulletsSettings : MonoBehaviour
    {
        [SerializeField] private BulletSettings fireBall = new BulletSettings { moveSpeed = 10f, damage = 10, lifeTime = 3f, changeTrajectoryDelay = 0.5f };
        [SerializeField] private BulletSettings iceBall = new BulletSettings { moveSpeed = 10f, damage = 8, lifeTime = 3f, changeTrajectoryDelay = 0.5f };
        [SerializeField] private BulletSettings poisonBall = new BulletSettings { moveSpeed = 10f, damage = 8, lifeTime = 3f, changeTrajectoryDelay = 0.5f };

        [SerializeField] private FallBulletSettings fireBallFall = new FallBulletSettings { moveSpeed = 20f, damage = 100, lifeTime = 5f, sqrRadius = 25 };
        [SerializeField] private FallBulletSettings iceBallFall = new FallBulletSettings { moveSpeed = 20f, damage = 60, lifeTime = 5f, sqrRadius = 25 };
        [SerializeField] private FallBulletSettings poisonBallFall = new FallBulletSettings { moveSpeed = 20f, damage = 60, lifeTime = 5f, sqrRadius = 25 };
        [SerializeField] private FallBulletSettings healBallFall = new FallBulletSettings { moveSpeed = 20f, damage = 100, lifeTime = 5f, sqrRadius = 25 };

        /*==========================================================*/

        void Awake()
        {
            CALRALIO.Core.ObjectReferences.bulletsSettings = this;
        }

        /*==========================================================*/

        public BulletSettings GetFireBall()
        {
            return fireBall;
        }

        public BulletSettings GetIceBall()
        {
            return iceBall;
        }

        public BulletSettings GetPoisonBall()
        {
            return poisonBall;
        }

        public FallBulletSettings GetFireBallFall()
        {
            return fireBallFall;
        }

        public FallBulletSettings GetIceBallFall()
        {
            return iceBallFall;
        }

        public FallBulletSettings GetPoisonBallFall()
        {
            return poisonBallFall;
        }

        public FallBulletSettings GetHealBallFall()
        {
            return healBallFall;
        }
    }

    /// <summary>
    /// What every shot kind has: its speed, the damage (or heal) it does and how long it lasts.
    /// </summary>
    [System.Serializable]
    public abstract class BulletSettingsBase
    {
        public float moveSpeed;
        public int damage;
        public float lifeTime;

        public float GetMoveSpeed()
        {
            return moveSpeed;
        }

        public int GetDamage()
        {
            return damage;
        }

        public float GetLifeTime()
        {
            return lifeTime;
        }
    }

    /// <summary>
    /// A main (aimed) shot. The trajectory delay is the time between its course corrections.
    /// </summary>
    [System.Serializable]
    public class BulletSettings : BulletSettingsBase
    {
        public float changeTrajectoryDelay;

        public float GetChangeTrajectoryDelay()
        {
            return changeTrajectoryDelay;
        }
    }

    /// <summary>
    /// A falling (area) shot. The radius is squared, as FallBullet compares it with sqrMagnitude:
    /// 25 covers 5 units.
    /// </summary>
    [System.Serializable]
    public class FallBulletSettings : BulletSettingsBase
    {
        public int sqrRadius;

        public int GetSqrRadius()
        {
            return sqrRadius;
        }
    }
}
