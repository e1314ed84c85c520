/*
 * Drives a homing bullet through animation-driven phases and periodically re-aims it. Each
 * FixedUpdate checks whether the target has fallen too far off course, refreshes a short forward
 * raycast, and starts a "PhaseStop" when the trajectory timer fires. The sprite-controller
 * listeners then advance the phases and adjust extra speed. When a stop animation ends after a
 * timer-requested stop, the bullet may switch target, turns horizontally toward the target, fires
 * OnMoveVectorChangeAction and re-arms the timer. Activation resets the per-flight flags, so a
 * reactivated bullet starts clean.
 */
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.Types.BulletTypes;
using CALRALIO.Interfaces;

namespace CALRALIO.Bullets {
  public class MainBullet : BulletController {
    /// <summary>
    /// Set when a miss is detected; a true value makes the next re-aim ask for a different target.
    /// </summary>
    private bool changeTarget = false;

    public delegate void MoveVectorChangeAction(MainBullet controller);
    public event MoveVectorChangeAction OnMoveVectorChangeAction;

    private bool isMissed = false;

    /// <summary>
    /// Created once in the constructor and re-armed with changeTrajectoryDelay on activation, on
    /// each stop request and after each re-aim.
    /// </summary>
    private readonly CALRALIO_Timer changeTrajectoryTimer;
    private bool isChangeTrajectoryRequested = false;
    private GameObject rayTarget = null;
    private float changeTrajectoryDelay = 0f;

    /// <summary>
    /// The timer exists from construction, so SetChangeTrajectoryDelay can be called before the
    /// first activation.
    /// </summary>
    public MainBullet() : base() {
      this.changeTrajectoryTimer = new CALRALIO_Timer();
    }

    protected override void ActivateInherit(Vector3 position) {
      // The sprite controller is fetched and wired only on the first activation; later activations
      // reuse it, so its listeners are never subscribed twice.
      if(this.simpleSpellController == null) {
        this.simpleSpellController = ObjectReferences.spellsManager.GetSimpleSpellController();
        this.simpleSpellController.Activate();
        this.simpleSpellController.SetParent(this.GetTransform());
        this.simpleSpellController.SetSpriteContainerRotation(ObjectReferences.cameraController.GetTransform().rotation);
        this.simpleSpellController.SetLocalPosition(new Vector3(0f, 0.1f, 0f));
        this.simpleSpellController.SetSpriteLayer("SpellsAndBullets");
        
        this.simpleSpellController.OnFinalSpriteReachedAction += this.ListenerFinalSpriteReachedAction;
        this.simpleSpellController.OnFirstSpriteReachedAction += this.ListenerFirstSpriteReachedAction;
        this.simpleSpellController.OnSpriteChanged += this.ListenerSpriteChanged;
      }

      this.ActivatePhase("PhaseStart");

      this.SetMoveVector(this.GetMoveVector());
      this.changeTrajectoryTimer.Wait(this.changeTrajectoryDelay);
      // These flags are reset so nothing from a previous flight leaks into the new one.
      this.isChangeTrajectoryRequested = false;
      this.rayTarget = null;
      this.isMissed = false;
      this.changeTarget = false;
    }

    protected override void UpdateInherit() {
    }

    protected override void FixedUpdateInherit() {
      // Miss detection runs only while not already missed, with a target and a non-zero move
      // vector; once isMissed is set, it stays set until the next re-aim or activation.
      if(!this.isMissed && this.GetTarget() != null && this.GetMoveVector() != Vector3.zero) {
        // The bullet position is lifted to the target's height, so the angle check ignores the
        // vertical difference.
        Vector3 turnPosition = this.GetPosition().ModifyReplaceValues(null, this.GetTarget().GetPosition().y, null);
        float angle = CALRALIO_Helper.GetAngleBetweenTwoObjects(turnPosition, this.GetMoveVector(), this.GetTarget().GetPosition());
        if(angle > 70f) {
          this.isMissed = true;
          // Random.Range(0, 10) returns an int from 0 to 9, so the values 5 to 9 give a 50% chance
          // of switching target.
          this.changeTarget = (UnityEngine.Random.Range(0, 10) > 4);
        }
      }

      // Only the stop phase starts here; the actual re-aim happens when the PhaseStop animation
      // ends, in ListenerFinalSpriteReachedAction. Re-arming the timer keeps it from firing again
      // every tick.
      if(this.changeTrajectoryTimer.IfReady()) {
        this.ActivatePhase("PhaseStop");
        this.isChangeTrajectoryRequested = true;
        this.changeTrajectoryTimer.Wait(this.changeTrajectoryDelay);
      } else {
        this.UpdateRayTarget();
      }
    }

    protected override void PauseInherit() {
      this.changeTrajectoryTimer.Pause();
    }

    protected override void ResumeInherit() {
      this.changeTrajectoryTimer.Resume();
    }

    private void UpdateRayTarget() {
      RaycastHit hit;
      // Limits the raycast to layer 9 only.
      int layerMask = 1 << 9;
      // The ray length is twice the move speed, or 1 when the speed is zero or negative; for
      // example, a speed of 3 casts 6 units along the move vector.
      float moveSpeed = this.GetMoveSpeed() > 0f ? this.GetMoveSpeed()*2f : 1f;
      if(Physics.Raycast(this.GetPosition(), this.GetMoveVector(), out hit, moveSpeed, layerMask)) {
        this.rayTarget = hit.collider.gameObject;
      } else {
        this.rayTarget = null;
      }
    }

    protected override void OnTriggerEnter(Collider other) {
      // A bullet passes through humanoids on its owner's team. Any other hit, including one with
      // no IGameObject component or any hit after the owner is cleared, notifies the hit object
      // and deactivates the bullet.
      bool makeBulletDeactevated = true;

      IGameObject script = other.gameObject.GetComponent(typeof(IGameObject)) as IGameObject;
      if(script != null) {
        switch(script.GetGameObjectType()) {
          case Types.GameObjectTypes.GameObjectType.PLAYER:
          case Types.GameObjectTypes.GameObjectType.SOLDER:
          case Types.GameObjectTypes.GameObjectType.GENERAL:
          case Types.GameObjectTypes.GameObjectType.ROBOT:
          case Types.GameObjectTypes.GameObjectType.ROBOT_SUPPORT:
          Humanoid.HumanoidController victim = (Humanoid.HumanoidController)script;
          // With a null owner this test fails, so after a target change (which clears the owner),
          // every humanoid hit counts.
          if(this.GetOwner() != null && this.GetOwner().GetTeam() == victim.GetTeam()) {
            makeBulletDeactevated = false;
          }
          break;
        }
      }

      if(!makeBulletDeactevated) return;

      if(script != null) {
        script.GameObjectCollisionAction(this);
      }
      this.Deactevate();
    }


    /// <summary>
    /// Called on each sprite frame. During PhaseStop each frame subtracts a tenth of the move speed
    /// from the extra speed; during PhaseStart or PhaseRestart each frame adds a tenth. With a move
    /// speed of 5, that is 0.5 per frame.
    /// </summary>
    private void ListenerSpriteChanged(SimpleSpellController script) {
      if(this.GetActivePhases().GetId() == "PhaseStop") {
        this.SetSpeedExtraValue(this.GetSpeedExtraValue() - this.GetMoveSpeed() * 0.1f);
        return;
      } else {
        if(this.GetActivePhases().GetId() == "PhaseStart" || this.GetActivePhases().GetId() == "PhaseRestart") {
          this.SetSpeedExtraValue(this.GetSpeedExtraValue() + this.GetMoveSpeed() * 0.1f);
          return;
        }
      }
    }
    /// <summary>
    /// Moves PhaseRestart to PhaseRestartMove with zero extra speed, and PhaseRestartMove on to
    /// PhaseMove. Other phases are ignored here.
    /// </summary>
    private void ListenerFirstSpriteReachedAction(SimpleSpellController script) {
      if(this.GetActivePhases().GetId() == "PhaseRestart") {
        this.ActivatePhase("PhaseRestartMove");
        this.SetSpeedExtraValue(0f);
        return;
      } else {
        if(this.GetActivePhases().GetId() == "PhaseRestartMove") {
          this.ActivatePhase("PhaseMove");
          return;
        }
      }
    }

    /// <summary>
    /// Phase flow at the end of an animation: PhaseStart goes to PhaseMove, PhaseRestart to
    /// PhaseRestartMove, PhaseRestartMove to PhaseMove, and PhaseStop to PhaseRestart. The first
    /// two also reset the extra speed built up by ListenerSpriteChanged.
    /// </summary>
    private void ListenerFinalSpriteReachedAction(SimpleSpellController script) {
      if(this.GetActivePhases().GetId() == "PhaseRestartMove") {
        this.ActivatePhase("PhaseMove");
        return;
      }

      if(this.GetActivePhases().GetId() == "PhaseStart" ||
         this.GetActivePhases().GetId() == "PhaseRestart") {
        if(this.GetActivePhases().GetId() == "PhaseRestart") {
          this.ActivatePhase("PhaseRestartMove");
        } else {
          this.ActivatePhase("PhaseMove");
        }
        this.SetSpeedExtraValue(0f);
        return;
      }

      if(this.GetActivePhases().GetId() == "PhaseStop") {
        this.ActivatePhase("PhaseRestart");

        // The re-aim happens only when the stop came from the trajectory timer, and clearing the
        // request makes it run once per stop.
        if(this.isChangeTrajectoryRequested) {
          this.isChangeTrajectoryRequested = false; 
          this.isMissed = false;

          // A new target comes from bulletsManagerSettings when a miss chose to switch or when
          // there is no target. Clearing the owner means no team is spared on impact afterward.
          if(this.changeTarget || this.GetTarget() == null) {
            this.changeTarget = false;
            this.SetTarget( ObjectReferences.bulletsManagerSettings.ChangeTarget(this.GetTarget(), this) );
            this.SetOwner( null );
          }

          if(this.GetTarget() != null && this.GetTarget().GetTransform() != null) {
            // The aim point is 1.2 units above the target's position. The normalized direction
            // then has its y set to 0 at the next line, so the bullet keeps moving horizontally.
            Vector3 newMoveVector = CALRALIO_Helper.GetMoveVectorToTarget(this.GetPosition(), this.GetTarget().GetPosition().ModifyAddValues(0f, 1.2f, 0f)).normalized;
            this.SetMoveVector( newMoveVector.ModifyReplaceValues(null, 0f, null) );
            this.UpdateRayTarget();
            if(this.OnMoveVectorChangeAction != null) { this.OnMoveVectorChangeAction.Invoke(this); }

            // The timer is re-armed only when a re-aim happened; without a usable target, the
            // timer stays ready and triggers another stop on the next FixedUpdate.
            this.changeTrajectoryTimer.Wait(this.changeTrajectoryDelay);
          }
        }
        return;
      }
    }

    /// <summary>
    /// Stores the delay and restarts the timer with it at once; returns this for chaining.
    /// </summary>
    public BulletController SetChangeTrajectoryDelay(float value) {
      this.changeTrajectoryDelay = value;
      this.changeTrajectoryTimer.Wait(this.changeTrajectoryDelay);
      return this;
    }

    /// <summary>
    /// Passes value straight to the timer's Wait, the same call used elsewhere to arm the delay.
    /// </summary>
    public BulletController IncreaseChangeTrajectoryTimer(float value) {
      changeTrajectoryTimer.Wait(value);
      return this;
    }

    public bool IfMissed() {
      return this.isMissed;
    }

    public GameObject GetRayTarget() {
      return this.rayTarget;
    }
    public float GetChangeTrajectoryleftTime() {
      return this.changeTrajectoryTimer.GetLeftTimeInS();
    }
  }
}
