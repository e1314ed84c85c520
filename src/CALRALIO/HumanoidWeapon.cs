/*
 * Abstract spell-casting component. Start creates the shot cooldown timer and a SpellContainer,
 * subscribes to its events and then calls StartInherit. FixedUpdate, skipped while paused, plays a
 * delayed launch sound and ticks the container. UseSpell checks cooldown, stock and target,
 * records the spell, starts the cooldown, takes one charge and asks the subclass to play the cast
 * animation. Force push acts at once, while the other spells take effect when the animation calls
 * ListenerAnimationShotEvent, which heals the ally target or spawns a bullet at the enemy target.
 */
using System.Collections.Generic;
using CALRALIO.Bullets;
using UnityEngine;
using CALRALIO.Types;
using CALRALIO.Core;
using CALRALIO.MainMenuScene;
using CALRALIO.Types.SpellTypes;
using CALRALIO.Types.BulletTypes;
using CALRALIO.Types.GameObjectTypes;

namespace CALRALIO
{
	namespace Humanoid
	{
		public abstract class HumanoidWeapon : MonoBehaviour
		{
			private HumanoidController humanoidController;
			private Animator hashAnimator;
			protected SpellContainer spellContainer;
			private SpellType selectedSpell;
			private float sightHeight;
			protected CALRALIO_Timer shotTimer;
			private CALRALIO_Timer playsoundTimer;
			protected double shotDelay;
			private Transform hashTransform;

			private void Start ()
			{
				shotTimer = new CALRALIO_Timer();
				sightHeight = 0.75f;
				spellContainer = new SpellContainer();
				spellContainer.OnAutoGenerateSpellUpdate += ListenerAutoGenerateSpellUpdate;
				spellContainer.OnAddContainerSpellAction += ListenerAddContainerSpellAction;
				spellContainer.OnRemoveContainerSpellAction += ListenerRemoveContainerSpellAction;
				StartInherit();
			}

			private void FixedUpdate ()
			{
				if (GetHumanoidController().IfPaused () ) {
					return;
				}
				// ShotDefaultSpell arms this timer with 0.1 s. Clearing it before playing makes
				// the sound play once per bullet.
				if (playsoundTimer != null && playsoundTimer.IfReady()) {
					playsoundTimer = null;
					GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(GetHumanoidController().GetGameObject(), ManagerMusicSettings.MusicType.Bullet_fire_launch, false, 0.85f);
				}
				// The container is ticked at the physics rate and not at all while paused.
				spellContainer.Update();
				FixedUpdateInherit();
			}

			protected abstract void StartInherit();

			protected virtual void FixedUpdateInherit() { }

			/// <summary>
			/// The timer and container are created in Start, so Pause or Resume before Start does
			/// nothing.
			/// </summary>
			public void Pause ()
			{
				if (shotTimer != null) {
					shotTimer.Pause();
				}
				if (spellContainer != null) {
					spellContainer.Pause();
				}
			}

			public void Resume ()
			{
				if (shotTimer != null) {
					shotTimer.Resume();
				}
				if (spellContainer != null) {
					spellContainer.Resume();
				}
			}

			public void IncreasePrepareSpeed (float percent)
			{
				if (spellContainer != null) {
					spellContainer.IncreasePrepareSpeed(percent);
				}
			}

			public void NormalizePrepareSpeed ()
			{
				if (spellContainer != null) {
					spellContainer.NormalizePrepareSpeed();
				}
			}

			/// <summary>
			/// Uses spellContainer without a null check, so it requires Start to have run.
			/// </summary>
			public bool IfHasBullet (SpellType spellType)
			{
				return spellContainer.IfHasSpells(spellType);
			}

			/// <summary>
			/// Returns this so several AddSpellToContainer calls can be chained.
			/// </summary>
			public HumanoidWeapon AddSpellToContainer(SpellType spellType, int count)
			{
				spellContainer.AddSpell(spellType, count);
				return this;
			}

			protected HumanoidWeapon RemoveSpellFromContainer(SpellType spellType)
			{
				// Each accepted cast consumes exactly one charge.
				spellContainer.RemoveSpell(spellType, 1);
				return this;
			}

			/// <summary>
			/// Fires whatever spell the last accepted UseSpell stored. selectedSpell keeps that
			/// value until another cast is accepted.
			/// </summary>
			public void ListenerAnimationShotEvent()
			{
				ShotDefaultSpell (selectedSpell);
				ListenerAnimationShotEventInherit(selectedSpell);
			}

			private void ListenerAutoGenerateSpellUpdate(SpellType spellType, float percent)
			{
			}

			private void ListenerAddContainerSpellAction(SpellType spellType)
			{
			}

			private void ListenerRemoveContainerSpellAction(SpellType spellType)
			{
			}

			protected Transform GetTransform ()
			{
				return this.hashTransform ?? (this.hashTransform = this.transform);
			}

			protected HumanoidController GetHumanoidController()
			{
				return humanoidController ?? (humanoidController = GetComponent<HumanoidController>());
			}

			protected Animator GetAnimator()
			{
				return hashAnimator ?? (hashAnimator = GetComponent<Animator>());
			}

			public void UseSpell(SpellType spellType)
			{
				// selectedSpell is set only when a cast is accepted, so the next shot event fires
				// the spell that was paid for.
				switch(spellType)
				{
				// The push is applied here immediately. ShotDefaultSpell returns early for
				// FORCE_PUSH, so the later shot event adds no second push.
				case SpellType.FORCE_PUSH:
					if (IfCanShot (spellType) ) 
					{
						selectedSpell = spellType;
						shotTimer.Wait(shotDelay);
						RemoveSpellFromContainer (selectedSpell);
						ActivateShotAnimationInherit(spellType);
						ShotPushSpell ();
					}
					break;
				case SpellType.FIRE_BULLET:
				case SpellType.ICE_BULLET:
				case SpellType.POISON_BULLET:
				case SpellType.HEAL_WIND:
					if (IfCanShot (spellType) ) 
					{
						selectedSpell = spellType;
						shotTimer.Wait(shotDelay);
						RemoveSpellFromContainer (selectedSpell);
						ActivateShotAnimationInherit(spellType);
					}
					break;
				}
			}

			/// <summary>
			/// Cooldown and stock are checked first. After that, force push needs no target, heal
			/// wind needs an ally target, and the bullet spells need an enemy target.
			/// </summary>
			private bool IfCanShot (SpellType spellType)
			{
				if (!shotTimer.IfReady() || !IfHasBullet (spellType)) {
					return false;
				}
				if(spellType == SpellType.FORCE_PUSH)
				{
					return true;
				}
				if (spellType == SpellType.HEAL_WIND) 
				{
					return GetHumanoidController().IfHasAllyTarget();
				}
				return GetHumanoidController().IfHasTarget();
			}

			private void ShotDefaultSpell(SpellType spellType)
			{
				if(spellType == SpellType.FORCE_PUSH)
				{
					return;
				}
				if (spellType == SpellType.HEAL_WIND) 
				{
					// The ally target is checked again because it may have been lost between the
					// cast and the animation event.
					if (GetHumanoidController().IfHasAllyTarget()) {
						GetHumanoidController().GetTargetAlly().AddHealth(40, true);
					}
				}
				else if (CALRALIO_Helper.InArray (spellType, SpellType.FIRE_BULLET, SpellType.ICE_BULLET, SpellType.POISON_BULLET) && GetHumanoidController().IfHasTarget()) 
				{
					// The spawn point starts sightHeight (0.75) above the controller's position.
					Vector3 humanoidPos = GetHumanoidController().GetPosition ().ModifyAddValues(y: sightHeight);
					BulletType bulletType = BulletType.NONE;
					switch (spellType) 
					{
					case SpellType.FIRE_BULLET:
						bulletType = BulletType.FIRE_BULLET;
						break;
					case SpellType.ICE_BULLET:
						bulletType = BulletType.ICE_BULLET;
						break;
					case SpellType.POISON_BULLET:
						bulletType = BulletType.POISON_BULLET;
						break;
					}
					if (bulletType != BulletType.NONE) {
						// Robots are lowered by a further 0.9, putting their spawn point at 0.75 -
						// 0.9 = -0.15 relative to the controller's position.
						if (GetHumanoidController ().GetGameObjectType () == GameObjectType.ROBOT) 
						{
							humanoidPos = humanoidPos.ModifyAddValues(y: -0.9f);
						}
						// The aim direction has its vertical component replaced by zero, so the
						// bullet's move vector is level.
						Vector3 moveVector = GetBulletVector (humanoidPos , spellType).ModifyReplaceValues(y: 0); 
						if (GetHumanoidController ().GetGameObjectType () == GameObjectType.PLAYER || GetHumanoidController ().GetGameObjectType () == GameObjectType.GENERAL || GetHumanoidController ().GetGameObjectType () == GameObjectType.SOLDER) 
						{
							// For these three types, the spawn point is pushed half the move
							// vector ahead of the body.
							humanoidPos = humanoidPos.ModifyAddValues(moveVector * 0.5f);
						}
						// A new timer replaces any pending one, so the launch sound follows this
						// bullet by 0.1 s.
						playsoundTimer = new CALRALIO_Timer().Wait(0.1f);
						ObjectReferences.bulletsManager.CreateBullet(GetHumanoidController(), bulletType, GetHumanoidController().GetTarget(), humanoidPos, moveVector, GetHumanoidController().GetStrength());
					}
				}
			}

			/// <summary>
			/// Every other active humanoid within 8 units and less than 86 degrees off the caster's
			/// forward is pushed. The push runs along forward rotated by that angle, negated when
			/// the target lies on the caster's left (local x &lt; 0), so it points roughly from
			/// caster to target.
			/// </summary>
			private void ShotPushSpell()
			{
				List<HumanoidController> controllers = ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();
				foreach(HumanoidController controller in controllers)
				{
					if(controller != GetHumanoidController () ) 
					{
						float distance = Vector3.Distance (GetHumanoidController () .GetPosition (), controller.GetPosition ());
						int pushForce = 500;
						if (distance < 8.0f) 
						{
							float angle = CALRALIO_Helper.GetAngleBetweenTwoObjects (GetHumanoidController ().GetPosition (), GetHumanoidController ().GetTransform ().forward, controller.GetPosition ());
							if (angle < 86) 
							{
								Vector3 pos = GetHumanoidController ().GetTransform ().InverseTransformPoint (controller.GetPosition());
								if (pos.x < 0) 
								{
									angle = -angle;
								}
								// Force is 500, rising inside 1 unit by dividing by distance. For
								// example, a target at 0.5 units gets 1000.
								pushForce = distance < 1.0f ? (int)(pushForce / distance) : pushForce;
								controller.AddForce(GetHumanoidController ().GetTransform ().forward.ModifyAngle (angle, Vector3.up), pushForce);
							
							}
						}
					}
				}

				// Bullets in the same 8-unit cone are redirected along the same signed direction
				// and lose their target and owner.
				List<BulletController> bulletControllerList = ObjectReferences.bulletsManagerSettings.GetBulletControllers();
				foreach(BulletController bulletController in bulletControllerList)
				{
					float distance = Vector3.Distance (GetHumanoidController ().GetPosition (), bulletController.GetPosition ());
					if (distance < 8.0f) 
					{
						float angle = CALRALIO_Helper.GetAngleBetweenTwoObjects (GetHumanoidController ().GetPosition (), GetHumanoidController ().GetTransform ().forward, bulletController.GetPosition ());
						if(angle < 86)
						{
							if (GetHumanoidController ().GetTransform ().InverseTransformPoint (bulletController.GetPosition ()).x < 0) 
							{
								angle = -angle;
							}
							bulletController.SetMoveVector (GetHumanoidController ().GetTransform ().forward.ModifyAngle(angle, Vector3.up));
							if (bulletController.GetBulletType () == BulletType.NORMAL) 
							{
								((MainBullet)bulletController).IncreaseChangeTrajectoryTimer (8.0f / bulletController.GetMoveSpeed ());
							}
							bulletController.SetTarget (null);
							bulletController.SetOwner (null);
						}
					}
				}
			}

			/// <summary>
			/// Aims at the target's position raised by the same sightHeight used for the spawn
			/// point. This needs a current target, which the callers check beforehand.
			/// </summary>
			private Vector3 GetBulletVector(Vector3 bulletPosition, SpellType spellType)
			{
				if (spellType == SpellType.FORCE_PUSH) {
					return GetHumanoidController ().GetTransform ().forward;
				}
				HumanoidController controller = GetHumanoidController ().GetTarget ();
				return (controller.GetPosition ().ModifyAddValues(y: sightHeight) - bulletPosition).normalized;
			}
			protected abstract void ListenerAnimationShotEventInherit(SpellType spellType);
			protected abstract void ActivateShotAnimationInherit(SpellType spellType);
		}
	}
}
