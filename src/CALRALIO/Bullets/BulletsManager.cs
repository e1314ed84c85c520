/*
 * Creates, configures and retires battle projectiles. Awake registers this instance in
 * ObjectReferences and builds pool containers for each projectile kind and each explosion effect;
 * their factories instantiate prefabs from the common settings under one shared parent.
 * CreateBullet and CreateFallBullet take a projectile from the matching container, fill it from
 * the per-type settings read in Start, activate it and add it to the manager settings' controller
 * list. When a projectile signals its destruction, the listener removes it from that list, raises
 * this class's destroy event and spawns the matching explosion, sometimes with a sound. Pause,
 * Resume and DeactivateAll walk that same list.
 */
using System.Collections.Generic;
using CALRALIO.Core;
using CALRALIO.Core.PoolManager;
using CALRALIO.Humanoid;
using CALRALIO.MainMenuScene;
using BulletTypes = CALRALIO.Types.BulletTypes;
using UnityEngine;

namespace CALRALIO.Bullets
{
    public class BulletsManager : MonoBehaviour
    {
        /// <summary>
        /// These are the signatures for the public events below; subscribers receive the projectile
        /// that triggered the event.
        /// </summary>
        public delegate void BulletAction(BulletController bulletController);
        public delegate void MainBulletAction(MainBullet bulletController);

        /// <summary>
        /// Raised from AddBullet, which only the projectile factories call, so it fires when a
        /// projectile object is instantiated rather than each time one is fired.
        /// </summary>
        public event BulletAction OnBulletCreateAction;
        /// <summary>
        /// Raised from ListenerBulletDestroyAction after the projectile has already been removed
        /// from the controller list.
        /// </summary>
        public event BulletAction OnBulletDestroyAction;
        /// <summary>
        /// Relays the move-vector event of fire projectiles only, because AddBullet subscribes to
        /// no other type.
        /// </summary>
        public event MainBulletAction OnMainBulletMoveVectorChangeAction;

        /// <summary>
        /// Both settings references are copied from ObjectReferences in Start, so they stay null
        /// until Start has run. bulletsManagerSettings holds the list of live controllers that
        /// Pause, Resume and DeactivateAll iterate.
        /// </summary>
        private Settings.BulletsSettings bulletsSettings;
        private BulletsManagerSettings bulletsManagerSettings;
        /// <summary>
        /// Every factory below passes this transform as the parent argument when it instantiates a
        /// prefab.
        /// </summary>
        private Transform bulletsContainer;
        /// <summary>
        /// One counter is shared across all projectile kinds, so each instantiated projectile gets
        /// a unique name suffix, whatever its kind.
        /// </summary>
        private int bulletsIncrementer;

        /// <summary>
        /// Each main projectile type has one container, paired with the container for its explosion
        /// effect.
        /// </summary>
        private PoolContainer<MainBulletFire> mainBulletFirePoolContainer;
        private PoolContainer<BulletAnimationDeactivateByTime> mainBulletFireExplosePoolContainer;
        private PoolContainer<MainBulletIce> mainBulletIcePoolContainer;
        private PoolContainer<BulletAnimationDeactivateByTime> mainBulletIceExplosePoolContainer;
        private PoolContainer<MainBulletPoison> mainBulletPoisonPoolContainer;
        private PoolContainer<BulletAnimationDeactivateByTime> mainBulletPoisonExplosePoolContainer;

        /// <summary>
        /// Each fall projectile type has one container, paired with the container for the
        /// ground-explosion effect spawned when it is destroyed.
        /// </summary>
        private PoolContainer<FallBulletFire> fallBulletFirePoolContainer;
        private PoolContainer<BulletAnimationDeactivateByTime> fallBulletFireGroundExplosePoolContainer;
        private PoolContainer<FallBulletIce> fallBulletIcePoolContainer;
        private PoolContainer<BulletAnimationDeactivateByTime> fallBulletIceGroundExplosePoolContainer;
        private PoolContainer<FallBulletPoison> fallBulletPoisonPoolContainer;
        private PoolContainer<BulletAnimationDeactivateByTime> fallBulletPoisonGroundExplosePoolContainer;
        private PoolContainer<FallBulletHeal> fallBulletHealPoolContainer;
        private PoolContainer<BulletAnimationDeactivateByTime> fallBulletHealGroundExplosePoolContainer;
        private void Awake()
        {
            
            // Registered in Awake, which Unity runs before Start for scene objects loaded
            // together, so those objects can read ObjectReferences.bulletsManager from their
            // Start.
            ObjectReferences.bulletsManager = this;
            // A new empty GameObject is created here to act as the common parent of all
            // projectiles and effects.
            bulletsContainer = new GameObject() { name = "BulletsContainer" }.transform;

            // Each factory reads its prefab from ObjectReferences.commonSettings when the factory
            // runs, not during Awake. commonSettings therefore only has to be set by the time the
            // first object of that kind is requested. Projectile factories call AddBullet, while
            // the effect factories below do not.
            mainBulletFirePoolContainer = new PoolContainer<MainBulletFire>().SetCreateObjectFunction(() =>
            {
                Transform newBullet = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetFireBallPrefab(), bulletsContainer, Vector3.zero);
                MainBulletFire bulletController = newBullet.gameObject.GetComponent<MainBulletFire>();
                // The name prefix differs per kind, and AddBullet appends the shared counter to
                // it.
                AddBullet(bulletController, "FireBullet");
                return bulletController;
            });

            mainBulletIcePoolContainer = new PoolContainer<MainBulletIce>().SetCreateObjectFunction(() =>
            {
                Transform newBullet = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetIceBallPrefab(), bulletsContainer, Vector3.zero);
                MainBulletIce bulletController = newBullet.gameObject.GetComponent<MainBulletIce>();
                AddBullet(bulletController, "IceBullet");
                return bulletController;
            });
            mainBulletPoisonPoolContainer = new PoolContainer<MainBulletPoison>().SetCreateObjectFunction(() =>
            {
                Transform newBullet = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetPoisonBallPrefab(), bulletsContainer, Vector3.zero);
                MainBulletPoison bulletController = newBullet.gameObject.GetComponent<MainBulletPoison>();
                AddBullet(bulletController, "PoisonBullet");
                return bulletController;
            });

            fallBulletFirePoolContainer = new PoolContainer<FallBulletFire>().SetCreateObjectFunction(() =>
            {
                Transform newBullet = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetFireBallFallPrefab(), bulletsContainer, Vector3.zero);
                FallBulletFire bulletController = newBullet.gameObject.GetComponent<FallBulletFire>();
                AddBullet(bulletController, "FireFallBullet");
                return bulletController;
            });

            fallBulletIcePoolContainer = new PoolContainer<FallBulletIce>().SetCreateObjectFunction(() =>
            {
                Transform newBullet = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetIceBallFallPrefab(), bulletsContainer, Vector3.zero);
                FallBulletIce bulletController = newBullet.gameObject.GetComponent<FallBulletIce>();
                AddBullet(bulletController, "IceFallBullet");
                return bulletController;
            });


            fallBulletPoisonPoolContainer = new PoolContainer<FallBulletPoison>().SetCreateObjectFunction(() =>
            {
                Transform newBullet = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetPoisonBallFallPrefab(), bulletsContainer, Vector3.zero);
                FallBulletPoison bulletController = newBullet.gameObject.GetComponent<FallBulletPoison>();
                AddBullet(bulletController, "PoisonFallBullet");
                return bulletController;
            });

            fallBulletHealPoolContainer = new PoolContainer<FallBulletHeal>().SetCreateObjectFunction(() =>
            {
                Transform newBullet = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetHealBallFallPrefab(), bulletsContainer, Vector3.zero);
                FallBulletHeal bulletController = newBullet.gameObject.GetComponent<FallBulletHeal>();
                AddBullet(bulletController, "HealFallBullet");
                return bulletController;
            });

            // Effect factories only instantiate the prefab and fetch its
            // BulletAnimationDeactivateByTime component. They get no name, no destroy listener and
            // no create event, and they are never added to the controller list.
            fallBulletFireGroundExplosePoolContainer = new PoolContainer<BulletAnimationDeactivateByTime>().SetCreateObjectFunction(() =>
            {
                Transform newBullet = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetFireBallGroundExplosePrefab(), bulletsContainer, Vector3.zero);
                BulletAnimationDeactivateByTime bulletController = newBullet.GetComponent<BulletAnimationDeactivateByTime>();
                return bulletController;
            });

            fallBulletIceGroundExplosePoolContainer = new PoolContainer<BulletAnimationDeactivateByTime>().SetCreateObjectFunction(() =>
            {
                Transform newBullet = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetIceBallGroundExplosePrefab(), bulletsContainer, Vector3.zero);
                BulletAnimationDeactivateByTime bulletController = newBullet.GetComponent<BulletAnimationDeactivateByTime>();
                return bulletController;
            });

            fallBulletPoisonGroundExplosePoolContainer = new PoolContainer<BulletAnimationDeactivateByTime>().SetCreateObjectFunction(() =>
            {
                Transform newBullet = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetPoisonBallGroundExplosePrefab(), bulletsContainer, Vector3.zero);
                BulletAnimationDeactivateByTime bulletController = newBullet.GetComponent<BulletAnimationDeactivateByTime>();
                return bulletController;
            });

            fallBulletHealGroundExplosePoolContainer = new PoolContainer<BulletAnimationDeactivateByTime>().SetCreateObjectFunction(() =>
            {
                Transform newBullet = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetHealBallGroundExplosePrefab(), bulletsContainer, Vector3.zero);
                BulletAnimationDeactivateByTime bulletController = newBullet.GetComponent<BulletAnimationDeactivateByTime>();
                return bulletController;
            });

            // пулл взрывов
            mainBulletFireExplosePoolContainer = new PoolContainer<BulletAnimationDeactivateByTime>().SetCreateObjectFunction(() =>
            {
                Transform newBullet = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetFireBallExplosePrefab(), bulletsContainer, Vector3.zero);
                BulletAnimationDeactivateByTime bulletController = newBullet.GetComponent<BulletAnimationDeactivateByTime>();
                return bulletController;
            });

            mainBulletIceExplosePoolContainer = new PoolContainer<BulletAnimationDeactivateByTime>().SetCreateObjectFunction(() =>
            {
                Transform newBullet = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetIceBallExplosePrefab(), bulletsContainer, Vector3.zero);
                BulletAnimationDeactivateByTime bulletController = newBullet.GetComponent<BulletAnimationDeactivateByTime>();
                return bulletController;
            });

            mainBulletPoisonExplosePoolContainer = new PoolContainer<BulletAnimationDeactivateByTime>().SetCreateObjectFunction(() =>
            {
                Transform newBullet = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetPoisonBallExplosePrefab(), bulletsContainer, Vector3.zero);
                BulletAnimationDeactivateByTime bulletController = newBullet.GetComponent<BulletAnimationDeactivateByTime>();
                return bulletController;
            });
        }

        private void Start()
        {
            bulletsSettings = ObjectReferences.bulletsSettings;
            bulletsManagerSettings = ObjectReferences.bulletsManagerSettings;
        }
        
        public void Pause()
        {
            List<BulletController> injectors = bulletsManagerSettings.GetBulletControllers();
            foreach (BulletController bulletController in injectors)
            {
                // Only controllers that report themselves active are paused. The same check guards
                // Resume, so an inactive controller is touched by neither method.
                if (bulletController.PoolIfObjectActive())
                {
                    bulletController.Pause();
                }
            }
        }

        public void Resume()
        {
            List<BulletController> injectors = bulletsManagerSettings.GetBulletControllers();
            foreach (BulletController bulletController in injectors)
            {
                if (bulletController.PoolIfObjectActive())
                {
                    bulletController.Resume();
                }
            }
        }

        public void DeactivateAll()
        {
            List<BulletController> bulletControllers = bulletsManagerSettings.GetBulletControllers();
            // Iterates from the end so the loop stays valid if deactivating a controller removes
            // it from this list, as ListenerBulletDestroyAction does through
            // RemoveBulletController.
            for (int i = bulletControllers.Count - 1; i >= 0; i--)
            {
                bulletControllers[i].Deactevate();
            }
        }

        private void AddBullet(BulletController bulletController, string name)
        {
            // The counter is incremented before use, so names start at 1. For example, a first
            // fire projectile becomes FireBullet_1 and an ice projectile instantiated next becomes
            // IceBullet_2.
            bulletsIncrementer++;
            bulletController.name = name + "_" + bulletsIncrementer;
            bulletController.GetTransform().rotation = Quaternion.identity;

            // The destroy listener is attached when the factory instantiates the projectile, not
            // in CreateBullet or CreateFallBullet, so each object gets one subscription.
            bulletController.OnDestroyAction += ListenerBulletDestroyAction;

            // Subscribers see each projectile object once, at instantiation, and before any of its
            // setters have been called.
            if (OnBulletCreateAction != null)
            {
                OnBulletCreateAction(bulletController);
            }

            // Only fire shots forward move-vector changes. The cast relies on every FIRE_BULLET
            // being a MainBullet. Like the destroy listener, this stays across pool reuse.
            if (bulletController.GetBulletType() == BulletTypes.BulletType.FIRE_BULLET)
            {
                ((MainBullet)bulletController).OnMoveVectorChangeAction += ListenerMainBulletMoveVectorChangeAction;
            }
        }

        // вызывается у снаряда
        private void ListenerBulletDestroyAction(BulletController bulletController)
        {
            // Removal comes first, so OnBulletDestroyAction subscribers and the steps below
            // already see the list without this projectile.
            bulletsManagerSettings.RemoveBulletController(bulletController);

            if(OnBulletDestroyAction != null)
            {
                OnBulletDestroyAction(bulletController);
            }

            // By default no sound plays. Only FALL_FIRE_BULLET (volume 0.65) and FALL_HEAL_BULLET
            // (volume 0.5) set a music type; every other type spawns its effect silently.
            float volume = 1f;
            ManagerMusicSettings.MusicType musicType = ManagerMusicSettings.MusicType.NONE;
            // анимация взрыва при смерти ядра
            BulletAnimationDeactivateByTime bulletGroundExplose = null;
            // Each destroyed type maps to its own effect container: main projectiles use the
            // explode effects and fall projectiles use the ground-explode effects.
            switch (bulletController.GetBulletType())
            {
                case BulletTypes.BulletType.FALL_FIRE_BULLET:
                    bulletGroundExplose = fallBulletFireGroundExplosePoolContainer.GetObject();
                    musicType = ManagerMusicSettings.MusicType.Bullet_fall_fire_explosian;
                    volume = 0.65f;
                    break;
                case BulletTypes.BulletType.FALL_ICE_BULLET:
                    bulletGroundExplose = fallBulletIceGroundExplosePoolContainer.GetObject();
                    break;
                case BulletTypes.BulletType.FALL_POISON_BULLET:
                    bulletGroundExplose = fallBulletPoisonGroundExplosePoolContainer.GetObject();
                    break;
                case BulletTypes.BulletType.FALL_HEAL_BULLET:
                    bulletGroundExplose = fallBulletHealGroundExplosePoolContainer.GetObject();
                    musicType = ManagerMusicSettings.MusicType.Bullet_fall_heal_explosian;
                    volume = 0.5f;
                    break;
                case BulletTypes.BulletType.FIRE_BULLET:
                    bulletGroundExplose = mainBulletFireExplosePoolContainer.GetObject();
                    break;
                case BulletTypes.BulletType.ICE_BULLET:
                    bulletGroundExplose = mainBulletIceExplosePoolContainer.GetObject();
                    break;
                case BulletTypes.BulletType.POISON_BULLET:
                    bulletGroundExplose = mainBulletPoisonExplosePoolContainer.GetObject();
                    break;
            }

            // The effect is placed at the projectile's localPosition. Projectiles and effects are
            // all created with bulletsContainer as the parent argument, so both positions refer to
            // the same parent. The projectile's move vector is handed to the effect as well.
            bulletGroundExplose.Activate(bulletController.GetTransform().localPosition, bulletController.GetMoveVector());

            // The clip is attached to the effect object, not to the projectile. For example, a
            // destroyed fall heal projectile plays its clip on the heal ground effect at volume
            // 0.5.
            if (musicType != ManagerMusicSettings.MusicType.NONE)
                GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(bulletGroundExplose.GetGameObject(), musicType, false, volume);
            
        }

        // вызывается у снаряда
        private void ListenerMainBulletMoveVectorChangeAction(MainBullet mainBullet)
        {
            // The event is forwarded only when something has subscribed, and the MainBullet is
            // passed on unchanged.
            if (OnMainBulletMoveVectorChangeAction != null)
            {
                OnMainBulletMoveVectorChangeAction(mainBullet);
            }
        }

        /// <summary>
        /// bulletType must be one of the four FALL_* values, because those are the only cases both
        /// switches handle. strength scales the configured damage and the product is truncated to
        /// an int; for example, damage 30 with strength 0.75 gives 22.5, which becomes 22.
        /// </summary>
        public void CreateFallBullet(HumanoidController owner, int playerTeam, BulletTypes.BulletType bulletType, Vector3 bulletPosition, Vector3 targetPosition, Vector3 bulletVector, float strength)
        {
            FallBullet fallBullet = null;
            switch (bulletType)
            {
                case BulletTypes.BulletType.FALL_FIRE_BULLET:
                    fallBullet = fallBulletFirePoolContainer.GetObject();
                    break;
                case BulletTypes.BulletType.FALL_ICE_BULLET:
                    fallBullet = fallBulletIcePoolContainer.GetObject();
                    break;
                case BulletTypes.BulletType.FALL_POISON_BULLET:
                    fallBullet = fallBulletPoisonPoolContainer.GetObject();
                    break;
                case BulletTypes.BulletType.FALL_HEAL_BULLET:
                    fallBullet = fallBulletHealPoolContainer.GetObject();
                    break;
                default:
                    break;
            }

            float moveSpeed = 0;
            int damage = 0;
            float lifeTime = 0;
            int sqrRadius = 0;
            // Speed, damage, lifetime and squared radius all come from the fall settings entry
            // that matches the type; a value a case does not set keeps its zero default.
            switch (bulletType)
            {
                case BulletTypes.BulletType.FALL_FIRE_BULLET:
                    moveSpeed = bulletsSettings.GetFireBallFall().GetMoveSpeed();
                    damage = bulletsSettings.GetFireBallFall().GetDamage();
                    lifeTime = bulletsSettings.GetFireBallFall().GetLifeTime();
                    sqrRadius = bulletsSettings.GetFireBallFall().GetSqrRadius();
                    break;
                case BulletTypes.BulletType.FALL_ICE_BULLET:
                    moveSpeed = bulletsSettings.GetIceBallFall().GetMoveSpeed();
                    damage = bulletsSettings.GetIceBallFall().GetDamage();
                    lifeTime = bulletsSettings.GetIceBallFall().GetLifeTime();
                    sqrRadius = bulletsSettings.GetIceBallFall().GetSqrRadius();
                    break;
                case BulletTypes.BulletType.FALL_POISON_BULLET:
                    moveSpeed = bulletsSettings.GetPoisonBallFall().GetMoveSpeed();
                    damage = bulletsSettings.GetPoisonBallFall().GetDamage();
                    lifeTime = bulletsSettings.GetPoisonBallFall().GetLifeTime();
                    sqrRadius = bulletsSettings.GetPoisonBallFall().GetSqrRadius();
                    break;
                case BulletTypes.BulletType.FALL_HEAL_BULLET:
                    moveSpeed = bulletsSettings.GetHealBallFall().GetMoveSpeed();
                    damage = bulletsSettings.GetHealBallFall().GetDamage();
                    lifeTime = bulletsSettings.GetHealBallFall().GetLifeTime();
                    sqrRadius = bulletsSettings.GetHealBallFall().GetSqrRadius();
                    break;
            }

            // The start position goes to SetTargetPosition together with the target position, and
            // it is passed to Activate below as well.
            fallBullet.SetTargetPosition(targetPosition, bulletPosition)
                    .SetSqrRadius(sqrRadius)
                    .SetMoveSpeed(moveSpeed)
                    .SetDamage((int)(damage * strength))
                    .SetMoveVector(bulletVector)
                    .SetOwner(owner)
                    .SetLifeTime(lifeTime)
                    .SetPlayerTeam(playerTeam);

            // The projectile is activated before it is added to the controller list, so Pause,
            // Resume and DeactivateAll reach it only after this call.
            fallBullet.Activate(bulletPosition);

            bulletsManagerSettings.AddBulletController(fallBullet);
        }

        /// <summary>
        /// bulletType must be FIRE_BULLET, ICE_BULLET or POISON_BULLET. owner is passed to both
        /// ShotBy and SetOwner, and target goes to SetTarget. Damage is scaled by strength and
        /// truncated as in CreateFallBullet; for example, 12 with strength 1.5 gives 18.
        /// </summary>
        public void CreateBullet(HumanoidController owner, BulletTypes.BulletType bulletType, HumanoidController target, Vector3 bulletPosition, Vector3 bulletVector, float strength)
        {
            MainBullet mainBullet = null;
            switch (bulletType)
            {
                case BulletTypes.BulletType.FIRE_BULLET:
                    mainBullet = mainBulletFirePoolContainer.GetObject();
                    break;
                case BulletTypes.BulletType.ICE_BULLET:
                    mainBullet = mainBulletIcePoolContainer.GetObject();
                    break;
                case BulletTypes.BulletType.POISON_BULLET:
                    mainBullet = mainBulletPoisonPoolContainer.GetObject();
                    break;
                default:
                    break;
            }
            ManagerMusicSettings.MusicType musicType = ManagerMusicSettings.MusicType.NONE;
            float moveSpeed = 0; int damage = 0; float lifeTime = 0; float changeTrajectoryDelay = 0;
            // Main projectiles read a change-trajectory delay from their settings entry in place
            // of the squared radius that fall projectiles use.
            switch (bulletType)
            {
                case BulletTypes.BulletType.FIRE_BULLET:
                    moveSpeed = bulletsSettings.GetFireBall().GetMoveSpeed();
                    damage = bulletsSettings.GetFireBall().GetDamage();
                    lifeTime = bulletsSettings.GetFireBall().GetLifeTime();
                    changeTrajectoryDelay = bulletsSettings.GetFireBall().GetChangeTrajectoryDelay();
                    break;
                case BulletTypes.BulletType.ICE_BULLET:
                    moveSpeed = bulletsSettings.GetIceBall().GetMoveSpeed();
                    damage = bulletsSettings.GetIceBall().GetDamage();
                    lifeTime = bulletsSettings.GetIceBall().GetLifeTime();
                    changeTrajectoryDelay = bulletsSettings.GetIceBall().GetChangeTrajectoryDelay();
                    break;
                case BulletTypes.BulletType.POISON_BULLET:
                    moveSpeed = bulletsSettings.GetPoisonBall().GetMoveSpeed();
                    damage = bulletsSettings.GetPoisonBall().GetDamage();
                    lifeTime = bulletsSettings.GetPoisonBall().GetLifeTime();
                    changeTrajectoryDelay = bulletsSettings.GetPoisonBall().GetChangeTrajectoryDelay();
                    break;
            }

            mainBullet.SetChangeTrajectoryDelay(changeTrajectoryDelay)
                    .ShotBy(owner)
                    .SetOwner(owner)
                    .SetMoveSpeed(moveSpeed)
                    .SetDamage((int)(damage * strength))
                    .SetMoveVector(bulletVector)
                    .SetTarget(target)
                    .SetLifeTime(lifeTime);

            // The projectile is activated at bulletPosition before it is registered in the
            // controller list, the same order CreateFallBullet uses.
            mainBullet.Activate(bulletPosition);

            if(musicType != ManagerMusicSettings.MusicType.NONE)            
                GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(mainBullet.GetGameObject(), musicType, false, 1f);
            bulletsManagerSettings.AddBulletController(mainBullet);
        }
    }
}
