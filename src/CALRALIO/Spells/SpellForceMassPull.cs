/*
 * Plays a one-shot pull effect at a point: it sets up the pooled spell sprite, plays its sound and
 * hooks two animation events. Once the animation passes frame 4, ListenerSpriteChanged damages the
 * caster's enemies within range, pulls them toward the center and adds confusion, and it does this
 * only once. When the animation lands back on its first frame, the sprite is hidden and the
 * controller is released half a second later.
 */
using System.Collections.Generic;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Types.GameObjectTypes;
using CALRALIO.Types.ModifierTypes;
using CALRALIO.Types.SpellAnimationTypes;
using CALRALIO.Types.SpellTypes;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;

namespace CALRALIO.Spells
{
	public class SpellForceMassPull : SpellBase
	{
		#region Private variables

		private Vector3 position;
		bool isForceActivated;
		int team;
		bool tutorialMode;

		#endregion

		public SpellForceMassPull(Vector3 position, int team, bool tutorialMode)
		{
			this.position = position;
			this.team = team;
			this.tutorialMode = tutorialMode;
			simpleSpellController.SetSpellAnimationParameters(SpellAnimationType.SPELL_2, 0, 14);
			simpleSpellController.SetSpriteContainerRotation(new Quaternion(0.7f, 0, 0, 0.7f));
			simpleSpellController.SetLocalPosition(this.position);
			simpleSpellController.SetLocalScale(new Vector3(2.4f, 2.4f, 2.4f));
			simpleSpellController.SetCurrentFrame(0);
			simpleSpellController.SetChangeDelay(0.02f);
			GameEngineBase.GetInstance().GetManager<MainMenuScene.ManagerMusic>().PlayAudioClip(simpleSpellController.GetGameObject(), MainMenuScene.ManagerMusicSettings.MusicType.Spell_Mass_Pull, false, 0.8f);

			simpleSpellController.OnSpriteChanged += ListenerSpriteChanged;
			simpleSpellController.OnFinalSpriteShownAction += ListenerFinalSpriteShownAction;
		}

		void ListenerFinalSpriteShownAction(SimpleSpellController script)
		{
			simpleSpellController.OnSpriteChanged -= ListenerSpriteChanged;
			simpleSpellController.OnFinalSpriteShownAction -= ListenerFinalSpriteShownAction;
			
			// HideSprite pauses only frame stepping, so the deferred Deactivate still runs from
			// SimpleSpellController.Update.
			simpleSpellController.HideSprite();
			simpleSpellController.Deactivate(0.5f);
			simpleSpellController = null;
		}

		void ListenerSpriteChanged(SimpleSpellController script)
		{
			// GetCurrentFrame returns the frame before the step being reported. isForceActivated
			// limits the effect to a single frame change.
			if(isForceActivated || simpleSpellController.GetCurrentFrame() <= 4)
				return;
			
			
			isForceActivated = true;
			const int radius = 20;

			List<HumanoidController> humanoidControllersList = ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();
			for(int i = humanoidControllersList.Count - 1; i > -1; i--)
			{
				const int minDamage = 150;
				int curDamage = minDamage;
				HumanoidController humanoidController = humanoidControllersList[i];
				// Dead humanoids, the caster's own team and humanoids in jump mode are not
				// affected.
				if(humanoidController.IfDead() || humanoidController.GetTeam() == team || humanoidController.GetBotJumpMode().IfJumpModeActive()) continue;

				// The vector points from the humanoid to the spell center, so the force pulls
				// inward.
				Vector3 directionVector = position - humanoidController.GetPosition();
				float distance = directionVector.sqrMagnitude;
				// radius is compared with the squared distance, so the reach is about 4.47 units
				// (the square root of 20).
				if(distance < radius)
				{
					// Example: squared distance 10 gives colPow 0.5, so 150 becomes 120 and then
					// 60. Squared distance 15 gives 0.25, so 75 and then 18. Squared distance 5
					// gives 0.75, so 112, which is capped to 100 below.
					float colPow = 1 - distance / radius;
					if(colPow < 0.3f) curDamage = (int)(curDamage * 0.5f);
					else if(colPow < 0.6f) curDamage = (int)(curDamage * 0.8f);
					curDamage = (int)(curDamage * colPow);

					if(curDamage > 0)
					{
						if(curDamage > 100)
							curDamage = 100;
						float power = 500;
						// Tutorial casts still damage and pull, but they record no statistics and
						// no attribution to the caster's team.
						if(!tutorialMode)
						{
							BattleStatisticObject.GetInstance().AddDamage(SpellType.FORCE_MASS_PULL, team, humanoidController.GetTeam(), curDamage);
							humanoidController.DamageMadeByPlayer(team);
						}
						humanoidController.Damage(curDamage, true);
						Vector3 normalizedDirection = directionVector.normalized;

						// The final force is 750 for every affected humanoid.
						power *= 1.5f;
						// These three types are cast to BotController so their explosion reaction
						// runs before the force is applied.
						if(humanoidController.GetGameObjectType() == GameObjectType.SOLDER || humanoidController.GetGameObjectType() == GameObjectType.GENERAL || humanoidController.GetGameObjectType() == GameObjectType.PLAYER)
							((Bot.BotController) humanoidController).ExplosionAction(normalizedDirection, power);

						humanoidController.AddForce(normalizedDirection, power);
						humanoidController.AddModifier(ModifierType.CONFUSION, -1);
					}
				}
			}
		}
	}
}
