/*
 * A fire fall bullet whose impact damages every living, non-jumping humanoid within a squared
 * radius and scales that damage by distance. It pushes the targets away and, for player-owned
 * shots, records statistics and strips speed and shield modifiers before the bullet deactivates.
 */
using CALRALIO.Bot;
using CALRALIO.Core;
using CALRALIO.Core.PoolManager;
using CALRALIO.Humanoid;
using CALRALIO.Modules;
using CALRALIO.Types.BulletTypes;
using CALRALIO.Types.GameObjectTypes;
using CALRALIO.Types.ModifierTypes;
using UnityEngine;

namespace CALRALIO.Bullets
{
	public class FallBulletFire : FallBullet
	{
		/// <summary>
		/// Fixing the type here sends the base rotation update to the fall bullet branch.
		/// </summary>
		public FallBulletFire()
		{
			this.SetBulletType(BulletType.FALL_FIRE_BULLET);
		}

		/// <summary>
		/// A spell controller is requested only while none is held, so a pooled instance keeps it
		/// across reuses. The phase PhaseStart must exist in particlePhases, and reapplying the
		/// current move vector aims the sprite right away.
		/// </summary>
		protected override void ActivateInherit(Vector3 position)
		{
			if (this.simpleSpellController == null)
			{
				this.simpleSpellController = ObjectReferences.spellsManager.GetSimpleSpellController();
				this.simpleSpellController.Activate();
				this.simpleSpellController.SetParent(this.GetTransform());
				this.simpleSpellController.SetSpriteContainerRotation(ObjectReferences.cameraController.GetTransform().rotation);
				this.simpleSpellController.SetLocalPosition(new Vector3(0f, 0.2f, 0f));
				this.simpleSpellController.SetSpriteLayer("SpellsAndBullets");
				this.ActivatePhase("PhaseStart");
				this.SetMoveVector(this.GetMoveVector());
			}
		}

		/// <summary>
		/// other is ignored; FallBullet calls this with null on landing.
		/// </summary>
		protected override void OnTriggerEnter(Collider other)
		{
			var playerKillAlliesСount = 0;
			var botList = ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();
			for (int i = botList.Count - 1; i > -1; i--)
			{
				int num = this.GetDamage();
				var botController = botList[i];
				if (botController.IfDead() || botController.GetBotJumpMode().IfJumpModeActive())
				{
					continue;
				}
				var other2 = botController.GetPosition() - this.GetPosition();
				float num3 = other2.sqrMagnitude;
				// The falloff factor is 1 minus the squared distance over radius, and damage is
				// first cut in tiers. With radius 16 and damage 100, a squared distance of 4 gives
				// 0.75 and 75 damage; 8 gives 0.5, so 80 and then 40; 12 gives 0.25, so 50 and
				// then 12.
				if (num3 < this.radius)
				{
					float num4 = 1f - num3 / this.radius;
					if (num4 < 0.3f)
					{
						num = (int)((float)num * 0.5f);
					}
					else if (num4 < 0.6f)
					{
						num = (int)((float)num * 0.8f);
					}
					num = (int)((float)num * num4);
					if (num > 0)
					{
					    const int explosionForce = 300;
					    if (this.GetOwner() != null && this.GetOwner().GetGameObjectType() == GameObjectType.PLAYER)
						{
							BattleStatisticObject.GetInstance().AddDamage(this.GetBulletType(), this.GetOwner().GetTeam(), botController.GetTeam(), num);
							botController.DamageMadeByPlayer(this.GetOwner().GetTeam());

						    // Damage to the owner's own team counts as negative, so the total
						    // recorded by AddBulletShotInfo is net damage to enemies.
						    if (this.GetOwner().GetTeam() == botController.GetTeam())
						    {
						        playerKillAlliesСount += -num;
						    }
						    else
						    {
                                playerKillAlliesСount += num;
						    }
						}

						botController.Damage(num, true);
						var normalized = other2.normalized;
						// Soldiers, generals and players get the explosion reaction in addition to
						// the push that every hit humanoid receives.
						if (botController.GetGameObjectType() == GameObjectType.SOLDER || 
                            botController.GetGameObjectType() == GameObjectType.GENERAL || 
						    botController.GetGameObjectType() == GameObjectType.PLAYER)
						{
							((BotController)botController).ExplosionAction(normalized, explosionForce);
						}
						botController.AddForce(normalized, explosionForce);
						if (this.GetOwner() != null && this.GetOwner().GetGameObjectType() == GameObjectType.PLAYER)
						{
							if (botController.IfHasModifier(ModifierType.SPEED_INCREASE))
							{
								BattleStatisticObject.GetInstance().RemoveModifier(this.GetOwner().GetTeam(), botController.GetTeam(), ModifierType.SPEED_INCREASE);
								botController.RemoveModifier(ModifierType.SPEED_INCREASE);
							}
							if (botController.IfHasModifier(ModifierType.SHIELD_INCREASE))
							{
								BattleStatisticObject.GetInstance().RemoveModifier(this.GetOwner().GetTeam(), botController.GetTeam(), ModifierType.SHIELD_INCREASE);
								botController.RemoveModifier(ModifierType.SHIELD_INCREASE);
							}
						}
					}
				}
			}

            if (GetOwner() != null && GetOwner().GetGameObjectType() == GameObjectType.PLAYER)
		    {
		        BattleStatisticObject.GetInstance().AddBulletShotInfo(GetBulletType(), GetOwner().GetTeam(), playerKillAlliesСount);

                if (ObjectReferences.gameModule.IfTutorialMode())
                {
                    ObjectReferences.gameModule.TutorialStep(GameModule.TutorialSteps.FALL_BULLET_FIRE);
                }
            }

            // Runs whether or not anything was hit.
            this.Deactevate();
		}
	}
}
