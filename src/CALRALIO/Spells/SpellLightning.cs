/*
 * Draws a lightning beam that grows from its origin to a target, shrinks back onto it, then heals
 * or damages that target and may jump on to another. Update, called by the owner each frame,
 * drives this cycle through currentDistPercent, which rises at 4 per second to 1 and then falls
 * back to 0. Each reached target is recorded in damagedHumanoidController. ChangeTarget then picks
 * the nearest living, untouched humanoid on the same team within range. The chain ends in Destroy,
 * which releases the sprite controller and raises OnDestroyEvent.
 */
using System.Collections.Generic;
using System.Linq;
using CALRALIO.Bot;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Types.GameObjectTypes;
using CALRALIO.Types.SpellAnimationTypes;
using CALRALIO.Types.SpellTypes;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;
using Random = UnityEngine.Random;

namespace CALRALIO.Spells
{
	public class SpellLightning : SpellBase
	{
		#region Private variables
		Vector3 currentPosition;

		Vector3 targetPosition;
		HumanoidController targetHumanoidController;
		HumanoidController prevHumanoidController;

		/// <summary>
		/// The fraction, from 0 to 1, of the beam length currently shown.
		/// </summary>
		float currentDistPercent;
		bool humanoidReached;

		float positionY;
		List<HumanoidController> damagedHumanoidController;
		int team;
		bool isHeal;
		bool tutorialMode;
		#endregion

		public SpellLightning(Vector3 position, HumanoidController targetHumanoidController, bool isHeal, int team, bool tutorialMode)
		{
			damagedHumanoidController = new List<HumanoidController>();
			this.targetHumanoidController = targetHumanoidController;
			this.isHeal = isHeal;
			this.team = team;
			this.tutorialMode = tutorialMode;
			// The beam height is taken once from the first target and reused for every later leg:
			// +0.94 for the three character types, ground height for robots, and 0 for any type
			// not listed.
			switch(targetHumanoidController.GetGameObjectType())
			{
				case GameObjectType.PLAYER:
				case GameObjectType.SOLDER:
				case GameObjectType.GENERAL:
					positionY = this.targetHumanoidController.GetPosition().y + 0.94f;
					break;
				case GameObjectType.ROBOT:
					positionY = this.targetHumanoidController.GetPosition().y;
					break;
				case GameObjectType.ROBOT_SUPPORT:
					positionY = this.targetHumanoidController.GetPosition().y;
					break;
			}

			currentPosition = position.ModifyReplaceValues(y: positionY);
			simpleSpellController.SetSpellAnimationParameters(SpellAnimationType.LIGHTNING_2, 0, 31);
			simpleSpellController.SetSpriteContainerRotation(new Quaternion(0.5f, -0.5f, 0.5f, 0.5f));
			simpleSpellController.SetLocalPosition(currentPosition);
			simpleSpellController.SetLocalScale(new Vector3(1.4f, 1.4f, 1.4f));
			simpleSpellController.SetSpriteContainerLocalPosition(new Vector3(0, 0, -0.6f));
			simpleSpellController.SetCurrentFrame(0);
			GameEngineBase.GetInstance().GetManager<MainMenuScene.ManagerMusic>().PlayAudioClip(simpleSpellController.GetGameObject(), MainMenuScene.ManagerMusicSettings.MusicType.Spell_Lightning_damage, false, 0.5f);
			if(this.isHeal)
			{
				simpleSpellController.SetColor(new Color(0.15f, 1, 0.15f));
			}
			simpleSpellController.SetChangeDelay(0.02f);

			currentDistPercent = 0;
		}

		public delegate void SpellLightningDelegate(SpellLightning script);
		public event SpellLightningDelegate OnDestroyEvent; 

		public void Update()
		{
			bool targetDamaged = false;
			bool shotFinished = false;

			// At 4 per second the beam takes 0.25 s to extend and 0.25 s to retract.
			if(humanoidReached)
				currentDistPercent -= Time.deltaTime * 4;
			else
				currentDistPercent += Time.deltaTime * 4;
			
			if(targetHumanoidController != null)
			{
				// targetPosition keeps the last known position after the target dies or leaves the
				// pool, so the beam still ends there.
				targetPosition = targetHumanoidController.GetPosition();
				if(targetHumanoidController.IfDead() || !targetHumanoidController.PoolIfObjectActive())
					targetHumanoidController = null;
			}
			if(prevHumanoidController != null)
			{
				// After a jump, the beam origin follows the previous target.
				currentPosition = prevHumanoidController.GetPosition().ModifyReplaceValues(y: positionY);
				simpleSpellController.SetLocalPosition(currentPosition);
				if(prevHumanoidController.IfDead() || !prevHumanoidController.PoolIfObjectActive())
					prevHumanoidController = null;
			}


			if(!humanoidReached && currentDistPercent >= 1)
			{
				currentDistPercent = 1;
				humanoidReached = true;
				// Recording the target on arrival keeps ChangeTarget from choosing it again.
				if(targetHumanoidController != null)
					damagedHumanoidController.Add(targetHumanoidController);
			}
			else if(humanoidReached && currentDistPercent <= 0)
			{
				currentDistPercent = 0;
				shotFinished = true;
				// The effect lands only when the beam has fully retracted. A target lost during
				// the leg gets nothing, and the shot just ends.
				if(targetHumanoidController != null)
				{
					
					if(isHeal)
					{
						const int minDamage = 50;
						int curDamage = minDamage;
						if(!tutorialMode)
							BattleStatisticObject.GetInstance().AddHeal(SpellType.LIGHTNING_HEAL, team, targetHumanoidController.GetTeam(), curDamage, targetHumanoidController.GetHealthInPercent());
						targetHumanoidController.AddHealth(curDamage, true);
					}
					else
					{
						const int minDamage = 80;
						int curDamage = minDamage;
						if(!tutorialMode)
						{
							BattleStatisticObject.GetInstance().AddDamage(SpellType.LIGHTNING_ELECTRIC, team, targetHumanoidController.GetTeam(), curDamage);
							targetHumanoidController.DamageMadeByPlayer(team);
						}
						targetHumanoidController.Damage(curDamage, true);
					}
					
					targetDamaged = true;
				}
			}

			SetContainerRotation();

			float distBetweenObjects = Vector3.Distance(targetPosition, currentPosition);
			const float birdDist = 1.26f;
			// Example: with ends 2.52 apart and currentDistPercent 0.5, distanceScale is 2 and the
			// z scale is about 1.
			float distanceScale = distBetweenObjects / birdDist;
			float scale = distanceScale * currentDistPercent;
			simpleSpellController.SetLocalScale(new Vector3(1.4f, 1.4f, scale));

			if(humanoidReached)
			{
				// While retracting, the tail slides from currentPosition at percent 1 to
				// targetPosition at percent 0, so the beam collapses onto the target.
				Vector3 changedVector = targetPosition + (currentPosition - targetPosition) * currentDistPercent;
				simpleSpellController.SetLocalPosition(changedVector.ModifyReplaceValues(y: positionY));
			}

			// A new target restarts the cycle from percent 0, with the old target as the origin.
			if(targetDamaged && ChangeTarget())
			{
				humanoidReached = false;
				shotFinished = false;
			}

			// This is the real distance, not squared, so ends more than 8 units apart stop the
			// beam.
			if(distBetweenObjects > 8)
				Destroy();

			if(shotFinished)
				Destroy();
		}

		public void Pause()
		{
			
		}

		public void Resume()
		{

		}

		#region Private helper methods

		void Destroy()
		{
			// The null check lets Destroy be entered more than once without deactivating the
			// controller twice.
			if(simpleSpellController != null)
			{
				simpleSpellController.Deactivate();
				simpleSpellController = null;
			}

			if(OnDestroyEvent != null)
			{
				OnDestroyEvent(this);
			}
		}

		/// <summary>
		/// Called only after a hit, so targetHumanoidController is non-null here.
		/// </summary>
		bool ChangeTarget()
		{
			HumanoidController newTargetHumanoidController = null;
			float minDist = 3000;

			List<HumanoidController> humanoidControllersList = ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();
			for(int i = humanoidControllersList.Count - 1; i > -1; i--)
			{
				HumanoidController humanoidController = humanoidControllersList[i];
				if(humanoidController.GetTeam() == targetHumanoidController.GetTeam() && !humanoidController.IfDead() && !IfBeenDamaged(humanoidController))
				{
					float dist = (humanoidController.GetPosition() - targetHumanoidController.GetPosition()).sqrMagnitude;
					// Squared distance must be below 70, about 8.37 units from the current target.
					if(dist < 70)
					{
						if(dist < minDist || newTargetHumanoidController == null)
						{
							newTargetHumanoidController = humanoidController;
							minDist = dist;
						}
					}
				}
			}

			if(newTargetHumanoidController != null)
			{
				// The target just hit becomes the origin of the next leg.
				prevHumanoidController = targetHumanoidController;
				targetHumanoidController = newTargetHumanoidController;
				return true;
			}
			
			return false;
		}

		void SetContainerRotation()
		{
			// Heights are zeroed so the angle is measured in the horizontal plane. The result is
			// applied only as a rotation around Y.
			float angle = CALRALIO_Helper.GetAngleBetweenTwoObjects(currentPosition.ModifyReplaceValues(y: 0), new Vector3(0, 0, 1), targetPosition.ModifyReplaceValues(y: 0));
			float turnSide = CALRALIO_Helper.GetTurnSideBetweenVectors(targetPosition, currentPosition, new Vector3(1, 0, 0));
			
			turnSide = CALRALIO_Helper.GetTurnSideBetweenVectors((currentPosition - targetPosition).normalized, new Vector3(0, 0, 1), Vector3.up);
			
			angle *= turnSide; 
			
			angle += 180;
			simpleSpellController.GetTransform().localRotation = UnityEngine.Quaternion.Euler(0, angle, 0);
		}

		bool IfBeenDamaged(HumanoidController humanoidController)
		{
			// Tests membership against every humanoid reached so far in this chain.
			return damagedHumanoidController.Any(humanoid => humanoidController == humanoid);
		}
		#endregion

	}
}
