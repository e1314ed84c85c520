/*
 * Base behaviour for pooled humanoid characters that moves them with a NavMeshAgent, tracks
 * health, shield and strength, pauses and resumes them, and handles bullet hits. Unity's Awake,
 * Start, Update and FixedUpdate do the shared work and then call the abstract *Inherit hooks, so
 * subclasses only add their own behaviour. Activate takes an object from the pool, resets its
 * state, places it, applies passive card bonuses and refreshes its health bar; Deactivate and
 * DeathAction undo the bullet-manager subscription made there. The flags isPaused, isDead,
 * isMovingTo and isMovingEnable are shared by Update, the movement methods and Pause/Resume.
 * humanoidAi is never assigned in this class, so a subclass must set it before Start subscribes to
 * its event.
 */
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.Bullets;
using CALRALIO.MoveToPoints;
using System.Collections.Generic;
using CALRALIO.Ngui;
using CALRALIO.Types;
using CALRALIO.Bot;
using CALRALIO.Types.GameObjectTypes;
using CALRALIO.Types.SpellTypes;
using CALRALIO.Types.BulletTypes;
using CALRALIO.Interfaces;
using CALRALIO.Types.ModifierTypes;
using CALRALIO.MainMenuScene;
using CALRALIO.Core.PoolManager;

namespace CALRALIO.Humanoid
{
	/// <summary>
	/// Subclasses provide twelve abstract hooks, each called at the end of the matching base step.
	/// </summary>
	public abstract class HumanoidController : MonoBehaviour, IPoolObject, IGameObject, ITeam
	{ 
		public delegate void BotControllerDelegate(HumanoidController botController);
		public delegate void DeathActionDispatcher(HumanoidController controller);
		public delegate void MouseDownAction(HumanoidController controller);
		public delegate void MoveToPointDelegate(MoveToPoint moveToPoint);
		/// <summary>
		/// Re-raises humanoidAi's move-to-point change through ListenerMoveToPointChangedEvent, so
		/// listeners need no reference to the AI.
		/// </summary>
		public event MoveToPointDelegate OnMoveToPointChangedEvent;
		public event BotControllerDelegate OnActivateEvent;
		public event BotControllerDelegate OnDeactivateEvent;
		/// <summary>
		/// Raised from DeathAction after movement and the collider are disabled, and before
		/// DeathActionInherit runs.
		/// </summary>
		public event DeathActionDispatcher OnDeathAction;
		
		/// <summary>
		/// Every renderer listed here gets the material passed to SetMaterial.
		/// </summary>
		[SerializeField]
		private Renderer[] modelsWithMaterial;
		
		/// <summary>
		/// The hash* component fields start null and are filled on first use by the matching
		/// getter, so each GetComponent lookup runs once.
		/// </summary>
		private HumanoidJumpMode hashHumanoidJumpMode;
		private HumanoidWeapon hashHumanoidWeapon;
		private HumanoidMove hashHumanoidMove;
		private Animator hashAnimator;
		private CapsuleCollider hashCapsuleCollider;
		private NavMeshAgent hashNavMeshAgent;
		private Transform hashTransform;
		private GameObject hashGameObject;
		private Rigidbody hashRigidbody;
		
		
		/// <summary>
		/// Animator parameter ids computed once in Awake, used with SetBool in place of the
		/// parameter names.
		/// </summary>
		private int hashIsMoveingAnimation;
		private int hashFightModeAnimation;
		
		protected int totalHealth;
		protected int currHealth;
		
		protected HumanoidModifiers humanoidModifiers;
		protected HumanoidAI humanoidAi;
		protected NguiBotWorldInfoController nguiBotWorldInfoController;
		
		/// <summary>
		/// The team stored here counts only while damageMadeByPlayerTimer is still running.
		/// </summary>
		private int damageMadeByPlayerTeam;
		private CALRALIO_Timer damageMadeByPlayerTimer;
		
		/// <summary>
		/// Fraction of incoming damage absorbed: Damage multiplies by (1 - shild). SetShild clamps
		/// it to 0..1; IncreaseShild and ReduceShild add without clamping.
		/// </summary>
		private float shild;
		private float strength = 1.0f;
		
		/// <summary>
		/// movingTo, stopDistance and startDistance describe the current MoveTo; startDistance is a
		/// squared distance.
		/// </summary>
		private Vector3 movingTo;
		private float stopDistance;
		private bool isMovingTo;
		private float moveingSpeed;
		private float moveSpeedAdditional;
		private bool isMovingEnable;
		private float startDistance;
		
		/// <summary>
		/// Floored x and z from the last frame, plus how many frames in a row the character stayed
		/// in that cell; MoveToUpdate uses them to detect being stuck.
		/// </summary>
		private float prevPositionX;
		private float prevPositionZ;
		private int prevPositionRepeatTimes;
		
		/// <summary>
		/// Captured by Pause and put back by Resume.
		/// </summary>
		private float pausedAnimatorSpeed;
		private Vector3 pausedRigidbodyVelocity;
		private Vector3 pausedRigidbodyAngularVelocity;
		
		private bool isDead;
		private bool isFightMode;
		private bool isActive;
		private bool isPaused;
		private bool isConfusion;
		
		private int team;
		
		private TeamType teamType;
		private GameObjectType gameObjectType;
		
		protected bool isDemonstrateMode;
		
		protected abstract void AwakeInherit();
		protected abstract void StartInherit();
		protected abstract void UpdateInherit();
		protected abstract void FixedUpdateInherit();
		protected abstract void ActivateInherit(Vector3 position);
		protected abstract void DeactivateInherit();
		protected abstract void DeathActionInherit();
		protected abstract void AddHealthInherit(int value);
		protected abstract void ReduceHealthInherit(int value);
		protected abstract void CreateSpellInherit(SpellType spellType);
		protected abstract void PauseInherit();
		protected abstract void ResumeInherit();
		
		/// <summary>
		/// Only sets defaults that must hold before Awake; Unity creates MonoBehaviours itself, so
		/// other setup belongs in Awake or Activate.
		/// </summary>
		public HumanoidController()
		{
			moveSpeedAdditional = 0;
			isMovingEnable = true;
			isDemonstrateMode = false;
		}

		/// <summary>
		/// humanoidModifiers is created before AwakeInherit so subclasses can already use it there.
		/// </summary>
		void Awake()
		{
	
			hashIsMoveingAnimation = Animator.StringToHash("IsMoveing");
			hashFightModeAnimation = Animator.StringToHash("FightMode");

			humanoidModifiers = new HumanoidModifiers(this);
			
			AwakeInherit();
		}
		
		/// <summary>
		/// humanoidAi must exist by now, or this subscription throws.
		/// </summary>
		void Start()
		{
			humanoidAi.OnMoveToPointChangedEvent += ListenerMoveToPointChangedEvent;
			
			StartInherit();
		}

		/// <summary>
		/// While paused nothing runs, not even UpdateInherit; once dead, only UpdateInherit keeps
		/// running.
		/// </summary>
		void Update()
		{	
			if(isPaused) 
				return;
			
			if(!IfDead())
			{
				if(isMovingTo)
					MoveToUpdate();	
				
				humanoidModifiers.Update();
				
				NguiBotWorldInfoControllerUpdatePosition();
			}
			
			UpdateInherit();
		}

		void FixedUpdate()  
		{
			if(isPaused) 
				return;
			
			FixedUpdateInherit();
		}
		
		private void NguiBotWorldInfoControllerUpdatePosition()
		{
			// Vertical offset of the label above the character. In the battle scene it grows as
			// the camera offset drops, e.g. offsetY 6 gives 80 + 2 * 35 = 150; elsewhere it stays
			// 80.
			float offset = SceneLoaderObject.GetInstance().IfBattleScene() ? 80 + (8 - ObjectReferences.cameraController.GetOffsetY()) * 35 : 80;
			
			if(nguiBotWorldInfoController != null)
				nguiBotWorldInfoController.GetTransform().localPosition = CALRALIO_Helper.NguiWorldToScreenPoint(nguiBotWorldInfoController.GetGameObject(),
				                                                                                              GetPosition()).ModifyAddValues(y: offset);
		}
		
		public void HideBotWorldInfoInfo()
		{
			if(nguiBotWorldInfoController != null)
				nguiBotWorldInfoController.Hide();
		}
		
		public void ShowBotWorldInfoInfo()
		{
			if(nguiBotWorldInfoController != null)
				nguiBotWorldInfoController.Show();
		}
		
		/// <summary>
		/// The animator speed is saved before it is zeroed so Resume can restore it.
		/// DisableMovement(false) keeps the path, and the destination is set to the current
		/// position so the agent stands still.
		/// </summary>
		public void Pause()
		{
			isPaused = true;
			
			pausedAnimatorSpeed = GetAnimator().speed;
			
			GetAnimator().speed = 0;
			
			GetRigidbody().Sleep();
			
			// Velocities are saved before the body goes kinematic; Resume adds them back as an
			// instant velocity change.
			pausedRigidbodyVelocity = GetRigidbody().velocity;
			pausedRigidbodyAngularVelocity = GetRigidbody().angularVelocity;
			
			GetRigidbody().isKinematic = true;
			
			humanoidAi.Pause();
			humanoidModifiers.Pause();
			
			DisableMovement(false);
			GetNavMeshAgent().SetDestination(GetPosition());
			
			GetBotJumpMode().Pause();
			GetHumanoidWeapon().Pause();
			
			PauseInherit();
		}
		
		/// <summary>
		/// Mirrors Pause. Movement is re-enabled only for living characters, and passing true
		/// re-issues the stored destination if a move was in progress.
		/// </summary>
		public void Resume()
		{	
			isPaused = false;
			
			GetAnimator().speed = pausedAnimatorSpeed;
			
			GetRigidbody().isKinematic = false;
			
			GetRigidbody().AddForce(pausedRigidbodyVelocity, ForceMode.VelocityChange);
			GetRigidbody().AddTorque(pausedRigidbodyAngularVelocity, ForceMode.VelocityChange);
			
			humanoidAi.Resume();
			humanoidModifiers.Resume();
			
			if(!IfDead()) EnableMovement(true);
			
			GetBotJumpMode().Resume();
			GetHumanoidWeapon().Resume();
			
			ResumeInherit();
		}

		public bool IfPaused()
		{
			return isPaused;
		}

		/// <summary>
		/// Called each time the object is taken from the pool. The info controller is created only
		/// once and kept across reuse; demonstrate mode gets neither a controller nor the bullet
		/// subscription.
		/// </summary>
		public void Activate(Vector3 position)
		{	
			if(!isDemonstrateMode && nguiBotWorldInfoController == null)
			{
				nguiBotWorldInfoController = ObjectReferences.bottomLeftAnchor.GetBotWorldInfoInfoPanel()
				                                                                        .CreateNguiBotWorldInfoController();
				nguiBotWorldInfoController.SetName(GetName());
				nguiBotWorldInfoController.SetHealth(1);
			}
			
			// Subscribed on every activation; Deactivate and DeathAction unsubscribe, so reuse
			// does not stack handlers.
			if(!isDemonstrateMode) ObjectReferences.bulletsManager.OnMainBulletMoveVectorChangeAction += ListenerMainBulletMoveVectorChangeAction;

			prevPositionRepeatTimes = 0;
			
			isActive = true;
			isMovingTo = false;
			
			GetTransform().localPosition = position;
			GetGameObject().SetActive(true);
			
			isConfusion = false;
			isDead = false;
			
			GetCapsuleCollider().enabled = true;
			
			// Warp moves the agent straight to the spawn point without computing a path.
			GetNavMeshAgent().Warp(position);
			
			EnableMovement();
			
			ShowBotWorldInfoInfo();
			NguiBotWorldInfoControllerUpdatePosition();
			
			DisableFightMode();
			
			humanoidAi.Reset();
			
			ActivateInherit(position);
			
			if(OnActivateEvent != null) OnActivateEvent(this);
			
			// обрабатывания пассивных цифер при создании персанажа
			if(!isDemonstrateMode)
			{
				// Passive card bonuses for all humanoids of this team. A health bonus also refills
				// current health to the new total.
				List<CardsManager.SpellProperties> resultSpellProperties = ObjectReferences.cardsManager.GetSpellProperties(
									                         GameObjectType.ALL_HUMANOIDS, GetTeam());
				foreach(CardsManager.SpellProperties spellProperties in resultSpellProperties)
				{
					if(spellProperties.spellType == SpellType.PASSIVE_HELTH_INCREASE)
					{
						IncreaseTotalHealth(spellProperties.additionalIntValue);
						currHealth = totalHealth;
					}
					else if(spellProperties.spellType == SpellType.PASSIVE_SHILD_INCREASE)
						IncreaseShild(spellProperties.additionalFloatValue);
					else if(spellProperties.spellType == SpellType.PASSIVE_STRENGTH_INCREASE)
						IncreaseStrength(spellProperties.additionalFloatValue);
				}
			}
			
			// A zero heal pushes the current health fraction to the bar and runs AddHealthInherit.
			AddHealth(0);
		}

		/// <summary>
		/// Returns the object to the pool. The info controller is deactivated, not destroyed, so it
		/// is reused by the next Activate.
		/// </summary>
		public void Deactivate()
		{	
			ObjectReferences.bulletsManager.OnMainBulletMoveVectorChangeAction -= ListenerMainBulletMoveVectorChangeAction;
			isActive = false;
			
			if(nguiBotWorldInfoController != null)
				nguiBotWorldInfoController.Deactivate();

			GetBotJumpMode().Reset();
			DeactivateInherit();
			GetGameObject().SetActive(false);
			
			if(OnDeactivateEvent != null) OnDeactivateEvent(this);
		}
		
		/// <summary>
		/// Called from ReduceHealth when health reaches zero. The collider is turned off so bullets
		/// stop hitting the body.
		/// </summary>
		protected void DeathAction()
		{	
			ObjectReferences.bulletsManager.OnMainBulletMoveVectorChangeAction -= ListenerMainBulletMoveVectorChangeAction;
			isDead = true;
			GetCapsuleCollider().enabled = false;
			
			GetBotJumpMode().Reset();
			DisableMovement();
			
			if(OnDeathAction != null) OnDeathAction(this);
			
			DeathActionInherit();
		}
		
		/// <summary>
		/// The guard skips redundant animator writes. The higher fight-mode speed applies only on
		/// the next UpdateMoveSpeed call.
		/// </summary>
		public void EnableFightMode()
		{
			if(!isFightMode)
			{
				isFightMode= true;
				GetAnimator().SetBool(hashFightModeAnimation, true);
			}
		}
		
		public void DisableFightMode()
		{
			if(isFightMode)
			{
				isFightMode = false;
				GetAnimator().SetBool(hashFightModeAnimation, false);
			}
		}
		
		/// <summary>
		/// Stops the agent and the current move and resets the AI. The flag itself is only read
		/// through IfConfusion.
		/// </summary>
		public void EnableConfusion()
		{
			humanoidAi.Reset();
			GetNavMeshAgent().Stop();
			isMovingTo = false;
			
			GetAnimator().SetBool(hashIsMoveingAnimation, false);
			
			isConfusion = true;
		}
		
		public void DisableConfusion()
		{
			isConfusion = false;
		}
		
		public bool IfConfusion()
		{
			return isConfusion;
		}
		
		protected void Rotate(Vector3 lookDirection)
		{
			GetHumanoidMove().Rotate(lookDirection);
		}

		public void RotateToTarget(Transform target)
		{
			GetHumanoidMove().RotateToTarget(target);
		}
		
		public void RotateToTarget(Vector3 position)
		{
			GetHumanoidMove().RotateToTarget(position);
		}

		public bool IfFightMode()
		{
			return isFightMode;
		}

		/// <summary>
		/// Ignored while jump mode is active, so knockback does not disturb a jump.
		/// </summary>
		public void AddForce(Vector3 forceVector, float force)
		{
			if(GetBotJumpMode().IfJumpModeActive())
				return;
			
			GetRigidbody().AddForce(forceVector * force);
		}
		
		/// <summary>
		/// Remembers which player team caused the damage for 0.5 seconds.
		/// </summary>
		public void DamageMadeByPlayer(int playerTeam)
		{
			damageMadeByPlayerTeam = playerTeam;
			damageMadeByPlayerTimer = new CALRALIO_Timer().Wait(0.5f);
		}
		
		/// <summary>
		/// Returns that team while the timer is running, otherwise -1.
		/// </summary>
		public int IfDamageMadeByPlayer()
		{
			if(damageMadeByPlayerTimer != null && !damageMadeByPlayerTimer.IfReady())
				return damageMadeByPlayerTeam;
			
			return -1;
		}

		public void CreateSpell(SpellType spellType)
		{
			CreateSpellInherit(spellType);
		}

		/// <summary>
		/// Dead characters get no new modifiers; a lifeTime of -1 is passed through to
		/// HumanoidModifiers unchanged.
		/// </summary>
		public void AddModifier(ModifierType modifierType, float lifeTime = -1)
		{
			if(!IfDead())
				humanoidModifiers.AddModifier(modifierType, lifeTime);
		}
		
		public void RemoveModifier(ModifierType modifierType)
		{
			humanoidModifiers.RemoveModifier(modifierType);
		}
		
		public bool IfHasModifier(ModifierType modifierType)
		{
			return humanoidModifiers.IfHasModifier(modifierType);
		}
		
		public bool IfPatrolZone()
		{
			return humanoidAi.IfPatrolZone();
		}
		
		public void DeactivateHumanoidAi()
		{
			humanoidAi.DeactivateBotAi();
		}
		
		public void ActivateHumanoidAi()
		{
			humanoidAi.ActivateBotAi();
		}
		public bool IfHasTarget()
		{
			return humanoidAi.IfHasTarget();
		}
		
		public bool IfHasAllyTarget()
		{
			return humanoidAi.IfHasAllyTarget();
		}
		
		public HumanoidController GetTarget()
		{
			return humanoidAi.GetTarget();
		}
		
		public HumanoidController GetTargetAlly()
		{
			return humanoidAi.GetTargetAlly();
		}
		
		public void ResetRotateTask()
		{
			humanoidAi.ResetRotateTask();
		}
		
		public void ResetMoveToMust()
		{
			humanoidAi.ResetMoveToMust();
		}
		
		private void ListenerMainBulletMoveVectorChangeAction(MainBullet mainBullet)
		{
			humanoidAi.MainBulletMoveVectorChangeAction(mainBullet);
		}

		private void ListenerMoveToPointChangedEvent(CALRALIO.MoveToPoints.MoveToPoint moveToPoint)
		{
			if(OnMoveToPointChangedEvent != null)
				OnMoveToPointChangedEvent(moveToPoint);
		}

		public void EnableMovement()
		{
			EnableMovement(false);
		}

		/// <summary>
		/// With reactivatePrevMovement true, an interrupted MoveTo resumes toward the stored
		/// movingTo.
		/// </summary>
		public void EnableMovement(bool reactivatePrevMovement)
		{
			isMovingEnable = true;
			UpdateMoveSpeed();
			
			if(reactivatePrevMovement && isMovingTo) 
				GetNavMeshAgent().SetDestination(movingTo);
		}

		public void DisableMovement()
		{
			DisableMovement(true);
		}

		/// <summary>
		/// isMovingEnable is always cleared, but the agent is touched only while the object is
		/// active. resetPath false keeps the path for Resume.
		/// </summary>
		public void DisableMovement(bool resetPath)
		{
			isMovingEnable = false;

			if(GetGameObject().activeSelf)
			{
				if(resetPath) GetNavMeshAgent().ResetPath();
				
				GetNavMeshAgent().Stop();
				UpdateMoveSpeed();
			}
		}

		/// <summary>
		/// Runs each frame while moving. It stops on arrival, and if the floored x/z cell has not
		/// changed for 60 counts it re-issues the destination to get free. A player on a must-move
		/// order adds 21 per frame (21, 42, 63), so it retries after 3 frames instead of 60.
		/// </summary>
		void MoveToUpdate() 
		{	
			if(GetPosition().IfCloserToTargetThan(movingTo, stopDistance))
			{	
				// With the agent disabled, isMovingTo stays true and the arrival check repeats
				// next frame.
				if(!GetNavMeshAgent().enabled) return;
				
				GetNavMeshAgent().Stop();
				isMovingTo = false;
				
				GetAnimator().SetBool(hashIsMoveingAnimation, false);
			}
			else
			{
				float tempPositionX =  GetPosition().x.Floor();
				float tempPositionZ = GetPosition().z.Floor();
				
				// Um jedenfalls nicht vor einem Hindernis stecken zu bleiben (npcs können
				// hiter Ecken stecken bleiben!)
				if(prevPositionX == tempPositionX && prevPositionZ == tempPositionZ)
				{	
					prevPositionRepeatTimes++;
					
					if(GetGameObjectType() == GameObjectType.PLAYER && humanoidAi.IfMoveToMust() )
						prevPositionRepeatTimes += 20;
					
					if(prevPositionRepeatTimes >= 60)
					{	
						GetNavMeshAgent().SetDestination(movingTo);
						
						prevPositionRepeatTimes = 0;
					}
				}
				else
				{
					prevPositionX = tempPositionX;
					prevPositionZ = tempPositionZ;
					prevPositionRepeatTimes = 0;
				}
			}
		}

		/// <summary>
		/// Same as MoveTo, then tells the AI how binding the order is; a must-move also speeds up
		/// stuck recovery in MoveToUpdate.
		/// </summary>
		public void MoveToImportant(Vector3 position, float stopDistance, bool isMoveToMust)
		{
			MoveTo(position, stopDistance);
			
			if(isMoveToMust) humanoidAi.MoveToMust();
			else humanoidAi.MoveToImportant();
		}

		/// <summary>
		/// Ignored when the agent is disabled. angularSpeed 0 stops the agent from turning the
		/// character, and the squared start distance feeds DistanceTraveledPercent.
		/// </summary>
		public void MoveTo(Vector3 position, float stopDistance) 
		{
			if(!GetNavMeshAgent().enabled) return;
			
			movingTo = position;
			this.stopDistance = stopDistance;
			
			startDistance = (movingTo - GetPosition()).sqrMagnitude;
		
			UpdateMoveSpeed();
			
			GetNavMeshAgent().SetDestination(movingTo);
				
			GetNavMeshAgent().angularSpeed = 0;
			GetNavMeshAgent().acceleration = 5;
			
			isMovingTo = true;
				
			GetAnimator().SetBool(hashIsMoveingAnimation, true);
		}
		
		/// <summary>
		/// Base speed is 3; a player, soldier or general in fight mode gets 5; moveSpeedAdditional
		/// is then added. E.g. a soldier in fight mode with +1.5 moves at 6.5. With movement
		/// disabled the speed is 0.
		/// </summary>
		private void UpdateMoveSpeed()
		{
			if(isMovingEnable)
			{
				int movingSpeed = 3; // Базовая скорость передвижения
				
				// учитываем какие то модикаторы скорости для объектов
				switch (GetGameObjectType()) 
				{
					case GameObjectType.PLAYER: case GameObjectType.SOLDER: case GameObjectType.GENERAL:
						if(IfFightMode()) movingSpeed = 5;
						break;
	
				}
				
				moveingSpeed = movingSpeed + moveSpeedAdditional;
			}
			else
				moveingSpeed = 0;
			
			GetNavMeshAgent().speed = moveingSpeed;
		}

		public bool IfMoveToFinished()
		{
			return !isMovingTo;
		}
		
		public bool IfMoveingTo()
		{
			return isMovingTo;
		}
		
		/// <summary>
		/// Uses squared distances, so the result is not linear: start 10 units away (100), now 5
		/// away (25), gives 100 - 25 = 75 percent.
		/// </summary>
		public int DistanceTraveledPercent()
		{
			return 100 - (int)((movingTo - GetPosition()).sqrMagnitude * 100 / startDistance);
		}

		/// <summary>
		/// The popup shows only the health actually restored: total 100, current 90, heal 25 shows
		/// 10 and health ends at 100. Returns this for chaining.
		/// </summary>
		public HumanoidController AddHealth(int value, bool showNguiLable = true)
		{	
			if( currHealth < totalHealth )
			{
				int result = totalHealth - currHealth;
				if( result > value ) result = value;
				
				if(showNguiLable)
					ObjectReferences.bottomLeftAnchor.GetDamageInfoPanel()
						.CreateDamageInfo(result, true, GetPosition());
			}
			
			currHealth += value;
			
			if(currHealth >= totalHealth) currHealth = totalHealth;

			if(nguiBotWorldInfoController != null)
			{
				float percents = GetHealthInPercentFloat();
				
				nguiBotWorldInfoController.SetHealth(percents);
			}
			
			AddHealthInherit(value);
			return this;
		}

		/// <summary>
		/// Health may go below zero. A non-positive value leaves health alone but still refreshes
		/// the bar and calls ReduceHealthInherit.
		/// </summary>
		protected HumanoidController ReduceHealth(int value, bool showNguiLable)
		{	
			if(value > 0) 
			{
				if(showNguiLable)
					ObjectReferences.bottomLeftAnchor.GetDamageInfoPanel()
						.CreateDamageInfo(value, false, GetPosition());
				
				currHealth -= value;
				
				if(currHealth <= 0)
				{
					// DeathAction runs first, then all modifiers are removed so none of them act
					// on the dead body.
					DeathAction();
					humanoidModifiers.RemoveAllModifiers();
				}
			}
			
			if(nguiBotWorldInfoController != null)
			{
				if(IfDead())
					nguiBotWorldInfoController.Deactivate();
				else
				{
					float percents = GetHealthInPercentFloat();
					
					nguiBotWorldInfoController.SetHealth(percents);
				}
			}
			
			ReduceHealthInherit(value);
			return this;
		}
		
		public HumanoidController IncreaseStrength(float value)
		{
			strength += value;
			return this;
		}
		
		public HumanoidController ReduceStrength(float value)
		{
			strength -= value;
			return this;
		}

		/// <summary>
		/// Skipped while jump mode blocks damage or the character is dead. With shild 0.25, 40
		/// damage becomes (int)30.0 = 30; fractions are truncated.
		/// </summary>
		public virtual void Damage(int value, bool showNguiLable = true)
		{	
			if(!GetBotJumpMode().IfJCanReceiveDamage() || IfDead())
				return;
			
			ReduceHealth((int)(value * (1 - shild)) , showNguiLable);
		}
		
		public HumanoidController IncreaseShild(float value)
		{
			shild += value;
			return this;
		}
		
		public HumanoidController ReduceShild(float value)
		{
			shild -= value;
			return this;
		}
		
		public HumanoidController IncreaseSpeed(float value)
		{
			moveSpeedAdditional += value;
			UpdateMoveSpeed();
			return this;
		}
		
		public HumanoidController ReduceSpeed(float value)
		{
			moveSpeedAdditional -= value;
			UpdateMoveSpeed();
			return this;
		}
		
		public void SetDemonstrateMode(bool value)
		{
			isDemonstrateMode = value;
		}

		public void SetCurrentMoveToPoint(CALRALIO.MoveToPoints.MoveToPoint moveToPoint)
		{	
			humanoidAi.SetCurrentMoveToPoint(moveToPoint);
		}
		
		public void SetStayCloseToPosition(Vector3 value)
		{
			humanoidAi.SetStayCloseToPosition(value);
		}
		
		public MoveToPoint GetCurrentMoveToPoint()
		{
			return humanoidAi.GetCurrentMoveToPoint();
		}
		
		public MoveToPoint GetPrevMoveToPoint()
		{
			return humanoidAi.GetPrevMoveToPoint();
		}
		
		/// <summary>
		/// Sets both current and maximum health, so the character starts full.
		/// </summary>
		public HumanoidController SetHealth(int value)
		{
			currHealth = totalHealth = value;
			return this;
		}
		
		public HumanoidController SetStrength(float value)
		{
			strength = value;
			return this;
		}
		
		public float GetStrength()
		{
			return strength;
		}
		
		public float GetShild()
		{
			return shild;
		}
		
		public HumanoidController SetShild(float value)
		{
			shild = value;
			
			if(shild > 1)
				shild = 1;
			else if(shild < 0)
				shild = 0;
			
			return this;
		
		}
		
		public int GetHealth()
		{
			return currHealth;
		}
		
		public float GetMoveSpeed()
		{
			return moveingSpeed;
		}
		
		protected int GetTotalHealth()
		{
			return totalHealth;
		}
		
		public void IncreaseTotalHealth(int value)
		{
			totalHealth += value;
		}
		
		/// <summary>
		/// Integer percent, truncated: 45 of 120 gives 37.
		/// </summary>
		public int GetHealthInPercent()
		{
			return currHealth * 100 / totalHealth;
		}
		
		/// <summary>
		/// A 0..1 fraction, the form the world info bar takes.
		/// </summary>
		public float GetHealthInPercentFloat()
		{
			return (float)currHealth/(float)totalHealth;
		}
		
		/// <summary>
		/// The getters compare with Unity's != null, so a destroyed component also counts as null
		/// and is looked up again.
		/// </summary>
		public Transform GetTransform()
		{
			return hashTransform != null ? hashTransform : hashTransform = transform;
		}

		public GameObject GetGameObject()
		{
			return hashGameObject != null ? hashGameObject : hashGameObject = gameObject;
		}

		public Rigidbody GetRigidbody()
		{
			return hashRigidbody != null ? hashRigidbody : hashRigidbody = GetComponent<Rigidbody>();
		}

		public HumanoidWeapon GetHumanoidWeapon()
		{
			return hashHumanoidWeapon != null ? hashHumanoidWeapon : hashHumanoidWeapon = GetComponent<HumanoidWeapon>();
		}
		
		public NavMeshAgent GetNavMeshAgent()
		{
			return hashNavMeshAgent != null ? hashNavMeshAgent : hashNavMeshAgent = GetComponent<NavMeshAgent>();
		}

		public HumanoidMove GetHumanoidMove()
		{
			return hashHumanoidMove != null ? hashHumanoidMove : hashHumanoidMove = GetComponent<HumanoidMove>();
		}

		public Animator GetAnimator()
		{
			return hashAnimator != null ? hashAnimator : hashAnimator = GetComponent<Animator>();
		}
		
		protected CapsuleCollider GetCapsuleCollider()
		{
			return hashCapsuleCollider != null ? hashCapsuleCollider : hashCapsuleCollider = GetComponent<CapsuleCollider>();
		}
		
		public Vector3 GetPosition()
		{
			return GetTransform().position;
		}
		
		/// <summary>
		/// Writes Unity's object name, which Activate also shows on the info label.
		/// </summary>
		public HumanoidController SetName(string value)
		{
			name = value;
			return this;
		}
		
		public HumanoidController SetTeam(int value)
		{
			team = value;
			return this;
		}

		public int GetTeam()
		{
			return team;
		}
		
		public string GetName()
		{
			return name;
		}
		
		public void SetTeamType(TeamType teamType)
		{
			this.teamType = teamType;
		}
		
		public HumanoidJumpMode GetBotJumpMode()
		{
			return hashHumanoidJumpMode != null ? hashHumanoidJumpMode : hashHumanoidJumpMode = GetComponent<HumanoidJumpMode>();
		}
		
		public bool IfDead()
		{
			return isDead;
		}

		public TeamType GetTeamType()
		{
			return teamType;
		}

		public virtual GameObjectType GetGameObjectType() 
		{
			return gameObjectType;
		}

		public HumanoidController SetMaterial(Material material)
		{
			foreach(Renderer model in modelsWithMaterial)
				model.material = material;
			
			return this;
		}

		public void SetGameObjectType(GameObjectType value)
		{
			gameObjectType = value;
		}

		/// <summary>
		/// Only bullet collisions are handled; any other controller is ignored.
		/// </summary>
		public void GameObjectCollisionAction(MonoBehaviour сontroller)
		{
			if(сontroller is BulletController)
				BulletCollisionAction((BulletController)сontroller);
		}

		/// <summary>
		/// Damage is applied first. The fire sound plays even if the hit killed the character, but
		/// ice and poison modifiers apply only to survivors.
		/// </summary>
		private void BulletCollisionAction(BulletController bulletController)
		{	
			Damage(bulletController.GetDamage());
			
			if(bulletController.GetBulletType() == BulletType.FIRE_BULLET)
				GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(GetGameObject(), ManagerMusicSettings.MusicType.Bullet_fire_explosian, false, 1);
			
			if(!IfDead())
			{
				switch (bulletController.GetBulletType()) 
				{
					case BulletType.ICE_BULLET:
						AddModifier(ModifierType.SPEED_REDUCE, -1);
						break;
						
					case BulletType.POISON_BULLET:
						AddModifier(ModifierType.POISON, -1);
						break;
				}
			}
		}

		/// <summary>
		/// The pool reads this flag; Activate sets it and Deactivate clears it, while death leaves
		/// it set.
		/// </summary>
		public bool PoolIfObjectActive()
		{
			return isActive;	
		}

	}
}
