/*
 * Gathers snapshots of opposing and allied humanoids for one bot. Each Update replaces both
 * containers with fresh ones, filled from the shared teams manager. Humanoids more than about one
 * unit above or below the bot are left out, and the bot itself is skipped. Each kept humanoid is
 * stored with its offset, squared distance and facing angle relative to the bot. Containers can
 * then filter by object type or sort once by distance to give the closest entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Interfaces;
using CALRALIO.Types;
using GameObjectTypes = CALRALIO.Types.GameObjectTypes;
using UnityEngine;
using UnityEngine.UI;

namespace CALRALIO.Bot {
    public class BotAiMonitorHumanoids {
        private readonly HumanoidController humanoidController;
        private HumanoidsContainer targetsContainer;
        private HumanoidsContainer alliesContainer;

        public BotAiMonitorHumanoids(HumanoidController humanoidController) {
            this.humanoidController = humanoidController;
        }

        private HumanoidController GetHumanoidController() {
            return humanoidController;
        }


        /// <summary>
        /// The containers are null until the first Update, so the getters below return null before
        /// then.
        /// </summary>
        public void Update() {
            targetsContainer = new HumanoidsContainer();
            alliesContainer = new HumanoidsContainer();


            // Both team lists are looked up from the bot's own team type, so a change of team
            // takes effect on the next Update.
            RecordHumanoids(targetsContainer,
                ObjectReferences.teamsManagerSettings.GetOppositeTeamList(GetHumanoidController().GetTeamType()));

            RecordHumanoids(alliesContainer,
                ObjectReferences.teamsManagerSettings.GetAlliesTeamList(GetHumanoidController().GetTeamType()));
        }

        /// <summary>
        /// Every ITeam in the list is cast to HumanoidController, so each entry is assumed to be
        /// one.
        /// </summary>
        private void RecordHumanoids(HumanoidsContainer humanoidsContainer, List<ITeam> iTeamList) {
            foreach (var target in iTeamList) {
                var targetHumanoidController = (HumanoidController) target;
                // Skips the bot itself, which matters when the list includes its own team.
                if (targetHumanoidController == GetHumanoidController()) {
                    continue;
                }

                // The height window is open on both ends. Example: with the bot at y 0, a humanoid
                // at y 0.9 is kept, while one at y 1.0 or -1.0 is dropped.
                var allowedYRange = GetHumanoidController().GetPosition().y - 1 < targetHumanoidController.GetPosition().y && GetHumanoidController().GetPosition().y + 1 > targetHumanoidController.GetPosition().y; 
                if (allowedYRange) {
                    var diffVector = targetHumanoidController.GetPosition() - GetHumanoidController().GetPosition();
                    // The offset points from the bot to the other humanoid; the squared length is
                    // stored for cheap distance ordering; the angle comes from the bot's transform
                    // toward the other's transform.
                    humanoidsContainer.AddTargetInfoHolder(new HumanoidInfoHolder(targetHumanoidController,
                        diffVector, diffVector.sqrMagnitude,
                        GetHumanoidController().GetTransform().GetAngleForward(targetHumanoidController.GetTransform())));
                }
            }

            // Marks every recorded holder as visible, including those added by earlier calls on
            // the same container.
            foreach (var infoHolder in humanoidsContainer.GetTargetInfoHolders()) {
                infoHolder.SetVisible(true);
            }
        }

        public HumanoidsContainer GetTargetsContainer() {
            return targetsContainer;
        }

        public HumanoidsContainer GetAlliesContainer() {
            return alliesContainer;
        }


        /// <summary>
        /// Holds the humanoid entries gathered for one Update and can sort them by distance when
        /// the closest one is requested.
        /// </summary>
        public class HumanoidsContainer {
            private List<HumanoidInfoHolder> targetInfoHolders;

            public HumanoidsContainer() {
                targetInfoHolders = new List<HumanoidInfoHolder>();
            }

            /// <summary>
            /// Set by the first sort and never cleared, so all holders should be added before the
            /// first GetClosestTarget call; holders added later are not placed in order.
            /// </summary>
            private bool sortedByDist;

            private void SortByDist() {
                sortedByDist = true;
                targetInfoHolders.Sort();
            }

            private bool IfSortedByDist() {
                return sortedByDist;
            }

            public HumanoidsContainer AddTargetInfoHolder(HumanoidInfoHolder humanoidInfoHolder) {
                targetInfoHolders.Add(humanoidInfoHolder);

                return this;
            }

            public List<HumanoidInfoHolder> GetTargetInfoHolders() {
                return targetInfoHolders;
            }

            /// <summary>
            /// Returns a new filtered list each call, so callers may change it without affecting
            /// the container.
            /// </summary>
            public List<HumanoidInfoHolder> GetTargetInfoHolders(GameObjectTypes.GameObjectType gameObjectType) {
                return targetInfoHolders.Where(targetInfoHolder =>
                        targetInfoHolder.GetHumanoidController().GetGameObjectType() == gameObjectType)
                    .ToList();
            }

            /// <summary>
            /// Keeps only the entries whose object type is PLAYER, GENERAL or SOLDER, and returns
            /// them in a new list.
            /// </summary>
            public List<HumanoidInfoHolder> GetBotTargetInfoHolders() {
                return targetInfoHolders.Where(targetInfoHolder =>
                    targetInfoHolder.GetHumanoidController().GetGameObjectType() ==
                    GameObjectTypes.GameObjectType.PLAYER ||
                    targetInfoHolder.GetHumanoidController().GetGameObjectType() ==
                    GameObjectTypes.GameObjectType.GENERAL ||
                    targetInfoHolder.GetHumanoidController().GetGameObjectType() ==
                    GameObjectTypes.GameObjectType.SOLDER
                ).ToList();
            }

            public int GetTargetInfoHolderCount() {
                return targetInfoHolders.Count;
            }

            /// <summary>
            /// Returns null when empty. Otherwise it sorts the list in place, ascending by squared
            /// distance, and returns the first entry. This also reorders the list that
            /// GetTargetInfoHolders returns.
            /// </summary>
            public HumanoidInfoHolder GetClosestTarget() {
                if (targetInfoHolders.Count == 0) {
                    return null;
                }

                if (!IfSortedByDist()) {
                    SortByDist();
                }

                return targetInfoHolders[0];
            }
        }

        /// <summary>
        /// Snapshot of one humanoid as seen from the bot at record time; none of its values update
        /// afterwards.
        /// </summary>
        public class HumanoidInfoHolder : IComparable<HumanoidInfoHolder> {
            private HumanoidController humanoidController;
            private Vector3 diffVector;
            private float sqrMagnitude;
            private bool isTargetVisible;
            private float angle;

            public HumanoidInfoHolder(HumanoidController humanoidController, Vector3 diffVector, float sqrMagnitude,
                float angle) {
                this.humanoidController = humanoidController;
                this.diffVector = diffVector;
                this.sqrMagnitude = sqrMagnitude;
                this.angle = angle;
            }


            public float GetSqrMagnitude() {
                return sqrMagnitude;
            }

            public Vector3 GetDiffVector() {
                return diffVector;
            }

            public void SetVisible(bool value) {
                isTargetVisible = value;
            }

            public HumanoidController GetHumanoidController() {
                return humanoidController;
            }

            public float GetAngle() {
                return angle;
            }

            public bool IfVisible() {
                return isTargetVisible;
            }

            /// <summary>
            /// Orders by squared distance, which gives the same order as true distance. List.Sort
            /// is unstable, so the order of equal distances is not fixed.
            /// </summary>
            public int CompareTo(HumanoidInfoHolder other) {
                return sqrMagnitude.CompareTo(other.GetSqrMagnitude());
            }
        }
    }
}
