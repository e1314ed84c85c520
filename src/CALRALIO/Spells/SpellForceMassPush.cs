/*
 * Plays a camera-facing push effect. When its animation reaches the last frame, it releases the
 * sprite controller and knocks every living humanoid within range away from the center. Damage
 * falls off with distance as in the pull spell, but it starts at 50 with no cap. No team filter or
 * statistics apply here, and each hit also removes the speed-reduction modifier.
 */
using System.Collections.Generic;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Types.GameObjectTypes;
using CALRALIO.Types.SpellAnimationTypes;
using CALRALIO.Types.SpellTypes;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;

namespace CALRALIO.Spells
{
	public class SpellForceMassPush : SpellBase
	{
		#region Private variables
			Vector3 position;
		#endregion

		public SpellForceMassPush(Vector3 position)
		{
			this.position = position;
			
			simpleSpellController.SetSpellAnimationParameters(SpellAnimationType.SPELL_2, 0, 32);
			simpleSpellController.SetSpriteContainerRotation(ObjectReferences.cameraController.GetTransform().rotation);
			simpleSpellController.SetLocalPosition(this.position);
			simpleSpellController.SetLocalScale(new Vector3(1.4f, 1.4f, 1.4f));
			simpleSpellController.SetChangeDelay(0.02f);

			simpleSpellController.OnFinalSpriteReachedAction += ListenerFinalSpriteReachedAction;
		}

		/// <summary>
		/// Deactivate clears all subscriptions, so this runs once. position lives in this object
		/// and stays usable after the controller is released.
		/// </summary>
		void ListenerFinalSpriteReachedAction(SimpleSpellController script)
		{
			simpleSpellController.Deactivate();
			simpleSpellController = null;

			const int radius = 20;

			List<HumanoidController> humanoidControllersList = ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();
			for(int i = humanoidControllersList.Count - 1; i > -1; i--)
			{
				const int minDamage = 50;
				int curDamage = minDamage;
				HumanoidController humanoidController = humanoidControllersList[i];
				if(humanoidController.IfDead()) continue;

				// The vector points from the center to the humanoid, so the force pushes outward.
				Vector3 directionVector = humanoidController.GetPosition() - position;
				float distance = directionVector.sqrMagnitude;
				// Squared distance must be below 20, about 4.47 units. Example: squared distance
				// 10 gives colPow 0.5, so 50 becomes 40 and then 20.
				if(distance < radius)
				{
					float colPow = 1 - distance / radius;
					if(colPow < 0.3f) curDamage = (int)(curDamage * 0.5f);
					else if(colPow < 0.6f) curDamage = (int)(curDamage * 0.8f);
					curDamage = (int)(curDamage * colPow);

					if(curDamage > 0)
					{
						int power = 900;

						humanoidController.Damage(curDamage, true);
						Vector3 normalizedDirection = directionVector.normalized;

						// The force is 1800 for every affected humanoid.
						power *= 2;
						if(humanoidController.GetGameObjectType() == GameObjectType.SOLDER || humanoidController.GetGameObjectType() == GameObjectType.GENERAL || humanoidController.GetGameObjectType() == GameObjectType.PLAYER)
							((Bot.BotController) humanoidController).ExplosionAction(normalizedDirection, power);

						humanoidController.AddForce(normalizedDirection, power);
						humanoidController.RemoveModifier(Types.ModifierTypes.ModifierType.SPEED_REDUCE);
					}
				}
			}
		}
	}
}
