/*
 * Temporarily hands a bot's main model to a separate Animator for a roll, a death or a post-death
 * pose reset. Each action enables this animator, disables the bot's own, fires a trigger, plays
 * the Empty state, records currentAnimation and starts a deactivate timer through Activate.
 * IfActive must be polled: once the timer is ready it applies that animation's end effect,
 * restores the saved local pose and gives control back to the bot's animator. UpdateState sinks
 * the body near the end of a death and starts a death that was requested while another animation
 * was playing.
 */
using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.Bot {
	public class MainModelAnimator {
		
		public enum CurrentAnimation {
			NONE = 0,
			ROLL = 1,
			DIE = 2,
			NORMALIZE_AFTER_DIE = 3
		}

		public enum RollSide {
			RIGHT = 0,
			LEFT = 1,
			FORWARD = 2,
			BACL = 3
		}

		private Animator animator;
		private BotController botController;
		private Transform mainModel;
		private Vector3 defaultPosition;
		private Quaternion defaultRotation;

		private bool isActive = false;
		/// <summary>
		/// Measures how long the current animation keeps control; Pause and Resume forward to it.
		/// </summary>
		private CALRALIO_Timer deactivateTimer;
		
		private int hashRollActivate, hashRollId, hashDieAction, hashAnimationEmpty;
		private int hashNormalizePoseAfterDie;

		private CurrentAnimation currentAnimation = CurrentAnimation.NONE;
		/// <summary>
		/// Set when DieAction is called during another animation; UpdateState replays the death
		/// once IfActive has reset currentAnimation to NONE.
		/// </summary>
		private bool activateDieState = false;
		
		private bool hideBodyActivated = false;

		public MainModelAnimator(Animator animator, Transform mainModel, BotController botController) {
			this.animator = animator;
			this.botController = botController;
			this.mainModel = mainModel;

			this.hashRollActivate = Animator.StringToHash ("RollActivate");
			this.hashRollId = Animator.StringToHash ("RollId");
			this.hashDieAction = Animator.StringToHash ("DieAction");
			this.hashNormalizePoseAfterDie = Animator.StringToHash ("NormalizePoseAfterDie");

			this.hashAnimationEmpty = Animator.StringToHash ("Empty");

			this.currentAnimation = MainModelAnimator.CurrentAnimation.NONE;
			this.deactivateTimer = new CALRALIO_Timer ();
		}

		public void UpdateState() {
			if (this.currentAnimation == CurrentAnimation.DIE) {
				// Latches once the remaining time drops below the threshold, so the body keeps
				// sinking for the rest of the death.
				if (!this.hideBodyActivated && this.GetDeactivateTimeLeft () < DURATION.SECOND * 2.5 * 1000) {
					this.hideBodyActivated = true;
				}

				if (this.hideBodyActivated) {
					// Translate defaults to the model's local space: a downward step of 0.5 units
					// per second, for example 0.5 units over one second.
					this.mainModel.Translate (new Vector3 (0, -0.5f, 0) * Time.deltaTime);
				}
				return;
			}
			
			if (this.currentAnimation == CurrentAnimation.NONE && this.activateDieState) {
				this.activateDieState = false;
				this.DieAction ();
			}
		}

		public void Pause() {
			this.deactivateTimer.Pause ();
		}

		public void Resume() {
			this.deactivateTimer.Resume ();
		}

		public bool IfActive() {
			if (!this.isActive)
				return false;

			if (this.deactivateTimer.IfReady ()) {
				this.isActive = false;

				// End effects: death hides the mesh, stops movement and deactivates the bot;
				// normalize shows the mesh again; roll gives movement back.
				if (this.currentAnimation == CurrentAnimation.DIE) {
					this.botController.GetMeshRenderer().enabled = false;
					this.botController.DisableMovement();
					this.botController.Deactivate();
				} else if (this.currentAnimation == CurrentAnimation.NORMALIZE_AFTER_DIE) {
					this.botController.EnableMeshRender();
				} else if (this.currentAnimation == CurrentAnimation.ROLL) {
					this.botController.EnableMovement(true);
				}
				
				this.currentAnimation = CurrentAnimation.NONE;
				this.hideBodyActivated = false;

				// Restores the pose saved by the first Activate, undoing any offset left by root
				// motion or the death sinking.
				this.mainModel.localPosition = this.defaultPosition;
				this.mainModel.localRotation = this.defaultRotation;

				this.animator.enabled = false;
				this.botController.GetAnimator().enabled = true;
			}
			
			return this.isActive;
		}

		public void ExplosionRollAction(Vector3 forceVector) {
			float angle = CALRALIO_Helper.GetAngleBetweenTwoObjects (this.botController.GetPosition (),
			                                                      this.botController.GetTransform().forward,
			                                                      this.botController.GetPosition().ModifyAddValues(forceVector));
				
			MainModelAnimator.RollSide rollSide;
			// Angles strictly between 45 and 130 give a side roll; above 130 gives BACL;
			// everything else, including exactly 45 or 130, gives FORWARD.
			if(angle > 45 && angle < 130) {
				// A force arriving from the bot's left (negative local x) rolls it RIGHT, and one
				// from the right rolls it LEFT.
				if(this.botController.GetTransform().InverseTransformPoint(this.botController.GetPosition() + forceVector).x < 0) {
					rollSide = MainModelAnimator.RollSide.RIGHT;
				} else {
					rollSide = MainModelAnimator.RollSide.LEFT;
				}
			} else if(angle > 130) {
				rollSide = MainModelAnimator.RollSide.BACL;
			} else {
				rollSide = MainModelAnimator.RollSide.FORWARD;
			}

			this.ExplosionRollAction(rollSide);
		}

		public void ExplosionRollAction(RollSide rollSide) {
			// Unlike DieAction, a roll requested during another animation is dropped, not queued.
			if (this.currentAnimation != CurrentAnimation.NONE)
				return;

			this.animator.enabled = true;
			this.botController.GetAnimator().enabled = false;
			
			this.animator.SetTrigger(this.hashRollActivate);
			// The enum's integer value (RIGHT 0, LEFT 1, FORWARD 2, BACL 3) selects the roll clip.
			this.animator.SetInteger(this.hashRollId, (int)rollSide);
			this.animator.Play(this.hashAnimationEmpty);
			this.currentAnimation = CurrentAnimation.ROLL;
			this.botController.DisableMovement(false);
			
			this.Activate (DURATION.SECOND * 1.2f);
		}

		public void DieAction() {
			if (this.currentAnimation != CurrentAnimation.NONE) {
				this.activateDieState = true;
				return;
			}

			this.animator.enabled = true;
			this.botController.GetAnimator().enabled = false;
			
			this.animator.SetTrigger (this.hashDieAction);
			this.animator.Play(this.hashAnimationEmpty);
			this.currentAnimation = CurrentAnimation.DIE;

			this.Activate(DURATION.SECOND * 5f);
		}

		/// <summary>
		/// Runs whatever animation is current and clears any pending death, so a queued death will
		/// not replay afterwards.
		/// </summary>
		public void NormalizePoseAfterDie() {
			this.animator.enabled = true;
			this.activateDieState = false;
			
			this.botController.GetAnimator().enabled = false;
			
			this.animator.SetTrigger(this.hashNormalizePoseAfterDie);
			this.animator.Play(this.hashAnimationEmpty);
			this.currentAnimation = CurrentAnimation.NORMALIZE_AFTER_DIE;
			
			this.Activate (DURATION.SECOND * 0.5f);
		}

		public CurrentAnimation GetCurrentAnimation() {
			return this.currentAnimation;
		}

		public double GetDeactivateTimeLeft() {
			return this.deactivateTimer.GetLeftTimeInMs ();
		}

		/// <summary>
		/// The pose is saved only when not already active, so chained actions keep the first saved
		/// pose; the timer restarts on every call.
		/// </summary>
		private void Activate(float deactivateTime) {
			if (!this.isActive) {
				this.defaultPosition = this.mainModel.localPosition;
				this.defaultRotation = this.mainModel.localRotation;
				this.isActive = true;
			}
			this.deactivateTimer.Wait (deactivateTime);
		}
	}

}
