/*
 * Drives a NavMesh-steered bot's locomotion through root motion whenever it is not paused, dead,
 * in fight mode or without an enabled Animator. Each physics step, FixedUpdate reads the agent's
 * desired velocity and smooths a forward value toward its magnitude, holding it at zero while jump
 * mode is active. It also turns the rigidbody about the animator pivot and writes the Forward and
 * Turn parameters. OnAnimatorMove then converts the root motion's delta position back into agent
 * velocity and copies root rotation to the transform, so the animation, not the agent, sets the
 * actual speed. Component getters cache each lookup on first use.
 */
using UnityEngine;

public class BotRunModeController : MonoBehaviour {

	/// <summary>
	/// Per-step input built in FixedUpdate: a unit move direction (zero when the agent wants to
	/// stay put) and a point 100 units along the current facing.
	/// </summary>
	public struct State {
		public Vector3 move;
		public Vector3 lookPos;
	}

	private CALRALIO.Bot.BotController hashBotController;
	private Animator hashAnimator;
	private NavMeshAgent hashNavMeshAgent;
	private CapsuleCollider hashCapsuleCollider;
	private BotJumpMode hashBotJumpMode;
	private GameObject hashGameObject;
	private Transform hashTransform;
	private Rigidbody hashRigidbody;
	
	private int hashTurn;
	private int hashForward;

	/// <summary>
	/// Ramps from 0 toward 1 in OnAnimatorMove and scales the Forward parameter, so movement eases
	/// in after the first animator frames.
	/// </summary>
	private float forwardMlp = 0f;

	private float forwardAcceleration = 3f;
	protected float forward = 0f;

	private State state = new State ();
	private float turnSpeed = 5f;
	private float turnSensitivity = 0.2f;
	private float stationaryTurnSpeedMlp = 1f;
	private float movingTurnSpeed = 5f;
	private float headLookResponseSpeed = 2f;
	
	protected Vector3 lookPosSmooth;
	private Vector3 lastForward;
	
	protected float originalHeight;
	protected Vector3 originalCenter;

	private bool isPaused = false;

	private void Start() {
		this.hashTurn = Animator.StringToHash ("Turn");
		this.hashForward = Animator.StringToHash ("Forward");
		
		this.lookPosSmooth = this.GetTransform ().position + this.GetTransform ().forward * 10;
		this.lastForward = this.GetTransform ().forward;
		
		this.originalHeight = this.GetCapsuleCollider().height;
		this.originalCenter = this.GetCapsuleCollider().center;
	}

	private void OnAnimatorMove() {
		if (this.isPaused || this.GetBotController().IfFightMode() || 
		    !this.GetAnimator().enabled || this.GetBotController().IfDead())
			return;

		// With deltaTime 0.02 the factor is 0.1, so forwardMlp goes 0, 0.1, 0.19, and so on,
		// approaching 1.
		this.forwardMlp = Mathf.Lerp (forwardMlp, 1f, Time.deltaTime * 5f);
		// Dividing by deltaTime turns this frame's root-motion displacement into a per-second
		// velocity the agent can use.
		this.GetNavMeshAgent().velocity = this.GetAnimator().deltaPosition / Time.deltaTime;
		this.GetTransform().rotation = this.GetAnimator().rootRotation;
	}
	
	private void FixedUpdate() {
		if (this.isPaused || this.GetBotController().IfFightMode() || 
		    !this.GetAnimator().enabled || this.GetBotController().IfDead())
			return;
		
		this.state.move = this.GetNavMeshAgent ().desiredVelocity.normalized;
		this.state.lookPos = this.GetTransform ().position + this.GetTransform ().forward * 100;
		
		if (this.GetBotJumpMode().IfJumpModeActive() == true) {
			this.forward = 0f;
		} else {
			// With forwardAcceleration 3 and a 0.02 step, forward closes 6% of the gap to the move
			// magnitude (0 or 1) each step.
			this.forward = Mathf.Lerp (this.forward, state.move.magnitude, Time.deltaTime * forwardAcceleration);
			this.Look ();
		}
		
		// Turns agent position and rotation updates back on if anything switched them off, so the
		// agent keeps syncing the transform.
		if (!this.GetNavMeshAgent().updatePosition) {
			this.GetNavMeshAgent().updatePosition = true;
			this.GetNavMeshAgent().updateRotation = true;
		}
		
		this.UpdateStateAnimation (this.forward * this.forwardMlp);
	}

	public void Pause() {
		this.isPaused = true;
	}

	public void Resume() {
		this.isPaused = false;
	}
	
	private void Look() {
		this.lookPosSmooth = Vector3.Lerp (this.lookPosSmooth, this.state.lookPos, Time.deltaTime * headLookResponseSpeed);
		
		bool hasLookDirection = state.move != Vector3.zero;
		// When there is no move direction, the reference falls back to the look point relative to
		// the rigidbody.
		Vector3 yawReferenceDirection = hasLookDirection ? state.move : this.state.lookPos - this.GetRigidbody().position;
		
		float yawAngle = this.GetAngleFromForward (yawReferenceDirection);
		
		if (!hasLookDirection)
			yawAngle *= (1.01f - Mathf.Abs (yawAngle) / 180f) * this.stationaryTurnSpeedMlp;
		
		// The rigidbody is only rotated while moving and while the animator reports a nonzero
		// pivot; the turn is applied around that pivot rather than the body centre.
		if (hasLookDirection && GetPivotPoint () != Vector3.zero) {
			this.RigidbodyRotateAround(this.GetPivotPoint (), this.GetTransform ().up, yawAngle * Time.deltaTime * movingTurnSpeed);
		}
	}
	
	private void UpdateStateAnimation(float forwardSpeed) {

		if (Time.deltaTime == 0)
			return;
		
		// Angle of last step's facing measured in the current local frame, negated so a turn to
		// the right gives a positive value; a 2° right turn gives 2.
		float turnAmount = -this.GetAngleFromForward (this.lastForward);
		this.lastForward = this.GetTransform().forward;
		
		turnAmount *= turnSensitivity * 0.01f;
		// Continuing the example: 2 × 0.2 × 0.01 = 0.004, divided by a 0.02 step gives 0.2 per
		// second, kept within −1..1.
		turnAmount = Mathf.Clamp(turnAmount / Time.deltaTime, -1f, 1f);
		
		this.GetAnimator ().SetFloat (this.hashTurn, Mathf.Lerp (this.GetAnimator().GetFloat(hashTurn), turnAmount, Time.deltaTime * this.turnSpeed));
		this.GetAnimator ().SetFloat (this.hashForward, forwardSpeed);
	}

	/// <summary>
	/// Signed yaw in degrees, −180..180, from local forward to the direction; positive is to the
	/// right, so local right gives 90.
	/// </summary>
	private float GetAngleFromForward(Vector3 worldDirection) {
		Vector3 localDirection = this.GetTransform ().InverseTransformDirection (worldDirection);
		return Mathf.Atan2 (localDirection.x, localDirection.z) * Mathf.Rad2Deg;
	}
	
	/// <summary>
	/// Rotates the body's offset from the point and its orientation by the same quaternion, going
	/// through MovePosition and MoveRotation so physics interpolates the change.
	/// </summary>
	private void RigidbodyRotateAround(Vector3 point, Vector3 axis, float angle) {
		Quaternion rotation = Quaternion.AngleAxis(angle, axis);
		Vector3 d = this.GetRigidbody().position - point;
		this.GetRigidbody().MovePosition(point + rotation * d);
		this.GetRigidbody().MoveRotation(rotation * this.GetRigidbody().rotation);
	}

	private Vector3 GetPivotPoint() {
		return this.GetAnimator ().pivotPosition;
	}

	private CapsuleCollider GetCapsuleCollider() {
		// The as cast yields null when the first Collider found is not a CapsuleCollider.
		return hashCapsuleCollider ?? (hashCapsuleCollider = GetComponent<Collider>() as CapsuleCollider);
	}

	private CALRALIO.Bot.BotController GetBotController() {
		return this.hashBotController ?? (this.hashBotController = this.GetComponent<CALRALIO.Bot.BotController>());
	}

	private Animator GetAnimator() {
		return this.hashAnimator ?? (this.hashAnimator = this.GetComponent<Animator>());
	}

	private NavMeshAgent GetNavMeshAgent() {
		return this.hashNavMeshAgent ?? (this.hashNavMeshAgent = this.GetComponent<NavMeshAgent>());
	}

	/// <summary>
	/// Adds a BotJumpMode component to the object when none exists, so callers always get one.
	/// </summary>
	public BotJumpMode GetBotJumpMode() {
		if (this.hashBotJumpMode == null) this.hashBotJumpMode = this.GetComponent<BotJumpMode>();
		if (this.hashBotJumpMode == null) this.hashBotJumpMode = this.GetGameObject().AddComponent<BotJumpMode>();
		return this.hashBotJumpMode;
	}

	public Transform GetTransform() {
		return this.hashTransform ?? (this.hashTransform = this.transform);
	}

	public GameObject GetGameObject() {
		return this.hashGameObject ?? (this.hashGameObject = this.gameObject);
	}

	public Rigidbody GetRigidbody() {
		return this.hashRigidbody ?? (this.hashRigidbody = this.GetComponent<Rigidbody>());
	}
}
