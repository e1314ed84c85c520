/*
 * Damages each living humanoid in range of the falling poison bullet's landing point, with less
 * damage farther out in squared distance, and adds a poison modifier to each. The bullet is
 * deactivated once all targets are handled.
 */
using System.Collections.Generic;
using CALRALIO.Bot;
using CALRALIO.Ground.Signals;
using CALRALIO.Humanoid;
using CALRALIO.Types;
using ModifierTypes = CALRALIO.Types.ModifierTypes;
using CALRALIO.Types.BulletTypes;
using UnityEngine;

namespace CALRALIO.Bullets
{
    public class FallBulletPoison : FallBullet
    {
        public FallBulletPoison()
        {
            base.SetBulletType(BulletType.FALL_POISON_BULLET);
        }

        protected override void OnTriggerEnter(Collider other)
        {
            List<HumanoidController> list = CALRALIO.Core.ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();
            for (int i=list.Count-1; i>-1; --i)
            {
                int damage = this.GetDamage();
                HumanoidController humanoidController = list[i];
                if (humanoidController.IfDead() == true)
                    continue;
                Vector3 vector = humanoidController.GetPosition() - this.GetPosition();
                float num = vector.sqrMagnitude;
                if (num < this.radius)
                {
                    float num2 = 1f - num / this.radius;
                    // The tiered cut comes before the linear falloff. For a base of 50: num2 0.25
                    // gives 25, then 6; num2 0.4 gives 40, then 16; num2 0.9 keeps 50, then 45.
                    if (num2 < 0.3f)
                        damage = (int)((float)damage * 0.5f);
                    else if (num2 < 0.6f)
                        damage = (int)((float)damage * 0.8f);
                    damage = (int)(damage * num2);
                    if (damage > 0)
                        humanoidController.Damage(damage, true);

                    // Every in-range humanoid must be a BotController or the cast throws
                    // InvalidCastException. Poison is applied even when no damage was dealt.
                    BotController botController = (BotController)humanoidController;
                    botController.AddModifier(ModifierTypes.ModifierType.POISON, -1f);
                }
            }
            this.Deactevate();
        }
    }
}
