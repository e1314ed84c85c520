/*
 * Abstract movement component for a humanoid. While the controller is neither paused nor out of
 * fight mode, OnAnimatorMove eases a stored velocity toward the subclass's moveInput and blends it
 * with the animator's root-motion delta to move the transform. Update runs the subclass's
 * per-frame logic through UpdateInherit, but only when not paused. Subclasses supply the settings
 * object and can call UpdateLocomotionAnimationParameters to feed the agent's velocity into the
 * "X" and "Z" animator floats. Rotate and the RotateToTarget overloads turn the character about
 * the vertical axis by one step per call.
 */
using UnityEngine;
using CALRALIO.Interfaces;
using CALRALIO.Bullets;
using CALRALIO.Types;
using CALRALIO.Core;

namespace CALRALIO
{
	namespace Humanoid
	{
		public abstract class HumanoidMove : MonoBehaviour
		{
			private HumanoidController humanoidController;
			protected Vector3 moveBlend;
			protected Vector3 moveInput;
			private Vector3 velocity;
			private Animator hashAnimator;
			private Transform hashTransform;
			private int hashX;
			private int hashZ;
			protected abstract Interfaces.IHumanoidMoveSettings GethumanoidMoveSettings();

			private void Start ()
			{
				hashX = Animator.StringToHash ("X");
				hashZ = Animator.StringToHash ("Z");
			}

			private void Update ()
			{
				if (GetHumanoidController().IfPaused ()) {
					return;
				}
				UpdateInherit();
			}

			private void OnAnimatorMove ()
			{
				if (GetHumanoidController().IfPaused ()) {
					return;
				}
				if (!GetHumanoidController().IfFightMode ()) {
					return;
				}
				// moveInput is clamped to length 1, turned from local into world space and scaled
				// by move speed. The Lerp factor deltaTime*blendSpeed makes velocity approach that
				// target gradually. For example, blend speed 10 at 60 fps closes about 1/6 of the
				// remaining gap each frame.
				velocity = Vector3.Lerp (velocity, GetTransform().rotation * Vector3.ClampMagnitude (moveInput, 1.0f) * GethumanoidMoveSettings().GetMoveSpeed(), Time.deltaTime * GethumanoidMoveSettings().GetBlendSpeed());
				// Vector3.Lerp clamps its weight to 0..1. A weight of 0 moves only by the scripted
				// velocity for this frame, 1 only by the animator's deltaPosition, and values
				// between mix the two linearly.
				Vector3 move = Vector3.Lerp (velocity * Time.deltaTime, GetAnimator().deltaPosition, GethumanoidMoveSettings().GetRootMotionWeight());
				GetTransform().position += move;
			}

			public void RotateToTarget (Transform target)
			{
				Rotate((target.position - GetTransform().position).normalized);
			}

			public void RotateToTarget (Vector3 position)
			{
				Rotate((position - GetTransform().position).normalized);
			}

			/// <summary>
			/// Atan2(x, z) of the local direction gives the signed yaw in degrees, positive toward
			/// the character's right. The step is proportional to the remaining angle. Beyond the
			/// max angle, the clamp forces a step large enough to leave at most max angle. For
			/// example, angle 100 with max 30 turns at least 70 this call, and angle -100 turns at
			/// most -70.
			/// </summary>
			public void Rotate (Vector3 faceDirection)
			{
				Vector3 relative = GetTransform().InverseTransformDirection(faceDirection);
				float angle = Mathf.Atan2(relative.x, relative.z) * Mathf.Rad2Deg;
				float rotate = angle * Time.deltaTime * GethumanoidMoveSettings().GetRotateSpeed();
				if (angle > GethumanoidMoveSettings().GetMaxAngle()) {
					rotate = Mathf.Clamp (rotate, angle - GethumanoidMoveSettings().GetMaxAngle(), rotate);
				} else if (angle < -GethumanoidMoveSettings().GetMaxAngle()) {
					rotate = Mathf.Clamp (rotate, rotate, angle + GethumanoidMoveSettings().GetMaxAngle());
				}
				GetTransform().Rotate (Vector3.up, rotate);
			}

			/// <summary>
			/// A zero agent velocity normalizes to zero, so both parameters become 0. The helpers
			/// give the angle between forward and world +Z and the side it lies on. Their signed
			/// product rotates the direction about up before x and z go to the animator.
			/// </summary>
			protected void UpdateLocomotionAnimationParameters ()
			{
				Vector3 vector = GetHumanoidController().GetNavMeshAgent().velocity.normalized;
				float angle = CALRALIO_Helper.GetAngleBetweenTwoObjects(GetHumanoidController().GetPosition(), GetTransform().forward, GetHumanoidController().GetPosition().ModifyAddValues(new Vector3(0.0f, 0.0f, 1.0f)));
				float side = CALRALIO_Helper.GetTurnSideBetweenVectors(GetTransform().forward, new Vector3(0.0f, 0.0f, 1.0f), Vector3.up);

				vector = vector.ModifyAngle(angle * side, Vector3.up);
				GetAnimator().SetFloat (hashX, vector.x);
				GetAnimator().SetFloat (hashZ, vector.z);
			}

			protected abstract void UpdateInherit ();

			public HumanoidController GetHumanoidController()
			{
				return humanoidController ?? (humanoidController = GetComponent<HumanoidController>());
			}

			public Animator GetAnimator()
			{
				return hashAnimator ?? (hashAnimator = GetComponent<Animator>());
			}

			public Transform GetTransform()
			{
				return this.hashTransform ?? (this.hashTransform = this.transform);
			}
		}
	}
}
