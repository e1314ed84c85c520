/*
 * Drives a NavMeshAgent across off-mesh links as a staged jump. Start turns off automatic link
 * traversal. While the agent is on a link, Update disables the link, turns toward its end and
 * raises the JumpMode flag. Once the jump-mode animation state is reached, it lets the agent
 * auto-traverse while ramping the "Jump" value to 0.5 and slowing the agent. After the agent
 * leaves the link, the value ramps to 1 with a ground circle and sound near 0.7, and Reset
 * re-enables the link and clears the state. Every state change goes through the jumpState
 * property, so subclasses see it in JumpingStateChangedInherit.
 */
using CALRALIO.Core;
using CALRALIO.Ground.Signals;
using CALRALIO.Interfaces;
using CALRALIO.MainMenuScene;
using CALRALIO.Modules;
using CALRALIO.Types;
using GameObjectTypes = CALRALIO.Types.GameObjectTypes;
using CALRALIO.Humanoid;
using UnityEngine;

public abstract class HumanoidJumpMode : MonoBehaviour
{
	private NavMeshAgent hashNavMeshAgent;
	private Transform hashTransform;
	private GameObject hashGameObject;
	private Animator hashAnimator;
	private CALRALIO.Humanoid.HumanoidController humanoidController;
	private int hashJump;
	protected int hashJumpMode;
	/// <summary>
	/// Assign through jumpState rather than this field, or the subclass hook is skipped.
	/// </summary>
	private JumpState _jumpState = JumpState.NONE;
	private bool jumpEndSignalCreated;
	private float jumpValue;
	private float jumpSpeedValue;
	private float jumpSpeedStartValue;
	private float jumpSpeedReduceSpeedInStart;
	private float jumpSpeedReduceSpeedInEnd;
	private float jumpAnimationSpeed;
	private float jumpSpeedMiddleValue;
	private bool offMeshLinkDataDisabled = false;
	private OffMeshLinkData currentOffMeshLinkData;
	protected int jumpModeLayer;
	protected float signalModifyPossitionY;

	private JumpState jumpState
	{
		get
		{
			return _jumpState;
		}
		set
		{
			_jumpState = value;
			JumpingStateChangedInherit (_jumpState);
		}
	}

	protected enum JumpState
	{
		NONE,
		ROTATE_TO_POINT,
		ACTIVATE_JUMPING,
		ACTIVATING_JUMPING,
		JUMPING_START,
		JUMPING_FINISH_ACTIVATE,
		JUMPING_FINISHING,
		JUMPING_END
	}

	private void Start ()
	{
		GetNavMeshAgent().autoTraverseOffMeshLink = false;
		offMeshLinkDataDisabled = false;
		jumpSpeedStartValue = 15.0f;
		jumpSpeedMiddleValue = 5.0f;
		jumpSpeedReduceSpeedInStart = 20.0f;
		jumpSpeedReduceSpeedInEnd = 20.0f;
		jumpAnimationSpeed = 1.0f;
		hashJump = Animator.StringToHash ("Jump");
		hashJumpMode = Animator.StringToHash ("JumpMode");
	}

	private void Update ()
	{
		if (GameModule.IfBattleGamePaused ()) {
			return;
		}
		if (GetHumanoidController().IfDead()) {
			return;
		}
		if (GetNavMeshAgent().isOnOffMeshLink) {
			switch (jumpState) {
			case JumpState.NONE:
				currentOffMeshLinkData = GetNavMeshAgent().currentOffMeshLinkData;
				// While a link is deactivated, agents do not plan paths over it. Reset re-enables
				// it once this jump ends.
				currentOffMeshLinkData.offMeshLink.activated = false;
				offMeshLinkDataDisabled = true;
				jumpState = JumpState.ROTATE_TO_POINT;
				break;
			case JumpState.ROTATE_TO_POINT:
				GetHumanoidController().RotateToTarget(currentOffMeshLinkData.endPos);
				float angle = CALRALIO_Helper.GetAngleBetweenTwoObjects(GetHumanoidController().GetPosition (), GetTransform().forward, currentOffMeshLinkData.endPos.ModifyReplaceValues(y: GetHumanoidController().GetPosition().y));
				// Moves on once the end point, taken at the character's own height, is less than
				// 15 degrees off forward.
				if (angle < 15.0f) {
					jumpState = JumpState.ACTIVATE_JUMPING;
				}
				break;
			case JumpState.ACTIVATE_JUMPING:
				ActivateJumpState();
				jumpState = JumpState.ACTIVATING_JUMPING;
				break;
			case JumpState.ACTIVATING_JUMPING:
				// The agent is only allowed onto the link after the animator reaches a state
				// tagged JumpMode, so movement starts together with the animation.
				if (GetAnimator().GetCurrentAnimatorStateInfo(jumpModeLayer).IsTag("JumpMode"))
				{
					GetNavMeshAgent().autoTraverseOffMeshLink = true;
					GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(GetGameObject(), ManagerMusicSettings.MusicType.Jump_Circle, false, 0.4f);
					jumpState = JumpState.JUMPING_START;
				}
				break;
			case JumpState.JUMPING_START:
				// With animation speed 1, jumpValue reaches 0.5 after 0.5 s. Meanwhile speed falls
				// from 15 at 20 per second to 15 - 20*0.5 = 5, matching the middle value that then
				// replaces it.
				jumpValue += Time.deltaTime * jumpAnimationSpeed;
				jumpSpeedValue -= Time.deltaTime * jumpSpeedReduceSpeedInStart;
				if (jumpValue >= 0.5) {
					jumpSpeedValue = jumpSpeedMiddleValue;
					jumpValue = 0.5f;
					jumpState = JumpState.JUMPING_FINISH_ACTIVATE;
				}
				GetNavMeshAgent().speed = jumpSpeedValue;
				GetAnimator().SetFloat(hashJump, jumpValue);
				break;
			}
		} else {
			// If the agent leaves the link before the midpoint, the jump snaps to 0.5 and speed to
			// 5 so the landing half still plays.
			if (jumpState == JumpState.JUMPING_START) {
				jumpSpeedValue = jumpSpeedMiddleValue;
				jumpValue = 0.5f;
				jumpState = JumpState.JUMPING_FINISH_ACTIVATE;
			}
			switch (jumpState) {
			case JumpState.JUMPING_FINISH_ACTIVATE:
				jumpState = JumpState.JUMPING_FINISHING;
				break;
			case JumpState.JUMPING_FINISHING:
				// The second half takes another 0.5 s from 0.5 to 1. In this phase jumpSpeedValue
				// is not written to the agent.
				jumpValue += Time.deltaTime * jumpAnimationSpeed;
				jumpSpeedValue -= Time.deltaTime * jumpSpeedReduceSpeedInEnd;
				// The flag limits the circle and sound to one per jump. ActivateJumpState clears
				// it for the next jump.
				if (!jumpEndSignalCreated && jumpValue >= 0.7) {
					jumpEndSignalCreated = true;
					GroundSignalsAnimationSimpleCircle groundSignalsAnimationSimpleCircle = ObjectReferences.groundSignalsManager.GetAnimationPoolContainer<GroundSignalsAnimationSimpleCircle>().GetObject();
					groundSignalsAnimationSimpleCircle.Activete(GetHumanoidController().GetPosition().ModifyAddValues(y: signalModifyPossitionY), 2.0f, 2.0f);
					GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(GetGameObject(), ManagerMusicSettings.MusicType.Jump_Circle, false, 0.4f);
				}
				if (jumpValue >= 1.0f) {
					jumpValue = 1.0f;
					jumpState = JumpState.JUMPING_END;
				}
				GetAnimator().SetFloat(hashJump, jumpValue);
				break;
			case JumpState.JUMPING_END:
				Reset();
				// After a jump toward a death-match point, the forced move is cleared. For the
				// team-1 player, the camera also resumes following.
				if (GetHumanoidController().GetCurrentMoveToPoint().IfDeathMatchPoint()) {
					GetHumanoidController().ResetMoveToMust();
					if (GetHumanoidController().GetGameObjectType() == GameObjectTypes.GameObjectType.PLAYER && GetHumanoidController().GetTeamType() == TeamType.TEAM_1) {
						ObjectReferences.cameraController.StartTargetFollow();
					}
				}
				break;
			}
		}
		UpdateInherit();
	}

	protected abstract void UpdateInherit ();

	public void Pause ()
	{
		PauseInherit();
	}

	public void Resume ()
	{
		ResumeInherit();
	}

	protected abstract void PauseInherit();

	protected abstract void ResumeInherit();

	private void ActivateJumpState ()
	{
		GetAnimator().SetFloat(hashJump, 0);
		GetAnimator().SetBool(hashJumpMode, true);
		jumpValue = 0.0f;
		jumpEndSignalCreated = false;
		jumpSpeedValue = jumpSpeedStartValue;
	}

	public bool IfJumpModeActive()
	{
		return jumpState != JumpState.NONE;
	}

	public bool IfJCanReceiveDamage ()
	{
		// Damage is blocked only during JUMPING_START and JUMPING_FINISH_ACTIVATE, so the
		// character can be hit while rotating, activating or landing.
		return !(jumpState == JumpState.JUMPING_START || jumpState == JumpState.JUMPING_FINISH_ACTIVATE);

	}

	public void Reset ()
	{
		jumpState = JumpState.NONE;
		GetNavMeshAgent().autoTraverseOffMeshLink = false;
		// hashJumpMode is still 0 if Reset runs before Start, so it is computed here on demand.
		if(hashJumpMode == 0 ){
			hashJumpMode = Animator.StringToHash("JumpMode");
		}
		GetAnimator().SetBool(hashJumpMode, false);
		// The link is re-enabled only if this component disabled it, and only once.
		if (offMeshLinkDataDisabled) {
			offMeshLinkDataDisabled = false;
			currentOffMeshLinkData.offMeshLink.activated = true;
		}
	}

	public Animator GetAnimator()
	{
		return this.hashAnimator ?? (this.hashAnimator = GetComponent<Animator>());
	}

	public NavMeshAgent GetNavMeshAgent()
	{
		return this.hashNavMeshAgent ?? (this.hashNavMeshAgent = GetComponent<NavMeshAgent>());
	}

	public Transform GetTransform()
	{
		return this.hashTransform ?? (this.hashTransform = this.transform);
	}

	public GameObject GetGameObject()
	{
		return this.hashGameObject ?? (this.hashGameObject = this.gameObject);
	}
	protected CALRALIO.Humanoid.HumanoidController GetHumanoidController()
	{
		return humanoidController ?? (humanoidController =  GetComponent<CALRALIO.Humanoid.HumanoidController>());
	}

	protected abstract void JumpingStateChangedInherit(JumpState jumpState);
}
