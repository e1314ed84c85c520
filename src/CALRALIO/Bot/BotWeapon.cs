using UnityEngine;
using CALRALIO.Types.SpellTypes;
using CALRALIO.Humanoid;

namespace CALRALIO.Bot {
	public class BotWeapon : HumanoidWeapon {

		/// <summary>
		/// Set in ActivateShotAnimationInherit and read every IK pass; it keeps its last value
		/// between shots.
		/// </summary>
		AvatarIKGoal shootingHand;
		int hashHandWeight, hashIsShootingLeftHand, hashIsShootingRightHand;
		Vector3 handThrowVector = new Vector3 ();
		
		protected override void StartInherit () {
		
			this.shotDelay = 0.5f;

			this.spellContainer.AddAutoGenerateSpell (
				SpellType.FIRE_BULLET, 1, 2f);
	
			this.hashHandWeight = Animator.StringToHash ("HandWeight");
			this.hashIsShootingLeftHand = Animator.StringToHash ("IsShootingLeftHand");
			this.hashIsShootingRightHand = Animator.StringToHash ("IsShootingRightHand");					
		}

		private void OnAnimatorIK (int layerIndex) {
			this.GetAnimator ().SetIKPosition (this.shootingHand, 
			                                   this.GetHumanoidController ().GetPosition () + this.handThrowVector + Vector3.up * 1.5f); 
				
			float handWeight = this.GetAnimator().GetFloat(hashHandWeight);
			this.GetAnimator().SetIKPositionWeight(shootingHand, handWeight);
		}
	
		protected override void ListenerAnimationShotEventInherit (SpellType spellType) {}

		protected override void ActivateShotAnimationInherit (SpellType spellType) {
			int isShootingHand;
			Vector3 toTargetPosition = 
				this.GetTransform().InverseTransformPoint(this.GetHumanoidController().GetPosition() + this.handThrowVector);
			
			// A negative local x means the aim point is on the bot's left, so the left-hand bool
			// and IK goal are used.
			if (toTargetPosition.x < 0) {
				isShootingHand = hashIsShootingLeftHand;
				this.shootingHand = AvatarIKGoal.LeftHand;
			} else {
				isShootingHand = hashIsShootingRightHand;
				this.shootingHand = AvatarIKGoal.RightHand;	
			}

			this.GetAnimator ().SetBool (isShootingHand, true);

			// FORCE_PUSH throws straight along the owner's facing; every other spell points at the
			// current target, which this branch reads without a null check.
			if (spellType == SpellType.FORCE_PUSH) {
				this.handThrowVector = this.GetHumanoidController ().GetTransform ().forward;
			} else {
				HumanoidController target = this.GetHumanoidController ().GetTarget ();
				this.handThrowVector = (target.GetPosition () - this.GetHumanoidController ().GetPosition ()).normalized;
			}
		}
	}
}
