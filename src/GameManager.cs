/*
 * Runs a two-team bot battle around a main bot that the camera follows. It spawns squads at
 * move-to points, hides bots far from the camera, awards kill points and respawns players. Start
 * creates the main bot, hooks the humanoid manager's death and deactivate events, and calls
 * InstantiateHumanoids, which leaves everyone frozen until LaunchGame is called. Every bot spawned
 * through the Create helpers is tracked in visibleObjects; the main bot is not, so
 * FindCountActiveTeamObjects counts it separately. The main bot's point-change event sets
 * activeMoveToPoint, which drives the timed support spawns in FixedUpdate and the death match
 * budget checks in CreateBotMoveToPoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CALRALIO.Modules;
using CALRALIO.Core;
using CALRALIO.Types.GameObjectTypes;
using CALRALIO.Types;
using CALRALIO.Interfaces;
using CALRALIO.MoveToPoints;
using CALRALIO.Bot;
using CALRALIO.Humanoid;
using CALRALIO.Ngui;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Raised from ListenerBotControllerDeathEvent with allyWin true when team 2 has run out of
    /// bots and credits. The two counts are the bots of each team still within 1000 of the camera,
    /// and wasDuel is passed as false there.
    /// </summary>
    public delegate void DeathMatchFinishedDelegate(bool allyWin, bool wasDuel, int team1LeftHumanoids,
        int team2LeftHumanoids);

    public DeathMatchFinishedDelegate OnDeathMatchFinished;

    /// <summary>
    /// Bots of both teams created through the Create helpers; entries leave on the manager's death
    /// or deactivate events. The main bot is never added, so loops over this list don't touch it.
    /// </summary>
    private List<ITeam> visibleObjects;
    /// <summary>
    /// Paces the distance culling in FixedUpdate to once per second;
    /// ListenerMoveToPointChangedEvent pushes it back by 5 after a spawn wave.
    /// </summary>
    private CALRALIO_Timer checkVisibleObjects;

    /// <summary>
    /// Map TEAM_1 and TEAM_2 to the culling distances below; a bot of any other team type gets a
    /// distance of 0.
    /// </summary>
    private TeamType alliesTeamType;
    private TeamType oppositeTeamType;

    private float alliesMaxDist;
    private float oppositeMaxDist;

    /// <summary>
    /// The point the main bot last moved to, set by ListenerMoveToPointChangedEvent or, for death
    /// match, by InstantiateHumanoids. While it is null, support spawns are off and none of the
    /// death match rules apply.
    /// </summary>
    private MoveToPoint activeMoveToPoint;

    /// <summary>
    /// Separate per-team timers for support spawns, seeded with integer Random.Range(2, 4), that is
    /// 2 or 3 s, so the first checks can fall apart.
    /// </summary>
    private CALRALIO_Timer checkSupportActionTeam1;
    private CALRALIO_Timer checkSupportActionTeam2;

    private BotController mainBotController;
    /// <summary>
    /// Null while no main bot respawn is pending; set on the main bot's death and polled in Update.
    /// </summary>
    private CALRALIO_Timer respawnPlayerTeam1Timer;
    /// <summary>
    /// Gates team 2 PLAYER creation: it gets a new mainBotRespawnDelay wait whenever a team 2
    /// player dies, and CreateBotMoveToPoint reads it through IfReady. Never null after Awake, so
    /// Pause and Resume use it unchecked.
    /// </summary>
    private CALRALIO_Timer respawnPlayerTeam2Timer;
    /// <summary>
    /// Respawn delay in seconds, shared by both teams' player timers.
    /// </summary>
    private float mainBotRespawnDelay;

    /// <summary>
    /// Decide which bot type each new spawn gets; loaded for normal play here and reloaded for
    /// death match in InstantiateHumanoids.
    /// </summary>
    private GameManagerSoldersInfoHolder.SoldersInfoHolder alliesSoldersInfoHolder;
    private GameManagerSoldersInfoHolder.SoldersInfoHolder oppositeSoldersInfoHolder;

    private GameManagerAddPoints gameManagerAddPoints;

    private bool isPaused;
    private bool enableCheckActiveMoveToPointAction;
    private bool enableListenerMoveToPointChangeAction;
    private bool enableCreateAlliesOnGameStart;

    /// <summary>
    /// Runs before Start, which relies on this state: it registers this instance in
    /// ObjectReferences, fixes the team distances, and starts the culling and support timers.
    /// </summary>
    private void Awake()
    {
        // Feature switches read by FixedUpdate, ListenerMoveToPointChangedEvent and
        // InstantiateHumanoids.
        enableCheckActiveMoveToPointAction = true;
        enableListenerMoveToPointChangeAction = true;
        enableCreateAlliesOnGameStart = true;

        if (!enableCheckActiveMoveToPointAction)
            Debug.LogWarning("enableCheckActiveMoveToPointAction == false");
        if (!enableListenerMoveToPointChangeAction)
            Debug.LogWarning("enableListenerMoveToPointChangeAction == false");
        if (!enableCreateAlliesOnGameStart)
            Debug.LogWarning("enableCreateAlliesOnGameStart == false");

        ObjectReferences.gameManager = this;

        isPaused = false;
        gameManagerAddPoints = new GameManagerAddPoints();

        alliesTeamType = TeamType.TEAM_1;
        alliesMaxDist = 35;
        oppositeTeamType = TeamType.TEAM_2;
        oppositeMaxDist = 35;

        visibleObjects = new List<ITeam>();
        checkVisibleObjects = new CALRALIO_Timer().Wait(1);

        checkSupportActionTeam1 = new CALRALIO_Timer().Wait(UnityEngine.Random.Range(2, 4));
        checkSupportActionTeam2 = new CALRALIO_Timer().Wait(UnityEngine.Random.Range(2, 4));

        mainBotRespawnDelay = 6;

        alliesSoldersInfoHolder = GameManagerSoldersInfoHolder.GetAllySoldersInfoHolder(false);
        oppositeSoldersInfoHolder = GameManagerSoldersInfoHolder.GetOppositeSoldersInfoHolder(false);

        respawnPlayerTeam2Timer = new CALRALIO_Timer();
    }

    /// <summary>
    /// Subscribes before any bot is created, so deaths and deactivations of the first spawns
    /// already reach the listeners. The main bot comes straight from the humanoid manager, not from
    /// CreatePlayer, so it stays out of visibleObjects.
    /// </summary>
    private void Start()
    {
        ObjectReferences.humanoidManager.OnBotControllerDeathEvent += ListenerBotControllerDeathEvent;
        ObjectReferences.humanoidManager.OnBotControllerDeactivateEvent += ListenerBotControllerDeactivateEvent;

        mainBotController = ObjectReferences.humanoidManager.CreatePlayer(1);
        // Only the main bot's point changes drive spawn waves.
        mainBotController.OnMoveToPointChangedEvent += ListenerMoveToPointChangedEvent;

        InstantiateHumanoids(false);
    }

    /// <summary>
    /// Handles only the main bot's respawn countdown; the battle logic lives in FixedUpdate. Both
    /// exit while the battle or this manager is paused.
    /// </summary>
    private void Update()
    {
        if (GameModule.IfBattleGamePaused() || isPaused)
            return;

        if (respawnPlayerTeam1Timer != null)
        {
            if (respawnPlayerTeam1Timer.IfReady())
            {
                // Cleared first so the respawn runs once; a later death assigns a new timer.
                respawnPlayerTeam1Timer = null;
                ObjectReferences.centerAnchor.GetMainTimerPanel().Deactivate();

                MoveToPoint respawnMoveToPoint;
                // In death match the main bot reappears at the team 1 player spawn point, keeps
                // the death match point as its current point, and uses up one of team 1's death
                // match slots.
                if (activeMoveToPoint != null && activeMoveToPoint.IfDeathMatchPoint())
                {
                    respawnMoveToPoint = ObjectReferences.moveToPointManager.GetDeathMatchSpawnsPointPlayer(1);
                    mainBotController.SetCurrentMoveToPoint(activeMoveToPoint);

                    ObjectReferences.gameModule.DeathMatchReduceAddHumanoidController(1);
                }
                else
                {
                    // Outside death match it respawns at a random point, which is looked up with
                    // the active point's name, or with an empty string when there is none, and
                    // that point becomes its current one.
                    respawnMoveToPoint =
                        ObjectReferences.moveToPointManager.GetRandomMoveToPoint(
                            activeMoveToPoint != null ? activeMoveToPoint.name : string.Empty);
                    mainBotController.SetCurrentMoveToPoint(respawnMoveToPoint);
                }

                mainBotController.Activate(respawnMoveToPoint.GetRandomPosition(1));
                if (activeMoveToPoint != null && activeMoveToPoint.IfDeathMatchPoint())
                {
                    // After a death match respawn it walks to the death match point with the same
                    // radius of 7 that spawned bots use there.
                    mainBotController.MoveToImportant(activeMoveToPoint.GetPosition(), 7, true);
                }
            }
            else
            {
                // Shows the remaining seconds plus one on each frame until the timer fires.
                ObjectReferences.centerAnchor.GetMainTimerPanel()
                    .SetTimerLable((respawnPlayerTeam1Timer.GetLeftTimeInS() + 1).ToString());
            }
        }
    }

    /// <summary>
    /// Runs the point scoring, the distance culling and the active-point upkeep, all skipped while
    /// paused.
    /// </summary>
    private void FixedUpdate()
    {
        if (GameModule.IfBattleGamePaused() || isPaused)
            return;

        // Advanced here, so it stops with everything else while the game is paused.
        gameManagerAddPoints.Update();

        if (checkVisibleObjects.IfReady())
        {
            // Re-armed first, so the check repeats one second after this pass.
            checkVisibleObjects.Wait(1);

            Vector3 cameraPosition = ObjectReferences.cameraController.GetPosition();

            // Walks backwards so that no entry is skipped if Deactivate leads the deactivate
            // listener to remove the bot from visibleObjects during the loop.
            for (int i = visibleObjects.Count - 1; i >= 0; i--)
            {
                ITeam iiTeam = visibleObjects[i];
                switch (iiTeam.GetGameObjectType())
                {
                    case GameObjectType.PLAYER:
                    case GameObjectType.SOLDER:
                    case GameObjectType.GENERAL:
                    case GameObjectType.ROBOT:
                    case GameObjectType.ROBOT_SUPPORT:

                        // Team types other than the two configured ones leave maxDist at 0.
                        float maxDist = 0;
                        if (iiTeam.GetTeamType() == alliesTeamType)
                        {
                            maxDist = alliesMaxDist;
                        }
                        else if (iiTeam.GetTeamType() == oppositeTeamType)
                        {
                            maxDist = oppositeMaxDist;
                        }

                        HumanoidController hc = (HumanoidController) iiTeam;
                        if (hc.GetPosition().IfFartherToTargetThan(cameraPosition, maxDist))
                            hc.Deactivate();

                        break;
                }
            }
        }

        if (enableCheckActiveMoveToPointAction)
        {
            // A locked, non death match active point is unlocked when the main bot is in a patrol
            // zone, or when either team has nobody within 1000 of the main bot. If the main bot is
            // dead or inactive the count returns 0 and 0, so the point unlocks in that case too.
            bool resetActiveMoveToPointToUnlockState = false;

            if (activeMoveToPoint != null) // КОСТЫЛЬ
            {
                if (!activeMoveToPoint.IfDeathMatchPoint())
                {
                    if (activeMoveToPoint.IfLocked())
                    {
                        if (mainBotController.IfPatrolZone())
                        {
                            resetActiveMoveToPointToUnlockState = true;
                        }
                        else
                        {
                            int team1Count, team2Count;
                            FindCountActiveTeamObjects(out team1Count, out team2Count, 1000, false);

                            if (team1Count == 0 || team2Count == 0)
                                resetActiveMoveToPointToUnlockState = true;
                        }
                    }
                }
            }
            
            // Unlocking takes the place of support spawns for this tick; they can run again on the
            // next tick.
            if (resetActiveMoveToPointToUnlockState)
            {
                activeMoveToPoint.Unlock();
            }
            else
            {
                if (activeMoveToPoint != null)
                {
                    // On a normal point each support tick spawns one epic and one normal wave, and
                    // the next check is 3 s away, since integer Random.Range(3, 4) gives 3. If
                    // team 2's timer is under 2 s from firing it is pushed back by 2, which keeps
                    // the two teams' waves apart. On a death match point only the normal wave
                    // runs, once a second.
                    if (checkSupportActionTeam1.IfReady())
                    {
                        if (!activeMoveToPoint.IfDeathMatchPoint())
                        {
                            checkSupportActionTeam1.Wait(UnityEngine.Random.Range(3, 4));
                            if (checkSupportActionTeam2.GetLeftTimeInS() < 2)
                                checkSupportActionTeam2.IncreaseWait(2);

                            CreateSupporHumanoudtAction(1, true);
                        }
                        else
                        {
                            checkSupportActionTeam1.Wait(1);
                        }

                        CreateSupporHumanoudtAction(1, false);
                    }

                    // The same steps as the team 1 block, with the teams swapped.
                    if (checkSupportActionTeam2.IfReady())
                    {
                        if (!activeMoveToPoint.IfDeathMatchPoint())
                        {
                            checkSupportActionTeam2.Wait(UnityEngine.Random.Range(3, 4));
                            if (checkSupportActionTeam1.GetLeftTimeInS() < 2)
                                checkSupportActionTeam1.IncreaseWait(2);

                            CreateSupporHumanoudtAction(2, true);
                        }
                        else
                        {
                            checkSupportActionTeam2.Wait(1);
                        }

                        CreateSupporHumanoudtAction(2, false);
                    }
                }
            }
        }
    }

    // BATTLE
    public void ResetRespawnPlayerTimers()
    {
        // Cancels any pending main bot respawn and gives team 2's player gate a fresh timer with
        // no wait set.
        respawnPlayerTeam2Timer = new CALRALIO_Timer();
        respawnPlayerTeam1Timer = null;
    }

    /// <summary>
    /// Places the main bot and the opening squads, then freezes all of them, so LaunchGame must
    /// follow to start the fight. Start calls it with false; with true it first switches the active
    /// point and the soldier info holders to death match.
    /// </summary>
    public void InstantiateHumanoids(bool isDeathMatch)
    {
        MoveToPoint initialMoveToPoint = null;
        if (isDeathMatch)
        {
            // The death match point is locked and made active at once, so every death match check
            // in CreateBotMoveToPoint and in the listeners applies from the first spawn.
            initialMoveToPoint = ObjectReferences.moveToPointManager.GetMoveToPoint("DeathMatch");
            initialMoveToPoint.Lock();
            activeMoveToPoint = initialMoveToPoint;

            alliesSoldersInfoHolder = GameManagerSoldersInfoHolder.GetAllySoldersInfoHolder(isDeathMatch);
            oppositeSoldersInfoHolder = GameManagerSoldersInfoHolder.GetOppositeSoldersInfoHolder(isDeathMatch);
        }
        else
        {
            // In normal play activeMoveToPoint is left as it was, null on the first call, so the
            // opening bots get no movement order.
            if (ObjectReferences.gameModule.IfTutorialMode())
            {
                initialMoveToPoint = ObjectReferences.moveToPointManager.GetMoveToPoint("Point13");
            }
            else
            {
                initialMoveToPoint = ObjectReferences.moveToPointManager.GetRandomMoveToPoint(string.Empty);
            }
        }

        mainBotController.SetCurrentMoveToPoint(initialMoveToPoint);

        // The tutorial uses fixed positions: the main bot starts at x 49.70 and walks to 64.19,
        // and a team 2 player is placed at 69.96 on the same line, turned by -90 degrees and told
        // to stand.
        if (ObjectReferences.gameModule.IfTutorialMode())
        {
            mainBotController.Activate(new Vector3(49.70f, 0, 94.5f));
            mainBotController.MoveToImportant(new Vector3(64.19f, 0, 94.5f), .5f, true);

            BotController oppositeBotEnemy = CreatePlayer(initialMoveToPoint, 2, new Vector3(69.96f, 0, 94.5f));
            oppositeBotEnemy.GetTransform().localRotation = Quaternion.Euler(0, -90, 0);
            oppositeBotEnemy.TutorialTask(BotController.TutorialTasks.STAND);
        }
        else
        {
            mainBotController.Activate(initialMoveToPoint.GetRandomPosition(1));
        }

        // The main bot takes one of team 1's death match slots, like any other spawn.
        if (initialMoveToPoint.IfDeathMatchPoint())
        {
            ObjectReferences.gameModule.DeathMatchReduceAddHumanoidController(1);
        }

        ObjectReferences.cameraController.SetTarget(mainBotController.GetTransform());

        if (!ObjectReferences.gameModule.IfTutorialMode() && enableCreateAlliesOnGameStart)
        {
            // One list is shared by the five calls, so each call sees the types already chosen in
            // this batch; CreateBotMoveToPoint appends each pick.
            List<GameObjectType> existsGameObjectTypesList = new List<GameObjectType>();

            for (int i = 0; i < 5; i++)
            {
                CreateBotMoveToPoint(initialMoveToPoint, 1, existsGameObjectTypesList, MoveToPointActionTypes.SUPPORT);
            }
        }

        // Death match also gets five opening opponents at the same point; in normal play team 2
        // waits for the later spawn waves.
        if (isDeathMatch)
        {
            List<GameObjectType> existsGameObjectTypesList = new List<GameObjectType>();

            for (int i = 0; i < 5; i++)
            {
                CreateBotMoveToPoint(initialMoveToPoint, 2, existsGameObjectTypesList, MoveToPointActionTypes.SUPPORT);
            }
        }

        // Freeze the main bot and every tracked bot: AI off, movement off, and the player
        // component or player AI paused when there is one.
        mainBotController.DeactivateHumanoidAi();
        mainBotController.DisableMovement();
        mainBotController.GetPlayer().Pause();

        foreach (ITeam iTeam in visibleObjects)
        {
            HumanoidController hc;
            if (iTeam is BotController)
            {
                BotController bc = (BotController) iTeam;
                if (bc.GetPlayerAi())
                    bc.GetPlayerAi().Pause();

                hc = bc;
            }
            else
            {
                hc = (HumanoidController) iTeam;
            }

            hc.DeactivateHumanoidAi();
            hc.DisableMovement();
        }

        // Death match lineup: team 1 faces 0 degrees and team 2 faces 180, with the main bot
        // facing the same way as team 1.
        if (initialMoveToPoint.IfDeathMatchPoint())
        {
            mainBotController.GetTransform().rotation = Quaternion.Euler(0, 0, 0);
            foreach (ITeam iTeam in visibleObjects)
            {
                HumanoidController hc = (HumanoidController) iTeam;
                hc.GetTransform().rotation = hc.GetTeam() == 1 ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(0, 180, 0);
            }
        }
    }

    /// <summary>
    /// Undoes the freeze from InstantiateHumanoids step by step, for the main bot and for every
    /// tracked bot.
    /// </summary>
    public void LaunchGame()
    {
        mainBotController.ActivateHumanoidAi();
        mainBotController.EnableMovement(false);
        mainBotController.GetPlayer().Resume();

        foreach (ITeam iTeam in visibleObjects)
        {
            HumanoidController hc;
            if (iTeam is BotController)
            {
                BotController bc = (BotController) iTeam;
                if (bc.GetPlayerAi())
                    bc.GetPlayerAi().Resume();

                hc = bc;
            }
            else
            {
                hc = (HumanoidController) iTeam;
            }

            hc.ActivateHumanoidAi();
            hc.EnableMovement(false);
        }
    }

    /// <summary>
    /// Sets the flag that stops Update and FixedUpdate, and pauses each timer so that its remaining
    /// wait carries over the pause. The team 1 respawn timer is paused only when a respawn is
    /// pending.
    /// </summary>
    public void Pause()
    {
        isPaused = true;
        checkVisibleObjects.Pause();
        checkSupportActionTeam1.Pause();
        checkSupportActionTeam2.Pause();
        gameManagerAddPoints.Pause();

        respawnPlayerTeam2Timer.Pause();
        if (respawnPlayerTeam1Timer != null)
            respawnPlayerTeam1Timer.Pause();
    }

    public void Resume()
    {
        isPaused = false;
        checkVisibleObjects.Resume();
        checkSupportActionTeam1.Resume();
        checkSupportActionTeam2.Resume();
        gameManagerAddPoints.Resume();

        respawnPlayerTeam2Timer.Resume();
        if (respawnPlayerTeam1Timer != null)
            respawnPlayerTeam1Timer.Resume();
    }

    /// <summary>
    /// Called from the death listener with the dead bot's type and team; the points go to the other
    /// team. Example: a team 2 GENERAL is killed, so pts is 40, attackedTeam is 1, and the kill
    /// feed reads "+40 Killed GENERAL". Types without a case, such as ROBOT, give 10.
    /// </summary>
    public void KillHumanoidAddPoints(GameObjectType gameObjectType, int team,
        HumanoidController humanoidController)
    {
        int pts = 10;

        switch (gameObjectType)
        {
            case GameObjectType.PLAYER: pts = 70; break;
            case GameObjectType.GENERAL: pts = 40; break;
            case GameObjectType.SOLDER: pts = 20; break;
        }

        int attackedTeam = team == 1 ? 2 : 1;

        // A dead team 2 player blocks new team 2 players for mainBotRespawnDelay seconds through
        // respawnPlayerTeam2Timer.
        if (team == 2 && gameObjectType == GameObjectType.PLAYER)
        {
            respawnPlayerTeam2Timer = new CALRALIO_Timer().Wait(mainBotRespawnDelay);
        }

        // The score panel and the floating points are skipped during death match; the statistics
        // and the kill feed are not.
        if (activeMoveToPoint == null || !activeMoveToPoint.IfDeathMatchPoint())
        {
            ObjectReferences.topRightAnchor.GetSignsPanel().AddValue(attackedTeam, pts);

            if (humanoidController != null)
            {
                ObjectReferences.bottomLeftAnchor.GetDamageInfoPanel()
                    .CreatePointsInfo(pts, true, humanoidController.GetPosition().ModifyAddValues(0, 1, 0),
                        attackedTeam);
            }
        }

        if (humanoidController != null)
        {
            // Only a value other than -1 is passed to the statistics, together with the dead bot's
            // team.
            if (humanoidController.IfDamageMadeByPlayer() != -1)
                BattleStatisticObject.GetInstance().KilledInfo(humanoidController.IfDamageMadeByPlayer(), team);
        }

        string infoStr = "+" + pts + " Killed " + gameObjectType;
        ObjectReferences.topLeftAnchor.GetKillInfoPanel().CreateKillInfo(attackedTeam, infoStr,
            KillInfoPanel.KillInfoStatus.STATE_0);
    }

    // BOTS
    private void CreateSupporHumanoudtAction(int team, bool epicSupportAction)
    {
        // Spawns reinforcements for one team at a support point of the active point; FixedUpdate
        // calls it only while activeMoveToPoint is set. Only the first SUPPORT action is used, and
        // nothing happens without one.
        MoveToPoint.MoveToPointAction moveToPointAction = null;

        foreach (MoveToPoint.MoveToPointAction a in activeMoveToPoint.moveToPointActions)
        {
            if (a.moveToPointActionType == MoveToPointActionTypes.SUPPORT)
            {
                moveToPointAction = a;
                break;
            }
        }

        if (moveToPointAction == null)
            return;

        // Heights are replaced by the main bot's y so only the horizontal distance counts. A
        // random support point within 15 of the main bot is swapped for the first one farther than
        // 15, and when there is none, nothing spawns.
        MoveToPoint supportMoveToPoint = moveToPointAction.moveToPoints[
            UnityEngine.Random.Range(0, moveToPointAction.moveToPoints.Length)];
        Vector3 suppMtpPos = supportMoveToPoint.GetPosition()
            .ModifyReplaceValues(null, mainBotController.GetPosition().y, null);

        int supportDist = 15;
        if (mainBotController.GetPosition().IfCloserToTargetThan(suppMtpPos, supportDist))
        {
            supportMoveToPoint = null;
            foreach (MoveToPoint o in moveToPointAction.moveToPoints)
            {
                suppMtpPos = o.GetPosition()
                    .ModifyReplaceValues(null, mainBotController.GetPosition().y, null);
                if (mainBotController.GetPosition().IfFartherToTargetThan(suppMtpPos, supportDist))
                {
                    supportMoveToPoint = o;
                    break;
                }
            }
        }

        if (supportMoveToPoint == null)
            return;

        TeamType teamToCreateStr = team == 1 ? TeamType.TEAM_1 : TeamType.TEAM_2;

        // Types this team already has among the tracked bots, passed on so the holder can pick the
        // next type.
        List<GameObjectType> existsGameObjectTypesList = new List<GameObjectType>();

        foreach (ITeam iTeam in visibleObjects)
            if (iTeam.GetTeamType() == teamToCreateStr)
                existsGameObjectTypesList.Add(iTeam.GetGameObjectType());

        int t = 1;

        // Epic waves can triple the spawn: with fewer than 2 team 1 bots, or fewer than 3 team 2
        // bots, within 300 of the main bot, Random.Range(0, 10) < 4 gives a 40% chance of t = 3.
        // The main bot counts as one team 1 bot, so for team 1 this means no other ally nearby; a
        // dead main bot gives counts of 0.
        if (epicSupportAction)
        {
            int team1Count, team2Count;
            FindCountActiveTeamObjects(out team1Count, out team2Count, 300, false);

            if (teamToCreateStr == TeamType.TEAM_1)
            {
                if (team1Count < 2)
                    if (UnityEngine.Random.Range(0, 10) < 4)
                        t = 3;
            }
            else if (teamToCreateStr == TeamType.TEAM_2)
            {
                if (team2Count < 3)
                    if (UnityEngine.Random.Range(0, 10) < 4)
                        t = 3;
            }
        }

        for (int i = 0; i < t; i++)
        {
            CreateBotMoveToPoint(supportMoveToPoint, team, existsGameObjectTypesList, MoveToPointActionTypes.SUPPORT);
        }
    }

    /// <summary>
    /// Creates at most one bot of the type that the team's soldier info holder picks, at a random
    /// position of moveToPoint for that team. In death match it returns early when the team has no
    /// slot left, and it keeps a team's last credit for a PLAYER: with one credit left, any other
    /// type is dropped.
    /// </summary>
    private void CreateBotMoveToPoint(MoveToPoint moveToPoint, int team,
        List<GameObjectType> existsGameObjectTypesList, MoveToPointActionTypes moveToPointActionTypes)
    {
        bool successfullHumInc = false;

        if (activeMoveToPoint != null && activeMoveToPoint.IfDeathMatchPoint())
            if (!ObjectReferences.gameModule.DeathMatchIfCanAddHumanoidController(team))
                return;

        GameManagerSoldersInfoHolder.SoldersInfoHolder currentSoldersInfoHolder = null;
        switch (team)
        {
            case 1:
                currentSoldersInfoHolder = alliesSoldersInfoHolder;
                break;
            default:
                currentSoldersInfoHolder = oppositeSoldersInfoHolder;
                break;
        }

        // The last argument tells the holder whether team 2 may get a player now; for team 1 it is
        // always false.
        GameObjectType createGameObjectType = currentSoldersInfoHolder.GetNewGameObjectType(existsGameObjectTypesList,
            moveToPointActionTypes, team == 2 && respawnPlayerTeam2Timer.IfReady());

        if (activeMoveToPoint != null && activeMoveToPoint.IfDeathMatchPoint())
            if (ObjectReferences.gameModule.DeathMatchCreditsLeftCount(team) == 1 &&
                createGameObjectType != GameObjectType.PLAYER)
                return;

        // Recorded before creation, so later calls sharing this list see the type even when no bot
        // results, as with a blocked team 2 PLAYER.
        existsGameObjectTypesList.Add(createGameObjectType);

        HumanoidController createdHum = null;
        switch (createGameObjectType)
        {
            case GameObjectType.PLAYER:
                // A team 2 PLAYER is created only once its respawn timer is ready. In death match,
                // a player that isn't spawning at the DeathMatch point is moved to the player
                // spawn point looked up with 2.
                if (team == 1 || (team == 2 && respawnPlayerTeam2Timer.IfReady()))
                {
                    if (activeMoveToPoint != null && activeMoveToPoint.IfDeathMatchPoint() &&
                        moveToPoint.name != "DeathMatch")
                    {
                        moveToPoint = ObjectReferences.moveToPointManager.GetDeathMatchSpawnsPointPlayer(2);
                    }

                    createdHum = CreatePlayer(moveToPoint, team, moveToPoint.GetRandomPosition(team));
                    successfullHumInc = true;
                }

                break;
            case GameObjectType.GENERAL:
                createdHum = CreateGeneral(moveToPoint, team, moveToPoint.GetRandomPosition(team));
                successfullHumInc = true;
                break;
            case GameObjectType.SOLDER:
                createdHum = CreateSolder(moveToPoint, team, moveToPoint.GetRandomPosition(team));
                successfullHumInc = true;
                break;
            case GameObjectType.ROBOT:
                createdHum = CreateRobot(moveToPoint, team, moveToPoint.GetRandomPosition(team));
                successfullHumInc = true;
                break;
            case GameObjectType.ROBOT_SUPPORT:
                createdHum = CreateRobotSupport(moveToPoint, team, moveToPoint.GetRandomPosition(team));
                successfullHumInc = true;
                break;
            case GameObjectType.NONE:
                break;
        }

        // New bots head for the active point, or Point12 in the tutorial, with a radius of 7 on a
        // death match point and 1.5 elsewhere. The flag is true only when the target is a death
        // match point and the bot spawned at another point.
        if (createdHum != null)
            if (activeMoveToPoint != null)
            {
                MoveToPoint mtp;
                if (ObjectReferences.gameModule.IfTutorialMode())
                {
                    mtp = ObjectReferences.moveToPointManager.GetMoveToPoint("Point12");
                }
                else
                {
                    mtp = activeMoveToPoint;
                }

                createdHum.MoveToImportant(
                    mtp.GetPosition(),
                    mtp.IfDeathMatchPoint() ? 7 : 1.5f,
                    mtp.IfDeathMatchPoint() && !moveToPoint.IfDeathMatchPoint()
                );

                if (activeMoveToPoint.IfDeathMatchPoint())
                    createdHum.SetCurrentMoveToPoint(activeMoveToPoint);
            }

        // Each created bot uses up one of its team's death match slots.
        if (successfullHumInc)
            if (activeMoveToPoint != null)
                if (activeMoveToPoint.IfDeathMatchPoint())
                    ObjectReferences.gameModule.DeathMatchReduceAddHumanoidController(team);
    }

    /// <summary>
    /// Each Create helper asks the humanoid manager for its type, sets the point before activating
    /// the bot at the given position, and adds it to visibleObjects, which the culling, counting
    /// and listeners read.
    /// </summary>
    private BotController CreatePlayer(MoveToPoint moveToPoint, int team, Vector3 position)
    {
        BotController botController = ObjectReferences.humanoidManager.CreatePlayer(team);
        botController.SetCurrentMoveToPoint(moveToPoint);
        botController.Activate(position);

        AddITeamObject(botController, team);

        return botController;
    }

    private BotController CreateGeneral(MoveToPoint moveToPoint, int team, Vector3 position)
    {
        BotController botController = ObjectReferences.humanoidManager.CreateGeneral(team);
        botController.SetCurrentMoveToPoint(moveToPoint);
        botController.Activate(position);

        AddITeamObject(botController, team);

        return botController;
    }

    private BotController CreateSolder(MoveToPoint moveToPoint, int team, Vector3 position)
    {
        BotController botController = ObjectReferences.humanoidManager.CreateSolder(team);
        botController.SetCurrentMoveToPoint(moveToPoint);
        botController.Activate(position);

        AddITeamObject(botController, team);

        return botController;
    }

    private RobotController CreateRobot(MoveToPoint moveToPoint, int team, Vector3 position)
    {
        RobotController botController = ObjectReferences.humanoidManager.CreateRobot(team);
        botController.SetCurrentMoveToPoint(moveToPoint);
        botController.Activate(position);

        AddITeamObject(botController, team);

        return botController;
    }

    private RobotSupportController CreateRobotSupport(MoveToPoint moveToPoint, int team, Vector3 position)
    {
        RobotSupportController botController = ObjectReferences.humanoidManager.CreateRobotSupport(team);
        botController.SetCurrentMoveToPoint(moveToPoint);
        botController.Activate(position);

        AddITeamObject(botController, team);

        return botController;
    }

    // OTHER
    private void AddITeamObject(ITeam iTeam, int team)
    {
        // Appends without a duplicate check; every Create helper goes through here.
        visibleObjects.Add(iTeam);
    }

    /// <summary>
    /// Both listeners remove through here; a bot not in the list is ignored, and the team and death
    /// flag don't change the result.
    /// </summary>
    private void RemoveITeamObject(ITeam iTeam, int team, bool isDethEvent)
    {
        if (visibleObjects.Contains(iTeam))
            visibleObjects.Remove(iTeam);
    }

    // FETCH DATA
    private void FindCountActiveTeamObjects(out int team1, out int team2,
        int sqrtDistFromMain, bool fromCamera = false)
    {
        // Counts team 1 and team 2 bots within sqrtDistFromMain of the main bot, or of the camera
        // when fromCamera is true. From the main bot it returns 0 and 0 if the main bot is dead or
        // inactive; otherwise it adds the main bot to team 1, since it isn't in visibleObjects.
        // From the camera, the main bot is added only when alive and active. Example: an alive
        // main bot with two team 1 bots and one team 2 bot in range gives 3 and 1.
        team1 = 0;
        team2 = 0;

        Vector3 mainPosition;
        if (fromCamera)
        {
            mainPosition = ObjectReferences.cameraController.GetPosition();
        }
        else
        {
            if (mainBotController.IfDead() || !mainBotController.PoolIfObjectActive())
                return;

            mainPosition = mainBotController.GetPosition();
        }

        if (fromCamera)
        {
            if (!mainBotController.IfDead() && mainBotController.PoolIfObjectActive())
                team1++;
        }
        else
        {
            team1++;
        }

        foreach (ITeam iTeam in visibleObjects)
        {
            // Entries are cast to HumanoidController, the type every Create helper's result is
            // stored as in CreateBotMoveToPoint.
            if (((HumanoidController) iTeam).GetPosition().IfFartherToTargetThan(mainPosition, sqrtDistFromMain))
            {
                continue;
            }

            switch (iTeam.GetTeamType())
            {
                case TeamType.TEAM_1:
                {
                    team1++;
                    break;
                }
                case TeamType.TEAM_2:
                {
                    team2++;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Counts tracked bots of one type and team; the main bot is never counted.
    /// </summary>
    private int TeamObjectCount(GameObjectType gameObjectType, TeamType teamType)
    {
        int i = 0;

        foreach (ITeam iTeam in visibleObjects)
        {
            if (iTeam.GetTeamType() == teamType && iTeam.GetGameObjectType() == gameObjectType)
            {
                i++;
            }
        }

        return i;
    }

    // LISTENERS
    private void ListenerMoveToPointChangedEvent(MoveToPoint moveToPoint)
    {
        // Handles the main bot reaching a new point: makes it active, may spawn a wave there, then
        // locks it. A wave needs the point to have actions and the main bot to be more than 15
        // away from it horizontally.
        if (!enableListenerMoveToPointChangeAction)
            return;

        activeMoveToPoint = moveToPoint;

        Vector3 mtpPos = moveToPoint.GetPosition().ModifyReplaceValues(null, mainBotController.GetPosition().y, null);
        if (moveToPoint.moveToPointActions.Length != 0 && mainBotController.GetPosition().IfFartherToTargetThan(mtpPos, 15))
        {
            int team1Count, team2Count;
            // The team 1 count within 400 of the main bot, the main bot included, decides whether
            // FIGHT qualifies and how big its wave is.
            FindCountActiveTeamObjects(out team1Count, out team2Count, 400, false);

            List<MoveToPoint.MoveToPointAction> createHumanoidMoveToPointActions =
                new List<MoveToPoint.MoveToPointAction>();

            // SUPPORT actions are left to the support timers. FIGHT qualifies while team 1 has
            // fewer than 3 nearby, and RUN qualifies when one of its points is the point the main
            // bot came from. One qualifying action is then chosen at random.
            foreach (MoveToPoint.MoveToPointAction mtpa in activeMoveToPoint.moveToPointActions)
            {
                if (mtpa.moveToPointActionType == MoveToPointActionTypes.SUPPORT)
                {
                    continue;
                }
                
                if (mtpa.moveToPointActionType == MoveToPointActionTypes.FIGHT)
                {
                    if (team1Count < 3)
                        createHumanoidMoveToPointActions.Add(mtpa);
                }
                else if (mtpa.moveToPointActionType == MoveToPointActionTypes.RUN)
                {
                    foreach (MoveToPoint mtp in mtpa.moveToPoints)
                    {
                        if (mtp == mainBotController.GetPrevMoveToPoint())
                        {
                            createHumanoidMoveToPointActions.Add(mtpa);
                            break;
                        }
                    }
                }
            }

            if (createHumanoidMoveToPointActions.Count != 0)
            {
                MoveToPoint.MoveToPointAction randomCreateHumanoidMoveToPointAction =
                    createHumanoidMoveToPointActions[
                        UnityEngine.Random.Range(0, createHumanoidMoveToPointActions.Count)];
                switch (randomCreateHumanoidMoveToPointAction.moveToPointActionType)
                {
                    case MoveToPointActionTypes.WAIT:

                        checkVisibleObjects.IncreaseWait(5); // задержка для того чтоб ботов не было видно при создании

                        List<GameObjectType> waitExistsGameObjectTypesList = new List<GameObjectType>();

                        if (TeamObjectCount(GameObjectType.PLAYER, TeamType.TEAM_2) > 0)
                            waitExistsGameObjectTypesList.Add(GameObjectType.PLAYER);
                        
                        for (int i = 0; i < 5; i++)
                        {
                            CreateBotMoveToPoint(moveToPoint, 2, waitExistsGameObjectTypesList,
                                MoveToPointActionTypes.WAIT);
                        }

                        break;
                    
                    case MoveToPointActionTypes.FIGHT:

                        List<GameObjectType> fightExistsGameObjectTypesList = new List<GameObjectType>();

                        checkVisibleObjects.IncreaseWait(5); // задержка для того чтоб ботов не было видно при создании

                        // Fewer allies nearby means a bigger team 1 wave: a count of 1 gives 5, 2
                        // gives 4, 3 gives 3, and more gives 2.
                        int fightCreateCount = 0;
                        if (team1Count < 2)
                            fightCreateCount = 5;
                        else if (team1Count < 3)
                            fightCreateCount = 4;
                        else if (team1Count < 4)
                            fightCreateCount = 3;
                        else
                            fightCreateCount = 2;

                        // When team 1 already has a GENERAL, two GENERAL entries are pre-seeded
                        // into the list the holder sees.
                        if (TeamObjectCount(GameObjectType.GENERAL, TeamType.TEAM_1) > 0)
                        {
                            fightExistsGameObjectTypesList.Add(GameObjectType.GENERAL);
                            fightExistsGameObjectTypesList.Add(GameObjectType.GENERAL);
                        }

                        for (int i = 0; i < fightCreateCount; i++)
                        {
                            CreateBotMoveToPoint(moveToPoint, 1, fightExistsGameObjectTypesList,
                                MoveToPointActionTypes.FIGHT);
                        }

                        // Team 2 then gets five spawns with a fresh list, pre-seeded with PLAYER
                        // when a team 2 player is tracked.
                        fightExistsGameObjectTypesList = new List<GameObjectType>();

                        if (TeamObjectCount(GameObjectType.PLAYER, TeamType.TEAM_2) > 0)
                            fightExistsGameObjectTypesList.Add(GameObjectType.PLAYER);
                        
                        for (int i = 0; i < 5; i++)
                        {
                            CreateBotMoveToPoint(moveToPoint, 2, fightExistsGameObjectTypesList,
                                MoveToPointActionTypes.FIGHT);
                        }

                        break;


                    case MoveToPointActionTypes.RUN:

                        checkVisibleObjects.IncreaseWait(5); // задержка для того чтоб ботов не было видно при создании

                        List<GameObjectType> runExistsGameObjectTypesList = new List<GameObjectType>();

                        if (TeamObjectCount(GameObjectType.PLAYER, TeamType.TEAM_2) > 0)
                            runExistsGameObjectTypesList.Add(GameObjectType.PLAYER);

                        for (int i = 0; i < 5; i++)
                        {
                            CreateBotMoveToPoint(moveToPoint, 2, runExistsGameObjectTypesList,
                                MoveToPointActionTypes.RUN);
                        }

                        // After spawning, every tracked team 2 bot, not only the new ones, is sent
                        // toward the point the main bot came from, with radius 1.5.
                        foreach (ITeam iTeam in visibleObjects)
                        {
                            if (iTeam.GetTeamType() == TeamType.TEAM_2)
                                ((HumanoidController) iTeam).MoveToImportant(
                                    mainBotController.GetPrevMoveToPoint().GetPosition(), 1.5f, false);
                        }

                        break;
                }
            }
        }

        // Locked whether or not a wave spawned; FixedUpdate and the death listener unlock it
        // later.
        moveToPoint.Lock();
    }

    /// <summary>
    /// Removes the dead bot, scores the kill, then handles point unlocking, the main bot's respawn
    /// and the end of a death match.
    /// </summary>
    private void ListenerBotControllerDeathEvent(HumanoidController humanoidController)
    {
        RemoveITeamObject(humanoidController, humanoidController.GetTeam(), true);

        KillHumanoidAddPoints(humanoidController.GetGameObjectType(), humanoidController.GetTeam(), humanoidController);

        int team1Count, team2Count;
        FindCountActiveTeamObjects(out team1Count, out team2Count, 1000, false);

        // With a side empty within 1000 of the main bot, or with the main bot itself dead, a
        // locked normal point is unlocked; death match points stay locked.
        if (team1Count == 0 || team2Count == 0 || mainBotController == humanoidController)
        {
            if (activeMoveToPoint != null)
            {
                if (activeMoveToPoint.IfLocked())
                {
                    if (!activeMoveToPoint.IfDeathMatchPoint())
                        activeMoveToPoint.Unlock();
                }
            }
        }

        if (mainBotController == humanoidController)
        {
            bool allowRespawn = true;
            if (activeMoveToPoint != null)
            {
                if (activeMoveToPoint.IfDeathMatchPoint())
                {
                    ObjectReferences.cameraController.StopTargetFollow();

                    // In death match the camera stops following, and the respawn is refused when
                    // team 1 has no slot left.
                    if (!ObjectReferences.gameModule.DeathMatchIfCanAddHumanoidController(1))
                    {
                        allowRespawn = false;
                    }
                }
            }

            if (allowRespawn)
            {
                respawnPlayerTeam1Timer = new CALRALIO_Timer().Wait(mainBotRespawnDelay);
                ObjectReferences.centerAnchor.GetMainTimerPanel().Activate(true);
            }
        }

        if (activeMoveToPoint != null)
        {
            if (activeMoveToPoint.IfDeathMatchPoint())
            {
                int team1Count1, team2Count1;
                // Counts from the camera, which still works while the main bot is dead. A side
                // loses when it has nobody within 1000 of the camera and no credits left; if both
                // lose at once, allyWin is true.
                FindCountActiveTeamObjects(out team1Count1, out team2Count1, 1000, true);

                bool noAllyByLeftSoldiers =
                    team1Count1 == 0 && ObjectReferences.gameModule.DeathMatchCreditsLeftCount(1) == 0;
                bool noRedByLeftSoldiers =
                    team2Count1 == 0 && ObjectReferences.gameModule.DeathMatchCreditsLeftCount(2) == 0;

                if (noAllyByLeftSoldiers || noRedByLeftSoldiers)
                {
                    if (OnDeathMatchFinished != null)
                    {
                        OnDeathMatchFinished(noRedByLeftSoldiers ? true : false, false, team1Count1, team2Count1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Deactivation only stops tracking the bot: no points and no respawn.
    /// </summary>
    private void ListenerBotControllerDeactivateEvent(HumanoidController humanoidController)
    {
        RemoveITeamObject(humanoidController, humanoidController.GetTeam(), false);
    }

    // TUTORIAL
    public BotController GetMainBotController()
    {
        return mainBotController;
    }

    /// <summary>
    /// Returns the first tracked team 2 PLAYER, or null when none is tracked.
    /// </summary>
    public BotController GetMainBotOppoditeTeamController()
    {
        foreach (ITeam iTeam in visibleObjects)
        {
            if (iTeam.GetTeamType() == TeamType.TEAM_2 && iTeam.GetGameObjectType() == GameObjectType.PLAYER)
            {
                return (BotController) iTeam;
            }
        }

        return null;
    }

    /// <summary>
    /// Clears the tutorial task on every tracked BotController; other tracked types are skipped.
    /// </summary>
    public void ResetTutorialTaskForAllBotControllers()
    {
        foreach (ITeam iTeam in visibleObjects)
        {
            if (iTeam is BotController)
            {
                BotController bc = (BotController) iTeam;
                bc.TutorialTask(BotController.TutorialTasks.NONE);
            }
        }
    }
}
