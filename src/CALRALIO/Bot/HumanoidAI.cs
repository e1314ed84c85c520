/*
 * Base bot brain that splits work into a fast tick and a slower full update. Between full updates,
 * UpdateAi only runs the active rotate and move tasks and tries a spell every 0.1 seconds. Every
 * 0.5 seconds it advances the patrol waypoint when allowed, refreshes the humanoid and bullet
 * monitors, and lets UpdateTasks in a subclass choose tasks through SetMoveTask and SetRotateTask.
 * Those two methods rebuild a task only when its type or its goal changes. They also keep the
 * waypoint flags isMoveToImportant, isMoveToMust and haveBeenInZone. SetCurrentMoveToPoint must be
 * called before the first full update, because currentMoveToPoint is used without a null check.
 */
using System;
using CALRALIO.Bot.AiTasks2;
using CALRALIO.Bullets;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Interfaces;
using CALRALIO.MoveToPoints;
using CALRALIO.Spells;
using CALRALIO.Types;
using MoveTaskTypes = CALRALIO.Types.MoveTaskTypes;
using RotateTaskTypes = CALRALIO.Types.RotateTaskTypes;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace CALRALIO.Bot {
    public abstract class HumanoidAI {
        private readonly HumanoidController humanoidController;
        protected readonly BotAiMonitorHumanoids botAiMonitorHumanoids;
        protected BotAiMonitorHumanoids.HumanoidInfoHolder targetInfoHolder;
        protected BotAiMonitorHumanoids.HumanoidInfoHolder allyInfoHolder;
        private readonly BotAiMonitorBullets botAiMonitorBullets;
        protected BotAiMonitorBullets.BulletsContainer bulletsContainer;

        /// <summary>
        /// Separate timer that limits UseSpell to one call per 0.1 seconds between full updates.
        /// </summary>
        private readonly CALRALIO_Timer spellCheckTimer;

        private bool isActive = true;
        private MoveToPoint currentMoveToPoint;
        private MoveToPoint prevMoveToPoint;
        private bool patrolCurrentMoveToPoint;
        private bool isMoveToImportant;
        private bool isMoveToMust;
        protected MoveTask moveTask;
        protected RotateTask rotateTask;
        public delegate void MoveToPointDelegate(MoveToPoint moveToPoint);
        public event MoveToPointDelegate OnMoveToPointChangedEvent;

        /// <summary>
        /// Seconds between full updates, each of which re-scans the monitors and chooses tasks
        /// again.
        /// </summary>
        private readonly float updateDelay = 0.5f;
        private readonly CALRALIO_Timer updateTimer = new CALRALIO_Timer();
        /// <summary>
        /// Vector3.zero means unset here, so a real position exactly at the origin cannot be used
        /// as an evade anchor.
        /// </summary>
        private Vector3 stayCloseToPosition = Vector3.zero;
        /// <summary>
        /// Set once the bot has run any task other than MOVE_TO_POSITION. The next full update then
        /// moves to the next waypoint without needing to be within 5 units of the current one.
        /// </summary>
        private bool haveBeenInZone;

        public HumanoidAI(HumanoidController humanoidController) {
            this.humanoidController = humanoidController;
            botAiMonitorHumanoids = new BotAiMonitorHumanoids(humanoidController);
            botAiMonitorBullets = new BotAiMonitorBullets(humanoidController);
            spellCheckTimer = new CALRALIO_Timer().Wait(0.1f);
        }

        /// <summary>
        /// Clears tasks and waypoint flags but leaves currentMoveToPoint, the monitors and the
        /// timers untouched.
        /// </summary>
        public void Reset() {
            moveTask = null;
            rotateTask = null;
            prevMoveToPoint = null;
            patrolCurrentMoveToPoint = false;
            isMoveToImportant = false;
            isMoveToMust = false;
            haveBeenInZone = false;
            stayCloseToPosition = Vector3.zero;
        }

        /// <summary>
        /// Restarting the update timer with zero delay lets the next UpdateAi run a full update
        /// right away, so tasks are chosen again without waiting.
        /// </summary>
        public void ResetMoveToMust() {
            isMoveToImportant = false;
            isMoveToMust = false;
            updateTimer.Wait(0);
        }

        /// <summary>
        /// Passes the bullet's change on only when the active move task is EvadeBullets; otherwise
        /// the call does nothing.
        /// </summary>
        public void MainBulletMoveVectorChangeAction(MainBullet mainBullet) {
            if (moveTask != null && moveTask.GetMoveTaskType() == MoveTaskTypes.MoveTaskType.EVADE_BULLET) {
                ((EvadeBullets) moveTask).MainBulletMoveVectorChangeAction(mainBullet);
            }
        }

        /// <summary>
        /// Pause and Resume cover only the two timers; UpdateAi still runs the active tasks while
        /// the timers are paused.
        /// </summary>
        public void Pause() {
            spellCheckTimer.Pause();
            updateTimer.Pause();
        }

        public void Resume() {
            spellCheckTimer.Resume();
            updateTimer.Resume();
        }

        public bool IfHasTarget() {
            return targetInfoHolder != null;
        }

        public bool IfHasAllyTarget() {
            return allyInfoHolder != null;
        }

        public bool IfMoveToMust() {
            return isMoveToMust;
        }

        public void MoveToImportant() {
            isMoveToImportant = true;
        }

        public void MoveToMust() {
            isMoveToImportant = true;
            isMoveToMust = true;
        }

        /// <summary>
        /// True while patrolling a zone, or while moving to a position after having already been in
        /// the zone.
        /// </summary>
        public bool IfPatrolZone() {
            return moveTask != null && (moveTask.GetMoveTaskType() == MoveTaskTypes.MoveTaskType.PATROL_ZONE ||
                                        haveBeenInZone && moveTask.GetMoveTaskType() ==
                                        MoveTaskTypes.MoveTaskType.MOVE_TO_POSITION);
        }

        public void DeactivateBotAi() {
            isActive = false;
        }

        public void ActivateBotAi() {
            isActive = true;
        }

        public void ResetRotateTask() {
            rotateTask = null;
        }

        /// <summary>
        /// Deactivation stops all AI work, including the per-tick task updates.
        /// </summary>
        public void UpdateAi() {
            if (!isActive) {
                return;
            }

            // Fast path between full updates. On the frame when a full update runs, the tasks are
            // not ticked.
            if (!updateTimer.IfReady()) {
                if (rotateTask != null) {
                    rotateTask.Update();
                }

                if (moveTask != null) {
                    moveTask.Update();
                }

                if (spellCheckTimer.IfReady()) {
                    spellCheckTimer.Wait(0.1f);
                    UseSpell();
                }

                return;
            }

            // Reset first, so the next full update is counted from now.
            updateTimer.Wait(updateDelay);

            // Waypoints advance only when the point is unlocked and no important move is pending.
            // Example: a bot 4 units from its point advances, while one 6 units away waits unless
            // it has already been in the zone.
            if (!currentMoveToPoint.IfLocked() && !isMoveToImportant) {
                if (haveBeenInZone ||
                    GetHumanoidController().GetPosition()
                        .IfCloserToTargetThan(currentMoveToPoint.GetPosition(), 5)) {
                    var newPrevMoveToPoint = currentMoveToPoint;
                    // The previous point is passed in so the waypoint can take it into account. On
                    // a null result, the current point and flags stay unchanged and no event is
                    // raised.
                    var nextMoveToPoint = currentMoveToPoint.GetNextRandomMoveToPoint(prevMoveToPoint);
                    if (nextMoveToPoint != null) {
                        currentMoveToPoint = nextMoveToPoint;
                        prevMoveToPoint = newPrevMoveToPoint;
                        patrolCurrentMoveToPoint = false;
                        haveBeenInZone = false;
                        if (OnMoveToPointChangedEvent != null) {
                            OnMoveToPointChangedEvent(currentMoveToPoint);
                        }
                    }
                }
            }

            // The monitors are refreshed before the tasks are chosen, so UpdateTasks sees this
            // update's targets and bullets.
            botAiMonitorHumanoids.Update();
            bulletsContainer = botAiMonitorBullets.MonitorBullets();
            // A forced move overrides the subclass's choice until SetMoveTask sees the move finish
            // and clears the flag.
            if (isMoveToMust) {
                SetMoveTask(MoveTaskTypes.MoveTaskType.MOVE_TO_POSITION);
                SetRotateTask(RotateTaskTypes.RotateTaskType.ROTATE_TO_MOVE_VECTOR);
            }
            else {
                UpdateTasks();
            }
        }

        protected abstract void UpdateTasks();

        /// <summary>
        /// Rebuilds the move task only when its type or its goal changes, so calling it on every
        /// full update with the same choice keeps the running task.
        /// </summary>
        protected void SetMoveTask(MoveTaskTypes.MoveTaskType moveTaskType) {
            // Any other move type cancels an important move.
            if (isMoveToImportant && moveTaskType != MoveTaskTypes.MoveTaskType.MOVE_TO_POSITION) {
                isMoveToImportant = false;
            }

            // Any other move type marks the zone as visited, which lets the waypoint advance on
            // the next full update.
            if (!haveBeenInZone && moveTaskType != MoveTaskTypes.MoveTaskType.MOVE_TO_POSITION) {
                haveBeenInZone = true;
            }

            switch (moveTaskType) {
                case MoveTaskTypes.MoveTaskType.MOVE_TO_POSITION: {

                    // An important move does not build a task here; it only waits for the humanoid
                    // to report that its move has finished, then clears both flags.
                    if (isMoveToImportant) {
                        if (GetHumanoidController().IfMoveToFinished()) {
                            isMoveToImportant = false;
                            isMoveToMust = false;
                            // Zero delay makes the next UpdateAi a full update, so normal task
                            // selection resumes at once.
                            updateTimer.Wait(0);
                        }
                    }
                    else {
                        GetHumanoidController().DisableFightMode();
                        // Walks to the waypoint while more than 2 units away. Once patrolling has
                        // begun, it stays in patrol even if the bot drifts farther away.
                        if (!patrolCurrentMoveToPoint && GetHumanoidController().GetPosition()
                                .IfFartherToTargetThan(currentMoveToPoint.GetPosition(), 2)) {
                            if (moveTask == null || moveTask.GetMoveTaskType() !=
                                MoveTaskTypes.MoveTaskType.MOVE_TO_POSITION || ((MoveToPosition) moveTask).GetPosition() !=
                                currentMoveToPoint.GetPosition()) {
                                ActivateMoveTask(new MoveToPosition(moveTaskType, GetHumanoidController(),
                                    currentMoveToPoint.GetPosition()));
                            }
                        }
                        else if (moveTask == null ||
                                 moveTask.GetMoveTaskType() != MoveTaskTypes.MoveTaskType.PATROL_ZONE ||
                                 moveTask.IfFinished()) {
                            // A patrol task is started only if none is running or the current one
                            // has finished, and it covers the waypoint's zone width and length.
                            patrolCurrentMoveToPoint = true;
                            ActivateMoveTask(new PatrolZone(MoveTaskTypes.MoveTaskType.PATROL_ZONE,
                                GetHumanoidController(), currentMoveToPoint.GetPosition(),
                                currentMoveToPoint.GetZoneWidth(), currentMoveToPoint.GetZoneLength()));
                        }
                    }

                    break;
                }
                case MoveTaskTypes.MoveTaskType.EVADE_BULLET: {
                    // 160 is a squared distance, so fight mode turns on when the target is within
                    // about 12.65 units.
                    if (targetInfoHolder != null && targetInfoHolder.GetSqrMagnitude() < 160f) {
                        GetHumanoidController().EnableFightMode();
                    }
                    else {
                        GetHumanoidController().DisableFightMode();
                    }

                    Vector3 evadePos = Vector3.zero;
                    // An explicit stay-close position takes priority over the current waypoint as
                    // the evade anchor.
                    if (stayCloseToPosition != Vector3.zero) {
                        evadePos = stayCloseToPosition;
                    }
                    else {
                        evadePos = currentMoveToPoint.GetPosition();
                    }

                    // Keeps the running evade task unless its anchor has moved, so the evasion is
                    // not restarted on every full update.
                    if (moveTask == null || moveTask.GetMoveTaskType() != MoveTaskTypes.MoveTaskType.EVADE_BULLET ||
                        ((EvadeBullets) moveTask).GetMoveToPosition() != evadePos) {
                        ActivateMoveTask(new EvadeBullets(moveTaskType, GetHumanoidController(), evadePos));
                    }

                    break;
                }
                case MoveTaskTypes.MoveTaskType.STRAFE_CIRCKE_MOVEMENT_KEEP_DISTANCE:
                    GetHumanoidController().EnableFightMode();
                    // A target must be set, because targetInfoHolder is used without a null check.
                    // The task is rebuilt only when the target changes.
                    if (moveTask == null || moveTask.GetMoveTaskType() !=
                        MoveTaskTypes.MoveTaskType.STRAFE_CIRCKE_MOVEMENT_KEEP_DISTANCE ||
                        ((StrafeCircleMovementKeepDistance) moveTask).GetTarget() !=
                        targetInfoHolder.GetHumanoidController()) {
                        // Random.Range with ints excludes the upper bound, giving 0 to 9; values 0
                        // to 5 give clockwise 1, a 60% chance, and 6 to 9 give -1.
                        var direction = Random.Range(0, 10) < 6 ? 1 : -1;
                        ActivateMoveTask(new StrafeCircleMovementKeepDistance(moveTaskType, GetHumanoidController(),
                            targetInfoHolder.GetHumanoidController(), 4f, 0.5f, direction));
                    }

                    break;
                case MoveTaskTypes.MoveTaskType.KEEP_DISTANCE:
                    GetHumanoidController().EnableFightMode();
                    // As with strafing, this needs a target, and it recreates the task only for a
                    // new target.
                    if (moveTask == null || moveTask.GetMoveTaskType() != MoveTaskTypes.MoveTaskType.KEEP_DISTANCE ||
                        ((KeepDistance) moveTask).GetTarget() != targetInfoHolder.GetHumanoidController()) {
                        ActivateMoveTask(new KeepDistance(moveTaskType, GetHumanoidController(),
                            targetInfoHolder.GetHumanoidController(), 4f, 0.5f));
                    }

                    break;
                case MoveTaskTypes.MoveTaskType.STAY_BEHIND_ALLY: {
                    // The guard compares against the waypoint, not the ally position. An ally must
                    // be set, because allyInfoHolder is used without a null check.
                    if (moveTask == null || moveTask.GetMoveTaskType() != MoveTaskTypes.MoveTaskType.MOVE_TO_POSITION ||
                        ((MoveToPosition) moveTask).GetPosition() != currentMoveToPoint.GetPosition()) {
                        HumanoidController hc = allyInfoHolder.GetHumanoidController();
                        // The goal is 2 units behind the ally along its forward axis, at this
                        // bot's height. Example: an ally at (10, 0, 10) facing +z gives (10, own
                        // y, 8).
                        var fixedY = hc.GetPosition().ModifyAddValues(hc.GetTransform().forward * -2f)
                            .ModifyReplaceValues(y: GetHumanoidController().GetPosition().y);
                        // Within 0.5 units of that spot, no new task is started.
                        if (GetHumanoidController().GetPosition().IfFartherToTargetThan(fixedY, 0.5f)) {
                            ActivateMoveTask(new MoveToPosition(moveTaskType, GetHumanoidController(),
                                fixedY));
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the rotate task only when its type, or for enemy and ally its transform,
        /// changes.
        /// </summary>
        protected void SetRotateTask(RotateTaskTypes.RotateTaskType rotateTaskType) {
            switch (rotateTaskType) {
                case RotateTaskTypes.RotateTaskType.ROTATE_TO_MOVE_VECTOR: {
                    if (rotateTask == null || rotateTask.GetRotateTaskType() != rotateTaskType) {
                        rotateTask = new RotateToMoveVector(rotateTaskType, GetHumanoidController());
                    }

                    break;
                }
                case RotateTaskTypes.RotateTaskType.ROTATE_TO_MOVE_POINT: {
                    if (rotateTask == null || rotateTask.GetRotateTaskType() != rotateTaskType) {
                        // The waypoint position is captured once. A later waypoint change does not
                        // rebuild this task while the type stays the same.
                        rotateTask = new RotateToPosition(rotateTaskType, GetHumanoidController(),
                            GetCurrentMoveToPoint().GetPosition());
                    }

                    break;
                }
                case RotateTaskTypes.RotateTaskType.ROTATE_TO_ENAMY:
                case RotateTaskTypes.RotateTaskType.ROTATE_TO_ALLY: {
                    var hc = rotateTaskType == RotateTaskTypes.RotateTaskType.ROTATE_TO_ALLY
                        ? allyInfoHolder.GetHumanoidController()
                        : targetInfoHolder.GetHumanoidController();

                    // ROTATE_TO_ENAMY needs a target and ROTATE_TO_ALLY needs an ally, since
                    // neither holder is checked for null.
                    if (rotateTask == null || rotateTask.GetRotateTaskType() != rotateTaskType ||
                        ((RotateToTransform) rotateTask).GetTransform() != hc.GetTransform()) {
                        rotateTask = new RotateToTransform(rotateTaskType, GetHumanoidController(),
                            hc.GetTransform());
                    }

                    break;
                }
            }
        }

        public void SetUpdateTimer(float value) {
            updateTimer.Wait(value);
        }

        protected HumanoidController GetHumanoidController() {
            return humanoidController;
        }

        public MoveToPoint GetCurrentMoveToPoint() {
            return currentMoveToPoint;
        }

        public MoveToPoint GetPrevMoveToPoint() {
            return prevMoveToPoint;
        }

        public void SetCurrentMoveToPoint(MoveToPoint moveToPoint) {
            currentMoveToPoint = moveToPoint;
        }

        /// <summary>
        /// Throws if no target is set; check IfHasTarget first. The same applies to GetTargetAlly
        /// and IfHasAllyTarget.
        /// </summary>
        public HumanoidController GetTarget() {
            return targetInfoHolder.GetHumanoidController();
        }

        public HumanoidController GetTargetAlly() {
            return allyInfoHolder.GetHumanoidController();
        }

        public void SetStayCloseToPosition(Vector3 value) {
            this.stayCloseToPosition = value;
        }

        /// <summary>
        /// The old task is deactivated before it is replaced, so at most one move task stays
        /// active.
        /// </summary>
        private void ActivateMoveTask(MoveTask moveTask) {
            if (this.moveTask != null) {
                this.moveTask.Deactivate();
            }

            this.moveTask = moveTask;
        }

        protected abstract void UseSpell();
    }
}
