/*
 * Scans every live bullet and sorts each one by whether it threatens this bot's humanoid.
 * MonitorBullets wraps each bullet from the bullets manager in a BulletInfoHolder, marks it when
 * it targets or will land on the humanoid, and files it into a BulletsContainer. The container
 * keeps threatening and other bullets in separate lists, but exposes only the threatening list. A
 * new container is built on every call, so results reflect only that call's scan.
 */
using System.Collections.Generic;
using CALRALIO.Bullets;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Types;
using BulletTypes = CALRALIO.Types.BulletTypes;

namespace CALRALIO.Bot {
    public class BotAiMonitorBullets {
        private readonly HumanoidController humanoidController;

        public BotAiMonitorBullets(HumanoidController humanoidController) {
            this.humanoidController = humanoidController;
        }

        private HumanoidController GetHumanoidController() {
            return humanoidController;
        }

        /// <summary>
        /// Builds a new container on each call from the bullet controllers currently held by the
        /// shared bullets manager; an empty manager yields an empty container.
        /// </summary>
        public BulletsContainer MonitorBullets() {
            var container = new BulletsContainer();
            foreach (var bulletController in ObjectReferences.bulletsManagerSettings.GetBulletControllers()) {
                var targetInfoHolder = new BulletInfoHolder(bulletController);

                // Bullet types not listed here are never marked as threats, yet they are still
                // added to the container's other list.
                switch (bulletController.GetBulletType()) {
                    case BulletTypes.BulletType.FIRE_BULLET:
                        var mainBullet = (MainBullet) bulletController;
                        // A fire bullet counts as a threat when this humanoid is either its target
                        // or its ray target. The cast assumes every FIRE_BULLET controller is a
                        // MainBullet.
                        if (mainBullet.GetTarget() == GetHumanoidController() ||
                            mainBullet.GetRayTarget() == GetHumanoidController()
                        ) {
                            targetInfoHolder.SetAttacksMe();
                        }

                        break;
                    case BulletTypes.BulletType.FALL_FIRE_BULLET:
                    case BulletTypes.BulletType.FALL_ICE_BULLET:
                    case BulletTypes.BulletType.FALL_POISON_BULLET:
                        var fallMainBullet = (FallBullet) bulletController;
                        // The comparison uses squared lengths, so no square root is taken.
                        // Example: if GetSqrRadius returns 9, a humanoid 2.9 units from the
                        // landing point (8.41) counts as threatened, while one 3 units away (9)
                        // does not, because the test is strict.
                        if ((GetHumanoidController().GetPosition() - fallMainBullet.GetTargetPosition()).sqrMagnitude <
                            fallMainBullet.GetSqrRadius()
                        ) {
                            targetInfoHolder.SetAttacksMe();
                        }

                        break;
                }

                // Every bullet is added whether or not it was marked, and the container picks the
                // list from the flag.
                container.AddTargetInfoHolder(targetInfoHolder);
            }

            return container;
        }

        /// <summary>
        /// Holds the bullets of one scan, split into two lists by each holder's threat flag when it
        /// is added.
        /// </summary>
        public class BulletsContainer {
            private readonly List<BulletInfoHolder> attaksMeBulletInfoHolders;
            private readonly List<BulletInfoHolder> otherBulletInfoHolders;

            public BulletsContainer() {
                attaksMeBulletInfoHolders = new List<BulletInfoHolder>();
                otherBulletInfoHolders = new List<BulletInfoHolder>();
            }

            /// <summary>
            /// The holder's flag must already be set, because it is read only once, at add time;
            /// setting it later does not move the holder to the other list.
            /// </summary>
            public BulletsContainer AddTargetInfoHolder(BulletInfoHolder bulletInfoHolder) {
                if (bulletInfoHolder.IfAttaksMe()) {
                    attaksMeBulletInfoHolders.Add(bulletInfoHolder);
                }
                else {
                    otherBulletInfoHolders.Add(bulletInfoHolder);
                }

                return this;
            }

            /// <summary>
            /// Returns the live list rather than a copy, so changes made by callers affect this
            /// container.
            /// </summary>
            public List<BulletInfoHolder> GetAttaksMeBulletInfoHolders() {
                return attaksMeBulletInfoHolders;
            }
        }


        /// <summary>
        /// Pairs one bullet controller with a threat flag that starts false and can only be set to
        /// true.
        /// </summary>
        public class BulletInfoHolder {
            private BulletController bulletController;
            private bool attaksMe;

            public BulletInfoHolder(BulletController bulletController) {
                this.bulletController = bulletController;
            }

            public BulletController GetBulletController() {
                return bulletController;
            }


            public bool IfAttaksMe() {
                return attaksMe;
            }

            public BulletInfoHolder SetAttacksMe() {
                attaksMe = true;
                return this;
            }
        }
    }
}
