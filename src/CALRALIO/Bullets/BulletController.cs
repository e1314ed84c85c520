/*
 * Base for pooled projectiles that move along a vector each frame, expire by a life timer, and
 * drive their visuals either through a SimpleSpellController sprite animation or through named
 * particle phases. Callers configure a bullet through chained setters that return the instance,
 * then call Activate to place, show and resume it. Deactevate notifies OnDestroyAction listeners
 * and hides the bullet, and the isActive flag it clears is what PoolIfObjectActive reports to the
 * pool. Subclasses supply the collision, per-frame, pause and resume hooks, and Update and
 * FixedUpdate skip all work, including those hooks, while paused.
 */
using System;
using System.Linq;
using CALRALIO.Bot;
using CALRALIO.Core;
using CALRALIO.Core.PoolManager;
using CALRALIO.Humanoid;
using CALRALIO.Interfaces;
using CALRALIO.Modules;
using CALRALIO.Types.BulletTypes;
using CALRALIO.Types.GameObjectTypes;
using CALRALIO.Types.ModifierTypes;
using CALRALIO.Types.SpellAnimationTypes;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CALRALIO.Bullets
{
	public abstract class BulletController : MonoBehaviour, IPoolObject, IGameObject
	{
		public delegate void DestroyAction(BulletController controller);

		/// <summary>
		/// Raised from Deactevate before the bullet is marked inactive and hidden, so handlers
		/// still see an active, visible object.
		/// </summary>
		public event DestroyAction OnDestroyAction;

		/// <summary>
		/// A named visual state that ActivatePhase looks up by id. When the bullet has a spell
		/// controller, the phase only reconfigures that controller's sprite animation frame range;
		/// otherwise it restarts and shows its own particle system.
		/// </summary>
		[Serializable]
		public class ParticlePhase
		{
			public string                 id;
			public ParticleSystem         particle;
			public SpellAnimationType     spellAnimationType;
			public int                    firstIndex;
			public int                    lastIndex;
			public float                  changeDelay;
			public bool                   reverse;
			/// <summary>
			/// Guards the one-time assignment of the particle renderer's sorting layer, which
			/// happens on the first particle activation.
			/// </summary>
			private       bool            isFirstActivate = true;
			private       GameObject      hashGameObject;

			public string GetId()
			{
				return this.id;
			}

			public ParticleSystem GetParticle()
			{
				return this.particle;
			}

			/// <summary>
			/// With a controller, reverse phases jump to lastIndex. Forward phases keep the current
			/// frame unless it is already past lastIndex, in which case they restart at firstIndex;
			/// for example, range 4..9 entered at frame 12 restarts at 4, while entering at frame 6
			/// continues from 6. Without a controller, Stop then Play restarts the particle from
			/// its beginning even if it was already playing.
			/// </summary>
			public void Activate(SimpleSpellController simpleSpellController)
			{
				if (simpleSpellController != null)
				{
					simpleSpellController.SetSpellAnimationParameters(this.spellAnimationType, this.firstIndex, this.lastIndex);
					simpleSpellController.SetChangeDelay(this.changeDelay);
					if (this.reverse)
					{
						simpleSpellController.ActivateReverse();
						simpleSpellController.SetCurrentFrame(this.lastIndex);
					}
					else
					{
						simpleSpellController.DeactivateReverse();
						if (this.lastIndex < simpleSpellController.GetFrame())
						{
							simpleSpellController.SetCurrentFrame(this.firstIndex);
						}
					}
				}
				else if (this.particle != null)
				{
					if (this.isFirstActivate)
					{
						this.particle.renderer.sortingLayerName = "SpellsAndBullets";
						this.isFirstActivate                    = false;
					}
					this.particle.Stop();
					this.particle.Play();
					this.GetGameObject().SetActive(true);
				}
			}

			/// <summary>
			/// With a spell controller there is nothing to hide, because the next Activate
			/// reconfigures the same controller; only particle phases are switched off.
			/// </summary>
			public void Deactivate(SimpleSpellController simpleSpellController)
			{
				if (simpleSpellController == null)
				{
					this.GetGameObject().SetActive(false);
				}
			}

			/// <summary>
			/// Caches the particle's GameObject on the first call, so particle must be set.
			/// </summary>
			public GameObject GetGameObject()
			{
				return this.hashGameObject ?? (this.hashGameObject = this.particle.gameObject);
			}
		}

		public ParticlePhase[] particlePhases;

		/// <summary>
		/// Null until the first ActivatePhase; SetMoveVector restarts this phase's particle when
		/// the direction changes.
		/// </summary>
		private ParticlePhase activePhase;

		protected SimpleSpellController simpleSpellController;

		private HumanoidController target;

		private Vector3 moveVector;

		private float moveSpeed;

		private float speedExtraValue;

		private int damage;

		/// <summary>
		/// Created once per instance and reused across pool cycles. SetLifeTime restarts it with
		/// Wait, and Pause and Resume freeze and continue it together with the bullet.
		/// </summary>
		private readonly CALRALIO_Timer lifeTimer;

		private HumanoidController owner;

		private HumanoidController shotBy;

		private BulletType bulletType;

		private Transform hashTransform;

		private GameObject hashGameObject;

		private SphereCollider hashSphereCollider;

		/// <summary>
		/// Set after the first lookup, so a missing DontGoThroughThings component is remembered as
		/// null instead of being searched for again on every call.
		/// </summary>
		private bool serachedDontGoThroughThings;

		private DontGoThroughThings hashDontGoThroughThings;

		private bool isActive;

		private bool isPaused;

		private int playerTeam;

		protected abstract void OnTriggerEnter(Collider other);

		protected abstract void UpdateInherit();

		protected abstract void FixedUpdateInherit();

		protected abstract void PauseInherit();

		protected abstract void ResumeInherit();

		public BulletController()
		{
			this.lifeTimer = new CALRALIO_Timer();
		}

		/// <summary>
		/// The position is applied before the object is enabled. ActivateInherit runs before Resume
		/// so that a spell controller a subclass creates there is resumed together with the bullet.
		/// </summary>
		public void Activate(Vector3 position)
		{
			this.GetTransform().localPosition = position;
			this.isActive                     = true;
			this.GetGameObject().SetActive(true);
			this.ActivateInherit(position);
			this.Resume();
		}

		public void Deactevate()
		{
			if (this.OnDestroyAction != null)
			{
				this.OnDestroyAction.Invoke(this);
			}
			this.isActive = false;
			this.GetGameObject().SetActive(false);
		}

		/// <summary>
		/// The effective speed is moveSpeed plus speedExtraValue; for example, moveVector (0,0,1),
		/// speed 10 + 2 and deltaTime 0.02 move the bullet 0.24 along z. The life timer is checked
		/// only inside this branch, so a bullet with zero effective speed never expires by time
		/// here.
		/// </summary>
		private void Update()
		{
			if (this.isPaused)
			{
				return;
			}
			this.UpdateInherit();
			if (this.GetMoveSpeed() != 0f)
			{
				this.GetTransform().position = this.GetTransform().position + this.moveVector * Time.deltaTime * this.GetMoveSpeed();
				if (this.lifeTimer.IfReady())
				{
					this.Deactevate();
				}
			}
		}

		/// <summary>
		/// Re-aims the sprite container every physics step so it keeps facing the camera as the
		/// camera and the bullet move.
		/// </summary>
		private void FixedUpdate()
		{
			if (this.isPaused)
			{
				return;
			}
			if (this.simpleSpellController != null)
			{
				this.UpdateSpellContainerRotation();
			}
			this.FixedUpdateInherit();
		}

		public void Pause()
		{
			this.isPaused = true;
			this.lifeTimer.Pause();
			if (this.simpleSpellController != null)
			{
				this.simpleSpellController.Pause();
			}
			this.PauseInherit();
		}

		public void Resume()
		{
			this.isPaused = false;
			this.lifeTimer.Resume();
			if (this.simpleSpellController != null)
			{
				this.simpleSpellController.Resume();
			}
			this.ResumeInherit();
		}

		/// <summary>
		/// Returns null when no phase has the id, and throws if particlePhases is null.
		/// </summary>
		private ParticlePhase GetPhase(string phaseId)
		{
			return this.particlePhases.FirstOrDefault((ParticlePhase particlePhase) => particlePhase.GetId() == phaseId);
		}

		protected virtual void ActivateInherit(Vector3 position)
		{
		}

		protected ParticlePhase GetActivePhases()
		{
			return this.activePhase;
		}

		/// <summary>
		/// Fall bullet types use their own camera-relative rotation. For the remaining types, the
		/// angle between the XZ projections of the move vector and the camera forward is signed by
		/// the turn side, floored, and offset by -180 for PLAYER_BULLET or 0 for any other type
		/// that reaches that line. The container is first aligned with the camera rotation and then
		/// rotated by that angle about the z axis, so the sprite points along the flight direction
		/// on screen.
		/// </summary>
		private void UpdateSpellContainerRotation()
		{
			if (this.GetBulletType() == BulletType.FALL_FIRE_BULLET || this.GetBulletType() == BulletType.FALL_HEAL_BULLET || this.GetBulletType() == BulletType.FALL_ICE_BULLET || this.GetBulletType() == BulletType.FALL_POISON_BULLET)
			{
				this.FallBulletContainerRotation();
				return;
			}
			float num = (this.GetBulletType() == BulletType.PLAYER_BULLET) ? -180 : ((this.GetBulletType() == BulletType.FALL_FIRE_BULLET) ? -25 : ((this.GetBulletType() == BulletType.FALL_HEAL_BULLET) ? -25 : ((this.GetBulletType() == BulletType.FALL_ICE_BULLET) ? -25 : ((this.GetBulletType() == BulletType.FALL_POISON_BULLET) ? -25 : 0))));
			float angle = Vector2.Angle(new Vector2(this.moveVector.x, this.moveVector.z), new Vector2(ObjectReferences.cameraController.GetTransform().forward.x, ObjectReferences.cameraController.GetTransform().forward.z));
			float turnSideBetweenVectors = CALRALIO_Helper.GetTurnSideBetweenVectors(this.moveVector, ObjectReferences.cameraController.GetTransform().forward, Vector3.up);
			angle *= turnSideBetweenVectors;
			angle  = num + FloatExtensions.Floor(angle, 2);
			this.simpleSpellController.SetSpriteContainerRotation(ObjectReferences.cameraController.GetTransform().rotation);
			this.simpleSpellController.SetSpriteContainerRotation(angle, new Vector3(0f, 0f, 1f));
		}

		/// <summary>
		/// Takes the angle from the camera position and forward to the bullet, with all three
		/// passed through ModifyReplaceValues(null, 0f, null). It signs that angle by which side of
		/// the camera forward the bullet lies on and adds the camera's yaw, giving a rotation of
		/// that yaw about y with a fixed 90 degrees about z.
		/// </summary>
		private void FallBulletContainerRotation()
		{
			Vector3 normalized = (ObjectReferences.cameraController.GetTransform().localPosition - this.GetTransform().localPosition).normalized;
			float angleBetweenTwoObjects = CALRALIO_Helper.GetAngleBetweenTwoObjects(ObjectReferences.cameraController.GetTransform().localPosition.ModifyReplaceValues(null, 0f, null), ObjectReferences.cameraController.GetTransform().forward.ModifyReplaceValues(null, 0f, null), this.GetTransform().localPosition.ModifyReplaceValues(null, 0f, null));
			float turnSideBetweenVectors = CALRALIO_Helper.GetTurnSideBetweenVectors(normalized, ObjectReferences.cameraController.GetTransform().forward, Vector3.up);
			angleBetweenTwoObjects *= turnSideBetweenVectors;
			angleBetweenTwoObjects += ObjectReferences.cameraController.GetTransform().rotation.eulerAngles.y;
			this.simpleSpellController.SetSpriteContainerRotation(Quaternion.Euler(0f, angleBetweenTwoObjects, 90f));
		}

		private void FallBulletContainerRotationOld()
		{
			Vector3 forward  = ObjectReferences.cameraController.GetTransform().forward;
			Vector3 normalized = (ObjectReferences.cameraController.GetTransform().localPosition - this.GetTransform().localPosition).normalized;
			Debug.Log("=========================");
			Debug.Log(normalized);
			Debug.Log(forward.ModifyReplaceValues(null, 0f, null));
			float angle = Vector3.Angle(forward.ModifyReplaceValues(null, 0f, null), normalized.ModifyReplaceValues(null, 0f, null));
			angle = CALRALIO_Helper.GetAngleBetweenTwoObjects(ObjectReferences.cameraController.GetTransform().localPosition.ModifyReplaceValues(null, 0f, null), ObjectReferences.cameraController.GetTransform().forward.ModifyReplaceValues(null, 0f, null), this.GetTransform().localPosition.ModifyReplaceValues(null, 0f, null));
			float turnSideBetweenVectors = CALRALIO_Helper.GetTurnSideBetweenVectors(normalized, ObjectReferences.cameraController.GetTransform().forward, Vector3.up);
			angle *= turnSideBetweenVectors;
			Debug.Log(string.Concat(angle, "  ", turnSideBetweenVectors));
			angle += ObjectReferences.cameraController.GetTransform().rotation.eulerAngles.y;
			this.simpleSpellController.SetSpriteContainerRotation(Quaternion.Euler(0f, angle, 90f));
		}

		public BulletController SetOwner(HumanoidController value)
		{
			this.owner = value;
			return this;
		}

		public HumanoidController GetOwner()
		{
			return this.owner;
		}

		public BulletController ShotBy(HumanoidController value)
		{
			this.shotBy = value;
			return this;
		}

		public HumanoidController ShotBy()
		{
			return this.shotBy;
		}

		public Vector3 GetPosition()
		{
			return this.GetTransform().position;
		}

		public BulletController SetMoveSpeed(float value)
		{
			this.moveSpeed = value;
			return this;
		}

		/// <summary>
		/// Update moves the bullet by this sum and checks the life timer only when the sum is
		/// nonzero.
		/// </summary>
		public float GetMoveSpeed()
		{
			return this.moveSpeed + this.speedExtraValue;
		}

		public BulletController SetSpeedExtraValue(float value)
		{
			this.speedExtraValue = value;
			return this;
		}

		public float GetSpeedExtraValue()
		{
			return this.speedExtraValue;
		}

		public BulletController SetDamage(int value)
		{
			this.damage = value;
			return this;
		}

		public int GetDamage()
		{
			return this.damage;
		}

		/// <summary>
		/// With a spell controller, the new direction only re-aims the sprite container. Without
		/// one, only PLAYER_BULLET reorients its particles: each phase's startRotation becomes 180
		/// degrees minus the signed, floored angle between the direction and +z, converted to
		/// radians by 0.0174532924. For example, a floored angle of 90 with a turn side of 1 gives
		/// 90 degrees, about 1.571 radians. The active particle is restarted because startRotation
		/// affects only particles emitted afterwards.
		/// </summary>
		public BulletController SetMoveVector(Vector3 value)
		{
			this.moveVector = value;
			if (this.simpleSpellController != null)
			{
				this.UpdateSpellContainerRotation();
			}
			else if (this.GetBulletType() == BulletType.PLAYER_BULLET)
			{
				float num = (this.GetBulletType() == BulletType.PLAYER_BULLET) ? 180 : 90;
				var position = this.GetPosition();
				var from = this.moveVector;
				var to = this.GetPosition().ModifyAddValues(new Vector3(0f, 0f, 1f));
				float num2 = CALRALIO_Helper.GetAngleBetweenTwoObjects(position, from, to);
				float turnSideBetweenVectors2 = CALRALIO_Helper.GetTurnSideBetweenVectors(this.moveVector, new Vector3(0f, 0f, 1f), Vector3.up);
				foreach (var current in this.particlePhases)
				{
					if (current.GetParticle() != null)
					{
						current.GetParticle().startRotation = (num - FloatExtensions.Floor(num2, 2) * turnSideBetweenVectors2) * 0.0174532924f;
					}
				}
				if (this.activePhase != null)
				{
					this.activePhase.GetParticle().Stop();
					this.activePhase.GetParticle().Play();
				}
			}
			return this;
		}

		/// <summary>
		/// The previous phase is deactivated before the new one activates. phaseId must match an
		/// entry in particlePhases; otherwise the lookup returns null and activation throws.
		/// </summary>
		public BulletController ActivatePhase(string phaseId)
		{
			ParticlePhase phase = this.GetPhase(phaseId);
			if (this.activePhase != null)
			{
				this.activePhase.Deactivate(this.simpleSpellController);
			}
			this.activePhase = phase;
			this.activePhase.Activate(this.simpleSpellController);
			return this;
		}

		public Vector3 GetMoveVector()
		{
			return this.moveVector;
		}

		public BulletController SetTarget(HumanoidController value)
		{
			this.target = value;
			return this;
		}

		public HumanoidController GetTarget()
		{
			return this.target;
		}

		public Transform GetTransform()
		{
			return this.hashTransform ?? (this.hashTransform = base.transform);
		}

		public GameObject GetGameObject()
		{
			return this.hashGameObject ?? (this.hashGameObject = base.gameObject);
		}

		public SphereCollider GetSphereCollider()
		{
			return this.hashSphereCollider ?? (this.hashSphereCollider = base.GetComponent<SphereCollider>());
		}

		public DontGoThroughThings GetDontGoThroughThings()
		{
			if (this.serachedDontGoThroughThings)
			{
				return this.hashDontGoThroughThings;
			}
			this.serachedDontGoThroughThings = true;
			return this.hashDontGoThroughThings ?? (this.hashDontGoThroughThings = base.GetComponent<DontGoThroughThings>());
		}

		protected BulletController SetBulletType(BulletType value)
		{
			this.bulletType = value;
			return this;
		}

		public BulletType GetBulletType()
		{
			return this.bulletType;
		}

		/// <summary>
		/// Restarts the life timer countdown with the given value; Update deactivates the bullet
		/// once the timer reports ready.
		/// </summary>
		public BulletController SetLifeTime(float value)
		{
			this.lifeTimer.Wait(value);
			return this;
		}

		public BulletController SetPlayerTeam(int value)
		{
			this.playerTeam = value;
			return this;
		}

		public int  GetPlayerTeam()
		{
			return this.playerTeam;
		}

		public GameObjectType GetGameObjectType()
		{
			return GameObjectType.BULLET;
		}

		public void GameObjectCollisionAction(MonoBehaviour сontroller)
		{
		}

		/// <summary>
		/// The pool reads this flag, which Activate sets and Deactevate clears.
		/// </summary>
		public bool PoolIfObjectActive()
		{
			return this.isActive;
		}
	}
}
