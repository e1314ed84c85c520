/*
 * Heals every living humanoid near the landing point of the falling heal bullet, scaling the
 * amount down with squared distance. ActivateInherit attaches a spell visual once. OnTriggerEnter
 * scans all active humanoids and adds health to each one in range. For player-owned bullets it
 * also clears poison, speed-reduce and confusion modifiers and records heal statistics. It then
 * plays a pooled ground circle animation and deactivates the bullet.
 */
using CALRALIO.Humanoid;
using CALRALIO.Modules;
using CALRALIO.Types.BulletTypes;
using UnityEngine;

namespace CALRALIO.Bullets
{
    public class FallBulletHeal : FallBullet
    {
        public FallBulletHeal()
        {
            base.SetBulletType(BulletType.FALL_HEAL_BULLET);
        }

        protected override void ActivateInherit(Vector3 position)
        {
            // The visual is created only while none is attached, so later activations reuse it and
            // do not take another controller from the spells manager.
            if (this.simpleSpellController == null)
            {
                this.simpleSpellController = CALRALIO.Core.ObjectReferences.spellsManager.GetSimpleSpellController();
                this.simpleSpellController.Activate();
                this.simpleSpellController.SetParent(this.GetTransform());
                // Gives the sprite container the camera's current rotation so the sprite lines up
                // with the camera.
                this.simpleSpellController.SetSpriteContainerRotation(CALRALIO.Core.ObjectReferences.cameraController.GetTransform().rotation);
                this.simpleSpellController.SetLocalPosition(new Vector3(0f, 0.2f, 0f));
                this.simpleSpellController.SetSpriteLayer("SpellsAndBullets");
                this.simpleSpellController.SetColor(new Color(0.141f, 1f, 0.678f));

                this.ActivatePhase("PhaseStart");
                this.SetMoveVector(this.GetMoveVector());
            }
        }

        protected override void OnTriggerEnter(Collider other)
        {
            // Net heal score for statistics. Heals on the owner's team add to it and heals on
            // other teams subtract from it. It stays 0 when the owner is not a player.
            int hitCount = 0;
            // Targets are not chosen from the colliding object; every active humanoid is tested by
            // its distance from the bullet.
            System.Collections.Generic.List<HumanoidController> list = CALRALIO.Core.ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();
            for (int i=list.Count-1; i>-1; --i)
            {
                // The base amount is re-read for each target because the falloff below overwrites
                // it.
                int damage = this.GetDamage();
                HumanoidController humanoidController = list[i];
                if (humanoidController.IfDead() == true)
                    continue;
                Vector3 vector = humanoidController.GetPosition() - this.GetPosition();
                float num = vector.sqrMagnitude;
                // radius is compared with the squared distance, so it works as a squared range.
                // Example: with radius 4, a target 1 unit away gives num 1 and num2 0.75, so a
                // base of 100 heals 75. At 2 units num equals radius and the target is skipped.
                if (num < this.radius)
                {
                    float num2 = 1f - num / this.radius;
                    damage = (int)(damage * num2);
                    
                    // Truncation can leave edge targets at 0. That skips the health and statistics
                    // step but not the modifier cleanup below.
                    if (damage > 0)
                    {
                        if (this.GetOwner() != null && this.GetOwner().GetGameObjectType() == CALRALIO.Types.GameObjectTypes.GameObjectType.PLAYER)
                        {
                            BattleStatisticObject.GetInstance().AddHeal(this.GetBulletType(), this.GetOwner().GetTeam(), humanoidController.GetTeam(), damage, humanoidController.GetHealthInPercent());

                            if (this.GetOwner().GetTeam() != humanoidController.GetTeam())
                                hitCount -= damage;
                            else
                                hitCount += damage;
                        }

                        humanoidController.AddHealth(damage, true);
                    }    

                    // Cleansing needs only a player owner and applies to every target in range on
                    // any team, whether or not any health was added.
                    if (this.GetOwner() != null && this.GetOwner().GetGameObjectType() == CALRALIO.Types.GameObjectTypes.GameObjectType.PLAYER)
                    {
                        if (humanoidController.IfHasModifier(CALRALIO.Types.ModifierTypes.ModifierType.POISON) == true)
                        {
                            BattleStatisticObject.GetInstance().RemoveModifier(this.GetOwner().GetTeam(), humanoidController.GetTeam(), CALRALIO.Types.ModifierTypes.ModifierType.POISON);
                            humanoidController.RemoveModifier(CALRALIO.Types.ModifierTypes.ModifierType.POISON);
                        }

                        if (humanoidController.IfHasModifier(CALRALIO.Types.ModifierTypes.ModifierType.SPEED_REDUCE) == true)
                        {
                            BattleStatisticObject.GetInstance().RemoveModifier(this.GetOwner().GetTeam(), humanoidController.GetTeam(), CALRALIO.Types.ModifierTypes.ModifierType.SPEED_REDUCE);
                            humanoidController.RemoveModifier(CALRALIO.Types.ModifierTypes.ModifierType.SPEED_REDUCE);
                        }

                        if (humanoidController.IfHasModifier(CALRALIO.Types.ModifierTypes.ModifierType.CONFUSION) == true)
                        {
                            BattleStatisticObject.GetInstance().RemoveModifier(this.GetOwner().GetTeam(), humanoidController.GetTeam(), CALRALIO.Types.ModifierTypes.ModifierType.CONFUSION);
                            humanoidController.RemoveModifier(CALRALIO.Types.ModifierTypes.ModifierType.CONFUSION);
                        }
                    }
                }
            }

            if (this.GetOwner() != null && this.GetOwner().GetGameObjectType() == CALRALIO.Types.GameObjectTypes.GameObjectType.PLAYER)
            {
                // Records one shot with its net heal score. In tutorial mode it also advances the
                // heal tutorial step.
                BattleStatisticObject.GetInstance().AddBulletShotInfo(this.GetBulletType(), this.GetOwner().GetTeam(), hitCount);
                if (CALRALIO.Core.ObjectReferences.gameModule.IfTutorialMode() == true)
                    CALRALIO.Core.ObjectReferences.gameModule.TutorialStep(CALRALIO.Modules.GameModule.TutorialSteps.FALL_BULLET_HEAL);
            }

            CALRALIO.Ground.Signals.GroundSignalsAnimationSimpleCircle objectAnim = CALRALIO.Core.ObjectReferences.groundSignalsManager.GetAnimationPoolContainer<CALRALIO.Ground.Signals.GroundSignalsAnimationSimpleCircle>().GetObject();
            objectAnim.Activete(this.GetPosition(), 2f, 2f);

            this.Deactevate();
        }
    }
}
