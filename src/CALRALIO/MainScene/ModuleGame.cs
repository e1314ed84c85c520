/*
 * Runs one tournament board game. EnableInherit wires the panels and managers, then either creates
 * new avatars and a starting card or restores avatars, cards and the active turn from prefs. It
 * then starts a turn. A human turn waits for a point click, while an AI turn picks a point in
 * AvatarTurn. Either way ListenerMoveToPointControllerClickEvent starts the move. Avatar manager
 * events then lead to CheckNewPoint (pick up a card or start a battle) and TurnFinished, which
 * arms a timer that FixedUpdateInherit polls to hand the turn on. The shared task, gameFinished
 * and isGamePaused fields drive the battle animation in UpdateInherit and the podium and medal
 * sequence in FixedUpdateInherit.
 */
using CALRALIO.MainMenuScene;
using CALRALIO.Core;
using CALRALIO.Types;
using CALRALIO.Types.SpellTypes;
using CALRALIO.Types.SpellAnimationTypes;
using CALRALIO.Achivments;
using CALRALIO.LauncherScene;
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace CALRALIO.MainScene
{
    /// <summary>
    /// Overrides the ModuleBase hooks for enable, disable, per-frame update, fixed update and save.
    /// Apart from the public ResetPrefs, every other member is a private helper or an event
    /// listener.
    /// </summary>
    public class ModuleGame : ModuleBase
    {
        /// <summary>
        /// Phase of the battle and finish sequence that the update hooks switch on. FIGHT is set
        /// only in CheckNewPoint for meetings between two AI avatars. DAMAGE_ANIMATION is set by
        /// ShowDamageAnimation, DAMAGE_ANIMATION_FINISHED when the damage sprite ends, and
        /// GAME_FINISH once the podium moves start.
        /// </summary>
        private enum Task
        {
            /// <summary>
            /// Default value, and the value UpdateInherit restores after a battle has been fully
            /// played out.
            /// </summary>
            NONE,
            FIGHT,
            DAMAGE_ANIMATION,
            DAMAGE_ANIMATION_FINISHED,
            GAME_FINISH
        }

        private SettingsCommon settingsCommon;
        private MapManager mapManager;
        private AvatarManager avatarManager;
        private CardsManager cardsManager;
        private HumanoidManager humanoidManager;
        private CanvasInterface canvasInterface;
        private PanelMoveToPoints panelMoveToPoints;
        private PanelPlayersStatistics panelPlayersStatistics;
        private PanelMainPlayerPreBattle panelMainPlayerPreBattle;
        private PanelButtonsTopRight panelButtonsTopRight;
        private PanelBattleSettings panelBattleSettings;
        private PanelButtonsBottomLeft panelButtonsBottomLeft;
        private ProgressbarController fightProgressbar;
        /// <summary>
        /// Counts finished turns of the active avatar; TurnFinished uses it to decide when to spawn
        /// cards, and it is saved and restored under the CARDS prefs class.
        /// </summary>
        private int turnsIncrementer;
        private Task task;
        /// <summary>
        /// The avatar1 and avatar2 of the latest BattleResults call; UpdateInherit resumes both
        /// after the damage animation, and SaveInherit stores their target points while that
        /// animation runs.
        /// </summary>
        private AvatarController tempAvatar1;
        private AvatarController tempAvatar2;

        /// <summary>
        /// Once true, UpdateInherit returns at once and FixedUpdateInherit only runs the finish
        /// sequence; nothing in this class sets it back to false.
        /// </summary>
        private bool gameFinished;

        /// <summary>
        /// When true, AI avatars also wait for point clicks instead of choosing a move;
        /// EnableInherit sets it to false.
        /// </summary>
        private bool debugAvatarManualControl;

        /// <summary>
        /// Set by TurnFinished and cleared by FixedUpdateInherit when the delay timer is ready and
        /// the next avatar takes its turn.
        /// </summary>
        private bool nextAvatarTurnRequest;
        private CALRALIO_Timer nextAvatarTurnRequestTimer;
        /// <summary>
        /// Seconds between the end of one turn and the start of the next, set to 0.5 in
        /// EnableInherit.
        /// </summary>
        private float nextAvatarTurnRequestTimerDelay;

        /// <summary>
        /// True while the battle settings panel is sliding out, so the moving-stop listener
        /// deactivates it; false while it slides in, so it stays visible when the move ends.
        /// </summary>
        private bool panelBattleSettingsHidTask;

        private bool isGamePaused;

        /// <summary>
        /// Null until the podium moves start; FixedUpdateInherit then re-arms it every 0.3 seconds
        /// until the statistics panels stop moving, and sets it back to null after placing the
        /// medals.
        /// </summary>
        private CALRALIO_Timer gameFinishedShowMedalsTimer;

        public ModuleGame() : base()
        {

        }

        /// <summary>
        /// Order matters here: the map is initialized before avatars are created because
        /// CreateAvatar takes points from mapManager. The avatar event listeners are attached only
        /// after every avatar and restored card exists.
        /// </summary>
        protected override void EnableInherit(GameEngineToken token)
        {
            debugAvatarManualControl = false;

            turnsIncrementer = 0;
            nextAvatarTurnRequestTimer = new CALRALIO_Timer();
            nextAvatarTurnRequestTimerDelay = 0.5f;

            settingsCommon = GameEngineBase.GetInstance().GetSettings<SettingsCommon>();
            panelMoveToPoints = GameEngineBase.GetInstance().GetPanel<PanelMoveToPoints>();
            panelPlayersStatistics = GameEngineBase.GetInstance().GetPanel<PanelPlayersStatistics>();
            panelMainPlayerPreBattle = GameEngineBase.GetInstance().GetPanel<PanelMainPlayerPreBattle>();
            panelButtonsTopRight = GameEngineBase.GetInstance().GetPanel<PanelButtonsTopRight>();
            panelBattleSettings = GameEngineBase.GetInstance().GetPanel<PanelBattleSettings>();
            panelBattleSettings.OnButtonCancelClickAction += ListenerPanelBattleSettingsCancelButtonClickAction;
            panelBattleSettings.OnButtonApplyClickAction += ListenerPanelBattleSettingsApplyButtonClickAction;
            panelBattleSettings.OnButtonChangeSettingsTypeClickAction += ListenerPanelBattleSettingsChangeSettingsTypeButtonClickAction;
            panelBattleSettings.GetMoveTo3D().OnMovingStop += ListenerPanelBattleSettingsMovingStop;
            panelButtonsBottomLeft = GameEngineBase.GetInstance().GetPanel<PanelButtonsBottomLeft>();
            panelButtonsBottomLeft.Enable();
            panelButtonsBottomLeft.OnBackButtonClickAction += ListenerBackButtonClickAction;
            panelButtonsTopRight.OnSettingsButtonClickEvent += ListenerSettingsButtonClickEvent;
            panelButtonsTopRight.OnPauseButtonClickEvent += ListenerPauseButtonClickEvent;
            panelMoveToPoints.Enable();
            panelPlayersStatistics.Enable();
            GameEngineBase.GetInstance().GetPanel<PanelButtonsTopRight>().Enable();
            mapManager = GameEngineBase.GetInstance().GetManager<MapManager>();
            avatarManager = GameEngineBase.GetInstance().GetManager<AvatarManager>();
            cardsManager = GameEngineBase.GetInstance().GetManager<CardsManager>();
            humanoidManager = GameEngineBase.GetInstance().GetManager<HumanoidManager>();
            canvasInterface = GameEngineBase.GetInstance().GetCanvas<CanvasInterface>();
            // Starts fading out the scene fader; FixedUpdateInherit later checks this fader's
            // alpha before it starts the finish sequence.
            canvasInterface.GetCameraScreenFader().DeactivateSceneFade(0.3f);

            // Defaults to 3 players when nothing is stored.
            int numberOfPlayers = PrefsObject.GetInstance().GetPref<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "numberOfPlayers"), 3);
            int[] avatarSetIds = PrefsObject.GetInstance().GetArray<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "avatarSetIds"));
            int[] avatarPointIds = PrefsObject.GetInstance().GetArray<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "avatarPointIds"));
            // A saved session counts only when the stored set-id array has exactly one entry per
            // player; for example, with the default 3 players, a saved array of 3 ids restores the
            // session and any other length starts a new one.
            bool prefsExists = avatarSetIds.Length == numberOfPlayers;

            mapManager.Enable();
            mapManager.InitializeMap(prefsExists);
            mapManager.OnMoveToPointControllerClickEvent += ListenerMoveToPointControllerClickEvent;
            avatarManager.Enable();
            cardsManager.Enable();
            humanoidManager.Enable();

            int mainAvatarSetId = ObjectReferences.avatarsSettings.GetMainTeamSetId(true);
            // Fewer saved ids than players means a new game. The main player gets the main team
            // set and every other avatar gets a random set, and every avatar gets a random point
            // and a single empty card.
            if (avatarSetIds.Length < numberOfPlayers)
            {
                CreateAvatar(true, mainAvatarSetId, -1, null);
                for (int i = 1; i < numberOfPlayers; i++)
                {
                    CreateAvatar(false, -1, -1, null);
                }
            }
            else
            {
                for (int i = 0; i < numberOfPlayers; i++)
                {
                    int[] avatarCardStatistics = PrefsObject.GetInstance().GetArray<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "avatarCardStatistics" + i));
                    // Index 0 is always the main player and uses the current main team set id, not
                    // the saved one; the other indexes restore their saved set id, point and card
                    // types.
                    CreateAvatar(i == 0, i == 0 ? mainAvatarSetId : avatarSetIds[i], avatarPointIds[i], avatarCardStatistics);
                }
            }
            avatarManager.OnAvatarChangedPointEvent += ListenerAvatarChangedPointEvent;
            avatarManager.OnAvatarPointReachedEvent += ListenerAvatarPointReachedEvent;
            avatarManager.OnFullCardComplectEvent += ListenerAvatarFullCardComplectEvent;

            avatarManager.SortAvatarStatisticsController(false);

            if (prefsExists)
            {
                // The saved card layout is two parallel arrays: entry i of pointsWithCardsIds
                // holds a card whose spell type is entry i of cardTypes.
                turnsIncrementer = PrefsObject.GetInstance().GetPref<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.CARDS, "turnsIncrementer"), 0);

                int[] pointsWithCardsIds = PrefsObject.GetInstance().GetArray<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.CARDS, "pointsWithCardsIds"));
                int[] cardTypes = PrefsObject.GetInstance().GetArray<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.CARDS, "cardTypes"));
                for (int i = 0; i < pointsWithCardsIds.Length; i++)
                {
                    // Goes through the point-taking CreateCard overload, so a saved card is
                    // skipped when fewer than 3 points are empty.
                    CreateCard(mapManager.FindMoveToPointController(pointsWithCardsIds[i]), (SpellType)cardTypes[i]);
                }
            }
            else
            {
                // A new game starts with one card of SpellType.NONE on a random point, provided at
                // least 3 points are empty.
                CreateCard(SpellType.NONE);
            }

            // A restored session may already hold a finished game; then the avatars stay paused
            // and FixedUpdateInherit goes straight to the finish sequence without a new turn.
            if (avatarManager.IfFullCardComplect())
            {
                gameFinished = true;
                avatarManager.Pause();
            }
            else
            {
                // -1, the default, means no active avatar was saved, so the main player moves
                // first.
                int prevActiveAvatarSetId = PrefsObject.GetInstance().GetPref<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "activeAvatarSetId"), -1);
                if (prevActiveAvatarSetId == -1)
                {
                    AvatarTurn(avatarManager.GetMainPlayerAvatar());
                }
                else
                {
                    // Restores the avatar whose turn was in progress and, if it was saved
                    // mid-move, repeats the click on its target point so it continues there.
                    int prevActiveAvatarMovingToPoint = PrefsObject.GetInstance().GetPref<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "activeAvatarMovingToPoint"), -1);
                    AvatarController avatar = avatarManager.GetAvatarController(prevActiveAvatarSetId);
                    AvatarTurn(avatar);
                    if (prevActiveAvatarMovingToPoint != -1)
                    {
                        ListenerMoveToPointControllerClickEvent(mapManager.FindMoveToPointController(prevActiveAvatarMovingToPoint));
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the keys of a saved tournament: player setup, turn counter, active turn, the
        /// tournament team, achievement sets 1 to 7 and the pending battle winner; the next
        /// EnableInherit then starts a new game.
        /// </summary>
        public void ResetPrefs()
        {
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "numberOfPlayers"));
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "avatarSetIds"));
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "avatarPointIds"));
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.TEAM_SELECT, "turnamentMyTeam"));
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.CARDS, "turnsIncrementer"));
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "activeAvatarSetId"));
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "activeAvatarMovingToPoint"));
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.ACHIEVEMENT, "set1"));
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.ACHIEVEMENT, "set2"));
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.ACHIEVEMENT, "set3"));
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.ACHIEVEMENT, "set4"));
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.ACHIEVEMENT, "set5"));
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.ACHIEVEMENT, "set6"));
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.ACHIEVEMENT, "set7"));
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.BATTLE_FIELD, "prevBattleWinner"));
        }

        /// <summary>
        /// Disables only the four managers; the panels and the event subscriptions made in
        /// EnableInherit are left as they are.
        /// </summary>
        protected override void DisableInherit(GameEngineToken token)
        {
            mapManager.Disable();
            avatarManager.Disable();
            cardsManager.Disable();
            humanoidManager.Disable();
        }

        /// <summary>
        /// Per-frame part of the battle sequence: it fills the fight bar between two AI avatars,
        /// and it closes a battle once its damage animation has ended.
        /// </summary>
        protected override void UpdateInherit(GameEngineToken token)
        {
            if (gameFinished)
            {
                return;
            }

            if (task == Task.FIGHT)
            {
                if (!IfGamePaused())
                {
                    // Adds 200 times the frame time, for example about 3.3 per frame at 60 frames
                    // per second, and only while the game is not paused.
                    fightProgressbar.AddPercent(200.0f * Time.deltaTime);
                    if (fightProgressbar.IfFull())
                    {
                        // AutoBattle destroys the bar and, through BattleResults and
                        // ShowDamageAnimation, sets task to DAMAGE_ANIMATION, so this branch runs
                        // no more.
                        AutoBattle();
                    }
                }
            }
            else if (task == Task.DAMAGE_ANIMATION_FINISHED)
            {
                // The loser was sent towards a random point and paused in BattleResults, and the
                // attacker was paused on arrival in CheckNewPoint; both moves resume now.
                tempAvatar1.ResumeMovingToPoint();
                tempAvatar2.ResumeMovingToPoint();
                // Clearing the stored winner makes the next meeting with the main player open the
                // pre-battle panel instead of reusing an old result.
                PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.BATTLE_FIELD, "prevBattleWinner"));
                task = Task.NONE;
            }
        }

        /// <summary>
        /// When the game is finished and not paused, this runs the podium and medal sequence and
        /// returns. Otherwise it hands the turn to the next avatar once the delay armed by
        /// TurnFinished has passed.
        /// </summary>
        protected override void FixedUpdateInherit(GameEngineToken token)
        {
            if (gameFinished && !IfGamePaused())
            {
                if (task != Task.GAME_FINISH)
                {
                    // Waits until the scene fader's alpha falls below 0.6 before starting the
                    // finish sequence; this check runs only while task is not GAME_FINISH.
                    if (canvasInterface.GetCameraScreenFader().GetColor().a < 0.6f)
                    {
                        task = Task.GAME_FINISH;
                        GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(ManagerMusicSettings.MusicType.Event_tournament_end);
                        List<AvatarStatisticsController> controllers = new List<AvatarStatisticsController>();
                        foreach (AvatarController avatarController in avatarManager.GetAvatarControllerList())
                        {
                            controllers.Add(avatarController.GetAvatarStatisticsController());
                        }
                        // Ranks the statistics panels with their own comparison; a panel's place
                        // is its position in the sorted list, starting at 1.
                        controllers.Sort();
                        PanelSceneFaderLvl1 panelSceneFaderLvl1 = GameEngineBase.GetInstance().GetPanel<PanelSceneFaderLvl1>();
                        panelSceneFaderLvl1.Enable();
                        panelSceneFaderLvl1.GetCameraScreenFader().ActivateSceneFade(0.9f, 0.6f);
                        // Places 1 to 7 each fly at speed 1000 to a fixed anchored position: place
                        // 1 to (900, 35), then left and right columns at x 639 and 1217 for rows y
                        // -225, -541 and -754. Panels ranked below 7 are not moved.
                        int place = 0;
                        foreach (AvatarStatisticsController controller in controllers)
                        {
                            place++;
                            if (place == 1)
                            {
                                controller.GetMoveTo3D().MoveToStart(new Vector2(900.0f, 35.0f), 1000.0f);
                            }
                            else if (place == 2)
                            {
                                controller.GetMoveTo3D().MoveToStart(new Vector2(639.0f, -225.0f), 1000.0f);
                            }
                            else if (place == 3)
                            {
                                controller.GetMoveTo3D().MoveToStart(new Vector2(1217.0f, -225.0f), 1000.0f);
                            }
                            else if (place == 4)
                            {
                                controller.GetMoveTo3D().MoveToStart(new Vector2(639.0f, -541.0f), 1000.0f);
                            }
                            else if (place == 5)
                            {
                                controller.GetMoveTo3D().MoveToStart(new Vector2(1217.0f, -541.0f), 1000.0f);
                            }
                            else if (place == 6)
                            {
                                controller.GetMoveTo3D().MoveToStart(new Vector2(639.0f, -754.0f), 1000.0f);
                            }
                            else if (place == 7)
                            {
                                controller.GetMoveTo3D().MoveToStart(new Vector2(1217.0f, -754.0f), 1000.0f);
                            }
                        }
                        // First poll 0.3 seconds later; the else branch below keeps re-arming this
                        // until no panel is moving.
                        gameFinishedShowMedalsTimer = new CALRALIO_Timer().Wait(0.3f);
                    }
                }
                else
                {
                    // The null check stops this branch once the medals are placed, because the
                    // timer is set to null right after.
                    if (gameFinishedShowMedalsTimer != null && gameFinishedShowMedalsTimer.IfReady())
                    {
                        bool noAvatarIsMoving = true;
                        List<AvatarStatisticsController> controllers = new List<AvatarStatisticsController>();
                        foreach (AvatarController avatarController in avatarManager.GetAvatarControllerList())
                        {
                            controllers.Add(avatarController.GetAvatarStatisticsController());
                        }
                        // Sorted the same way as above, so each medal matches the place its panel
                        // was sent to.
                        controllers.Sort();
                        foreach (AvatarStatisticsController controller in controllers)
                        {
                            if (controller.GetMoveTo3D().IfMoveing())
                            {
                                noAvatarIsMoving = false;
                                break;
                            }
                        }
                        if (!noAvatarIsMoving)
                        {
                            gameFinishedShowMedalsTimer = new CALRALIO_Timer().Wait(0.3f);
                        }
                        else
                        {
                            GameEngineBase.GetInstance().GetPanel<PanelButtonsBottomRight>().Enable();
                            // The subscription is made once, because the timer is cleared on the
                            // next line and this branch cannot run again.
                            GameEngineBase.GetInstance().GetPanel<PanelButtonsBottomRight>().OnNewTournamentClickAction += ListenerNewTournamentButtonClickAction;

                            gameFinishedShowMedalsTimer = null;
                            int place = 0;
                            foreach (AvatarStatisticsController controller in controllers)
                            {
                                place++;
                                RectTransform rectTransform = controller.GetRectTransform();
                                // A medal is created under each statistics panel's parent and
                                // placed 220 units below the panel.
                                Transform medalTransform = CALRALIO_Helper.Instantiate(ObjectReferences.achievementsSettings.tournamentMedalPrefab, rectTransform.parent, new Vector3());
                                RectTransform medalRectTransform = medalTransform.GetComponent<RectTransform>();
                                medalRectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y - 220.0f);

                                var simpleSpellController = ObjectReferences.spellsManager.GetSimpleSpellController();
                                simpleSpellController.Activate();
                                simpleSpellController.SetParent(medalRectTransform);
                                // Plays frames 0 to 14 of SPELL_2 on the medal, one frame every
                                // 0.03 seconds; the listener deactivates the animation at its last
                                // frame.
                                simpleSpellController.SetSpellAnimationParameters(SpellAnimationType.SPELL_2, 0, 14);
                                simpleSpellController.SetCurrentFrame(0);
                                simpleSpellController.SetSpriteContainerRotation(Quaternion.Euler(0.0f, 0.0f, 0.0f));
                                simpleSpellController.SetLocalPosition(new Vector3(0.0f, 0.0f));
                                simpleSpellController.SetLocalScale(new Vector3(200.0f, 200.0f, 1.0f));
                                simpleSpellController.SetChangeDelay(0.03f);
                                simpleSpellController.SetLayer("UI");
                                simpleSpellController.OnFinalSpriteReachedAction += ListenerGameFinishedSpellFinalSpriteReachedAction;

                                // The medal image follows the same place rule as the saved
                                // tournament achievements: first place gets the win medal, places
                                // 2 and 3 the level 1 participation medal, and the rest the level
                                // 2 one.
                                if (place == 1)
                                {
                                    medalTransform.GetComponent<UnityEngine.UI.Image>().sprite = ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.P_TurnamentWin).sprite;
                                }
                                else if (place == 2 || place == 3)
                                {
                                    medalTransform.GetComponent<UnityEngine.UI.Image>().sprite = ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.P_TurnamentParticipateLvl1).sprite;
                                }
                                else
                                {
                                    medalTransform.GetComponent<UnityEngine.UI.Image>().sprite = ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.P_TurnamentParticipateLvl2).sprite;
                                }
                            }
                        }
                    }
                }
                // Returning here keeps a finished game from scheduling further turns.
                return;
            }

            if (nextAvatarTurnRequest)
            {
                if (nextAvatarTurnRequestTimer.IfReady())
                {
                    nextAvatarTurnRequest = false;
                    // The next turn starts only after the delay timer is ready, and
                    // nextAvatarTurnRequest is cleared first so the turn is handed on once.
                    AvatarTurn(avatarManager.GetNextAvatar());

                    // If the game is paused at this point, the newly active avatar is paused too,
                    // so it stays still until ResumeGame.
                    if (IfGamePaused())
                    {
                        avatarManager.GetActiveAvatarController().Pause();
                    }
                }
            }
        }

        /// <summary>
        /// Scrolls the points panel by the avatar's local position with both signs flipped; for
        /// example, an avatar at (300, -120) gives (-300, 120).
        /// </summary>
        private void ScrollContainerTo(AvatarController avatar)
        {
            Vector3 avatarLocalPosition = avatar.GetTransform().localPosition;
            panelMoveToPoints.ScrollContainerTo(new Vector2(-avatarLocalPosition.x, -avatarLocalPosition.y));
        }

        /// <summary>
        /// Switches task to DAMAGE_ANIMATION, which holds off SaveInherit's normal handling and
        /// UpdateInherit's fight branch, then plays frames 0 to 12 of DAMAGE_1 on the avatar at
        /// 0.03 seconds per frame.
        /// </summary>
        private void ShowDamageAnimation(AvatarController avatar)
        {
            task = Task.DAMAGE_ANIMATION;
            GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(ManagerMusicSettings.MusicType.Tournament_damage_spell);
            SimpleSpellController simpleSpellController = ObjectReferences.spellsManager.GetSimpleSpellController();
            simpleSpellController.Activate();
            simpleSpellController.SetParent(avatar.GetTransform());
            simpleSpellController.SetSpellAnimationParameters(SpellAnimationType.DAMAGE_1, 0, 12);
            simpleSpellController.SetSpriteContainerRotation(Quaternion.Euler(0.0f, 0.0f, 0.0f));
            simpleSpellController.SetLocalPosition(new Vector3(0.0f, 0.0f, 0.0f));
            simpleSpellController.SetLocalScale(new Vector3(200.0f, 200.0f, 1.0f));
            simpleSpellController.SetChangeDelay(0.03f);
            simpleSpellController.SetLayer("UI");
            // Sorting order 1 is set for the damage animation only; the medal animation in
            // FixedUpdateInherit does not set one.
            simpleSpellController.SetSortingOrder(1);
            simpleSpellController.OnFinalSpriteReachedAction += ListenerDamageSpellFinalSpriteReachedAction;
        }

        /// <summary>
        /// Ends the damage animation; UpdateInherit sees DAMAGE_ANIMATION_FINISHED on its next
        /// frame and resumes both battle avatars.
        /// </summary>
        private void ListenerDamageSpellFinalSpriteReachedAction(SimpleSpellController script)
        {
            script.Deactivate();
            task = Task.DAMAGE_ANIMATION_FINISHED;
        }

        /// <summary>
        /// Writes the map, the turn counter, and for each avatar its set id, point and card types,
        /// plus the active avatar and its pending target. A save taken during a damage animation
        /// records state as if the battle had already been resolved.
        /// </summary>
        protected override void SaveInherit(GameEngineToken token)
        {
            mapManager.Save();
            PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.CARDS, "turnsIncrementer"), turnsIncrementer);

            List<AvatarController> avatars = avatarManager.GetAvatarControllerList();
            int[] avatarSetIds = new int[avatars.Count];
            int[] avatarPointIds = new int[avatars.Count];
            for (int i = 0; i < avatars.Count; i++)
            {
                AvatarController avatar = avatars[i];
                avatarSetIds[i] = avatar.GetSetId();
                // While the damage animation runs, both battle avatars are stored at the point
                // they are moving to, not the point they currently hold.
                if (task == Task.DAMAGE_ANIMATION && (avatar == tempAvatar1 || avatar == tempAvatar2))
                {
                    avatarPointIds[i] = avatar.GetMovingToPoint().GetId();
                }
                else
                {
                    avatarPointIds[i] = avatar.GetCurrentPoint().GetId();
                }

                // Card types go under a per-avatar key with the list index as suffix;
                // EnableInherit reads them back by the same index, and it treats index 0 as the
                // main player.
                int[] cardTypes = new int[avatar.GetCardsCount()];
                for (int j = 0; j < avatar.GetCardsCount(); j++)
                {
                    CardController card = avatar.GetCards()[j];
                    cardTypes[j] = (int)card.GetSpellType();
                }
                PrefsObject.GetInstance().SetArray(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "avatarCardStatistics" + i), cardTypes);
            }
            PrefsObject.GetInstance().SetArray(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "avatarSetIds"), avatarSetIds);
            PrefsObject.GetInstance().SetArray(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "avatarPointIds"), avatarPointIds);
            AvatarController activeAvatarController = avatarManager.GetActiveAvatarController();
            // A save during a damage animation records the avatar after the active one as active;
            // a restored game therefore starts with the following turn.
            if (task == Task.DAMAGE_ANIMATION)
            {
                PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "activeAvatarSetId"), avatarManager.GetNextAvatar(false).GetSetId());
            }
            else
            {
                PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "activeAvatarSetId"), activeAvatarController.GetSetId());
            }
            // A target point is stored only when the active avatar is mid-move and no damage
            // animation is running; otherwise -1 means no move to replay on restore.
            if (activeAvatarController.GetMovingToPoint() != activeAvatarController.GetCurrentPoint() && task != Task.DAMAGE_ANIMATION)
            {
                PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "activeAvatarMovingToPoint"), activeAvatarController.GetMovingToPoint().GetId());
            }
            else
            {
                PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "activeAvatarMovingToPoint"), -1);
            }
        }

        private bool IfGamePaused()
        {
            return isGamePaused;
        }

        /// <summary>
        /// Pauses both timers so that elapsed time does not count while paused, then sets the flag
        /// and pauses all avatars; the timers are null-checked because the medals timer is usually
        /// null.
        /// </summary>
        private void PauseGame()
        {
            if (nextAvatarTurnRequestTimer != null)
            {
                nextAvatarTurnRequestTimer.Pause();
            }
            if (gameFinishedShowMedalsTimer != null)
            {
                gameFinishedShowMedalsTimer.Pause();
            }
            isGamePaused = true;
            avatarManager.Pause();
        }

        /// <summary>
        /// Exact inverse of PauseGame: resumes the same timers, clears the flag and resumes the
        /// avatars.
        /// </summary>
        private void ResumeGame()
        {
            if (nextAvatarTurnRequestTimer != null)
            {
                nextAvatarTurnRequestTimer.Resume();
            }
            if (gameFinishedShowMedalsTimer != null)
            {
                gameFinishedShowMedalsTimer.Resume();
            }
            isGamePaused = false;
            avatarManager.Resume();
        }

        /// <summary>
        /// pointId -1 picks a random point and teamSetId -1 picks a random set. If no set can be
        /// picked, the method returns without creating an avatar, leaving fewer avatars than
        /// players.
        /// </summary>
        private void CreateAvatar(bool isMainPlayer, int teamSetId, int pointId, int[] cardIds)
        {
            MoveToPointController point = pointId == -1 ? mapManager.GetRandomMoveToPointController() : mapManager.FindMoveToPointController(pointId);
            if (teamSetId == -1)
            {
                teamSetId = ObjectReferences.avatarsSettings.GetRandomSetId();
                if (teamSetId == -1)
                {
                    return;
                }
            }
            // Marks the set as busy before the avatar is built from it.
            ObjectReferences.avatarsSettings.MakeBusySet(teamSetId);
            AvatarController avatarController = avatarManager.CreateAvatar(point, isMainPlayer, teamSetId);
            // A null card list means a new avatar, which gets a single card of SpellType.NONE;
            // otherwise one card is created for each saved type, in order.
            if (cardIds == null)
            {
                CardController card = cardsManager.CreateCardController(avatarController.GetAvatarStatisticsController().GetCardsPanel(), SpellType.NONE);
                avatarController.AddCard(card);
            }
            else
            {
                foreach (int c in cardIds)
                {
                    CardController card = cardsManager.CreateCardController(avatarController.GetAvatarStatisticsController().GetCardsPanel(), (SpellType)c);
                    avatarController.AddCard(card);
                }
            }
            // The point records its new occupant, and the avatar then selects as many battle cards
            // as the point's bonus allows.
            point.SetCurrentGameObject(avatarController);
            avatarController.SelectCardsForBattle(avatarController.GetCurrentPoint().GetCardsBonus());
        }

        /// <summary>
        /// Each side fights with its card count capped by its point's bonus. Each card of
        /// difference raises the leader's chance by 20 percent of its current value, truncated.
        /// Example: 3 cards against 1 goes 50, 60, 72 and returns 72. If avatar2 leads by 3, it
        /// goes 50, 60, 72, 86 and returns -86. A tie returns 50.
        /// </summary>
        private int FindAvatarWinPercent(AvatarController avatar1, AvatarController avatar2, MoveToPointController avatar1Point, MoveToPointController avatar2Point, bool debug)
        {
            int avatar1Cards = avatar1Point.GetCardsBonus() > avatar1.GetCardsCount() ? avatar1.GetCardsCount() : avatar1Point.GetCardsBonus();
            int avatar2Cards = avatar2Point.GetCardsBonus() > avatar2.GetCardsCount() ? avatar2.GetCardsCount() : avatar2Point.GetCardsBonus();
            if (debug)
            {
                Debug.Log("avatar1Point: " + avatar1Point.name + "  " + avatar1Point.GetCardsBonus());
                Debug.Log("GetCardsCount: " + avatar1.GetCardsCount());
                Debug.Log("avatar2Point: " + avatar2Point.name + "  " + avatar2Point.GetCardsBonus());
                Debug.Log("GetCardsCount: " + avatar2.GetCardsCount());
            }
            int avatar1WinChance = 50;
            int avatar2WinChance = 50;
            // Absolute difference of the two card counts; the loop below runs once per card of
            // difference.
            int cardsDiff = avatar1Cards > avatar2Cards ? avatar1Cards - avatar2Cards : avatar2Cards - avatar1Cards;
            if (cardsDiff > 0)
            {
                for (int i = 0; i < cardsDiff; i++)
                {
                    if (avatar1Cards > avatar2Cards)
                    {
                        avatar1WinChance += (int)(avatar1WinChance * 0.2);
                    }
                    else
                    {
                        avatar2WinChance += (int)(avatar2WinChance * 0.2);
                    }
                }
            }
            if (debug)
            {
                Debug.Log("avatar1Cards: " + avatar1Cards);
                Debug.Log("avatar2Cards: " + avatar2Cards);
                Debug.Log("cardsDiff: " + cardsDiff);
                Debug.Log("avatar1WinChance: " + avatar1WinChance);
                Debug.Log("avatar2WinChance: " + avatar2WinChance);
            }
            // The sign shows who is favoured: a positive value is avatar1's chance and a negative
            // value is minus avatar2's. A lead of 4 cards already gives 103, which is more than
            // the 0 to 99 roll can reach.
            return avatar1WinChance >= avatar2WinChance ? avatar1WinChance : -avatar2WinChance;
        }

        /// <summary>
        /// Settles a fight between two AI avatars once the fight bar is full. The defender is
        /// whoever occupies the attacker's target point, and both are judged at their current
        /// points.
        /// </summary>
        private void AutoBattle()
        {
            bool debugging = false;
            if (debugging)
            {
                Debug.Log("----------------------------");
            }
            fightProgressbar.Destroy();
            fightProgressbar = null;

            AvatarController avatar1 = avatarManager.GetActiveAvatarController();
            AvatarController avatar2 = (AvatarController)avatar1.GetMovingToPoint().GetCurrentGameObject();

            int avatarWinPercent = FindAvatarWinPercent(avatar1, avatar2, avatar1.GetCurrentPoint(), avatar2.GetCurrentPoint(), debugging);

            bool avatar1Win = false;

            // The roll is an integer from 0 to 99.
            int fightResult = UnityEngine.Random.Range(0, 100);
            if (avatarWinPercent >= 0)
            {
                if (debugging)
                {
                    Debug.Log("1)");
                }
                // With a positive chance p, avatar1 wins on rolls below p; for example, 72 wins on
                // 72 of the 100 rolls.
                if (fightResult < avatarWinPercent)
                {
                    avatar1Win = true;
                }
            }
            else
            {
                if (debugging)
                {
                    Debug.Log("2)");
                }
                // With a negative value, avatar1 wins only on rolls above its magnitude; for
                // example, -86 wins on rolls 87 to 99, which is 13 of 100.
                if (fightResult > -avatarWinPercent)
                {
                    avatar1Win = true;
                }
            }
            if (debugging)
            {
                Debug.Log("fightResult: " + fightResult);
                Debug.Log("avatar1Win: " + avatar1Win);
            }
            BattleResults(avatar1, avatar2, avatar1Win, true);
        }

        /// <summary>
        /// The loser is sent towards a random point, its move is paused and the damage animation
        /// starts on it. Up to two random cards then pass from the loser to the winner.
        /// </summary>
        private void BattleResults(AvatarController avatar1, AvatarController avatar2, bool avatar1Win, bool autoBattle)
        {
            AvatarController avatarToDamage;
            AvatarController avatarGiver;
            if (avatar1Win)
            {
                avatar2.MoveToPoint(mapManager.GetRandomMoveToPointController(), true, false);
                avatar2.PauseMovingToPoint();
                ShowDamageAnimation(avatar2);
                avatarToDamage = avatar2;
                avatarGiver = avatar1;
            }
            else
            {
                avatar1.MoveToPoint(mapManager.GetRandomMoveToPointController(), true, false);
                avatar1.PauseMovingToPoint();
                ShowDamageAnimation(avatar1);
                avatarToDamage = avatar1;
                avatarGiver = avatar2;
            }
            for (int i = 0; i < 2; i++)
            {
                // Stops early if the loser runs out of cards, so at most as many cards move as it
                // held, and never more than two.
                if (avatarToDamage.GetCardsCount() == 0)
                {
                    break;
                }
                CardController card = avatarToDamage.GetRandomCard();
                avatarToDamage.RemoveCard(card);
                avatarGiver.AddCard(card);
            }

            // The winner re-selects its battle cards here only when it is avatar2.
            if (!avatar1Win)
            {
                avatarGiver.SelectCardsForBattle(avatarGiver.GetCurrentPoint().GetCardsBonus());
            }
            // A loser left with no cards gets a fresh card of SpellType.NONE.
            if (avatarToDamage.GetCardsCount() == 0)
            {
                CardController card = cardsManager.CreateCardController(avatarToDamage.GetAvatarStatisticsController().GetCardsPanel(), SpellType.NONE);
                avatarToDamage.AddCard(card);
            }
            avatarManager.SortAvatarStatisticsController(true);

            // Stored for UpdateInherit, which resumes both moves after the animation, and for
            // SaveInherit.
            tempAvatar1 = avatar1;
            tempAvatar2 = avatar2;

            // Only automatic AI-against-AI battles grant battle achievements here.
            if (autoBattle)
            {
                AvatarGiveAchievements(avatarGiver, true);
                AvatarGiveAchievements(avatarToDamage, false);
            }
        }

        /// <summary>
        /// Rolls up to two of six optional achievements, in a fixed order, then rolls the
        /// incredible win from their combined chance. Finally it inserts a level 1 or level 2
        /// winner or participant medal at the front of the list and saves the list for the avatar's
        /// set.
        /// </summary>
        private void AvatarGiveAchievements(AvatarController avatar, bool winner)
        {
            List<AchievementsSettings.Achievement> achievements = new List<AchievementsSettings.Achievement>();

            // Chance of the level 1 medal: it starts at 30 and grows with each optional
            // achievement granted.
            int threeMedalsSecondChance = 30;

            // Starts at -1, so with no optional achievement the incredible-win roll (0 to 99, at
            // most -1) can never pass.
            int chance = -1;

            if (achievements.Count < 2)
            {
                // Rolls of 0 to 10 pass, which is 11 of the 100 possible rolls.
                if (UnityEngine.Random.Range(0, 100) <= 10)
                {
                    achievements.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.T_Assasin));
                    // Each optional achievement raises the incredible-win chance; for example,
                    // Assassin plus Killer gives -1 + 50 + 30 = 79, which passes on rolls 0 to 79.
                    chance += 50;
                    threeMedalsSecondChance += 20;
                }
            }

            if (achievements.Count < 2)
            {
                if (UnityEngine.Random.Range(0, 100) <= 10)
                {
                    achievements.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.T_Strategy));
                    chance += 50;
                    threeMedalsSecondChance += 20;
                }
            }

            if (achievements.Count < 2)
            {
                if (UnityEngine.Random.Range(0, 100) <= 30)
                {
                    achievements.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.T_Killer));
                    chance += 30;
                    threeMedalsSecondChance += 10;
                }
            }

            if (achievements.Count < 2)
            {
                if (UnityEngine.Random.Range(0, 100) <= 30)
                {
                    achievements.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.T_Savier));
                    chance += 30;
                    threeMedalsSecondChance += 10;
                }
            }

            if (achievements.Count < 2)
            {
                if (UnityEngine.Random.Range(0, 100) <= 50)
                {
                    achievements.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.T_Healer));
                    chance += 10;
                    threeMedalsSecondChance += 10;
                }
            }

            if (achievements.Count < 2)
            {
                if (UnityEngine.Random.Range(0, 100) <= 50)
                {
                    achievements.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.T_Damager));
                    chance += 10;
                    threeMedalsSecondChance += 10;
                }
            }

            if (UnityEngine.Random.Range(0, 100) <= chance)
            {
                achievements.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.T_ButtleWinIncredible));
                // Adding 100 puts the level 1 chance at 130 or more, so the level 1 medal is then
                // certain.
                threeMedalsSecondChance += 100;
            }

            // The medal goes to index 0, ahead of any optional achievements.
            if (winner)
            {
                achievements.Insert(0, ObjectReferences.achievementsSettings.GetAchivment(UnityEngine.Random.Range(0, 100) <= threeMedalsSecondChance ? AchievementsSettings.AchievementType.P_ButtleWinLvl1 : AchievementsSettings.AchievementType.P_ButtleWinLvl2));
            }
            else
            {
                achievements.Insert(0, ObjectReferences.achievementsSettings.GetAchivment(UnityEngine.Random.Range(0, 100) <= threeMedalsSecondChance ? AchievementsSettings.AchievementType.P_ButtleParticipateLvl1 : AchievementsSettings.AchievementType.P_ButtleParticipateLvl2));
            }
            ObjectReferences.achievementsSettings.SaveAchivments(achievements, avatar.GetSetId());
            // The medals button is revealed, with its attention effect, only the first time it is
            // needed.
            if (!avatar.GetMedalsButton().gameObject.activeSelf) {
                avatar.GetMedalsButton().gameObject.SetActive(true);
                avatar.GetMedalsButton().AttractAttention();
            }
        }

        /// <summary>
        /// Places a card on a random point; nothing is created while fewer than 3 points are empty.
        /// </summary>
        private void CreateCard(SpellType spellType = SpellType.NONE)
        {
            if (mapManager.GetEmptyPointsCount() < 3)
            {
                return;
            }
            MoveToPointController randomPoint = mapManager.GetRandomMoveToPointController();
            CreateCard(randomPoint, spellType);
        }

        /// <summary>
        /// Creates a card on the given point and makes it the point's occupant. It does nothing for
        /// a null point or while fewer than 3 points are empty.
        /// </summary>
        private void CreateCard(MoveToPointController point, SpellType spellType = SpellType.NONE)
        {
            if (mapManager.GetEmptyPointsCount() < 3)
            {
                return;
            }
            if (point != null)
            {
                CardController card = cardsManager.CreateCardController(point, spellType);
                point.SetCurrentGameObject(card);
            }
        }

        /// <summary>
        /// One move candidate for an AI avatar: its category, the path towards it, and, for
        /// enemies, the FindAvatarWinPercent result with its sign convention. Card options leave
        /// winPercent at 0.
        /// </summary>
        private class AvailableOptionsAvatarAi
        {
            internal AvailableOptionsAvatarAiType type;
            internal MapManagerAI.PathHistory path;
            internal int winPercent;
        }

        private enum AvailableOptionsAvatarAiType
        {
            ENEMY_CLOSE_WIN_1_CARD_LEFT,
            ENEMY_CLOSE_STRONGER,
            ENAMY_CLOSE_WEAKER,
            CARD
        }

        /// <summary>
        /// Activates the avatar and scrolls the panel to it. A human avatar gets clickable points.
        /// An AI avatar goes through a fixed order of rules, and the first rule that yields a point
        /// is used, issued as if that point were clicked.
        /// </summary>
        private void AvatarTurn(AvatarController avatar)
        {
            avatarManager.ActivateAvatar(avatar);
            ScrollContainerTo(avatar);

            if (debugAvatarManualControl || avatar.IfMainPlayer())
            {
                // The tutorial arrow is shown on the first two human turns ever; the count is kept
                // in prefs across games.
                int shownTimes = PrefsObject.GetInstance().GetPref<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.TUTORIAL_MAIN, "tournament_helper_shown_times"), 0);
                bool showArrow = false;
                if (shownTimes < 2)
                {
                    shownTimes++;
                    PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.TUTORIAL_MAIN, "tournament_helper_shown_times"), shownTimes);
                    showArrow = true;
                }

                mapManager.ActivateClickablePoints(avatar.GetCurrentPoint(), showArrow);
            }
            else
            {
                List<AvailableOptionsAvatarAi> availableOptions = new List<AvailableOptionsAvatarAi>();

                // Paths to avatars reachable under the limit of 2 passed to the map search; each
                // becomes an option.
                List<MapManagerAI.PathHistory> gameObjectsPaths = mapManager.FindPathesToGameObjects(avatar.GetCurrentPoint(), GameObjectType.AVATAR, 2);
                if (gameObjectsPaths.Count != 0)
                {
                    foreach (MapManagerAI.PathHistory pathHistory in gameObjectsPaths)
                    {
                        AvatarController enemyAvatar = (AvatarController)pathHistory.GetLastPoint().GetCurrentGameObject();
                        // The attack is judged from the second-to-last point of the path, where
                        // this avatar would stand, against the enemy's own point.
                        int avatarWinPercent = FindAvatarWinPercent(avatar, enemyAvatar, pathHistory.GetPenultimatePoint(), pathHistory.GetLastPoint(), false);
                        int enemyLeftCardsForWin = enemyAvatar.GetLeftCardsForWin();
                        // An enemy fewer than 2 cards from winning is classed as a threat,
                        // whatever the odds.
                        if (enemyLeftCardsForWin < 2)
                        {
                            availableOptions.Add(new AvailableOptionsAvatarAi { type = AvailableOptionsAvatarAiType.ENEMY_CLOSE_WIN_1_CARD_LEFT, path = pathHistory, winPercent = avatarWinPercent });
                        }
                        else
                        {
                            if (avatarWinPercent >= 0)
                            {
                                availableOptions.Add(new AvailableOptionsAvatarAi { type = AvailableOptionsAvatarAiType.ENAMY_CLOSE_WEAKER, path = pathHistory, winPercent = avatarWinPercent });
                            }
                            else
                            {
                                availableOptions.Add(new AvailableOptionsAvatarAi { type = AvailableOptionsAvatarAiType.ENEMY_CLOSE_STRONGER, path = pathHistory, winPercent = avatarWinPercent });
                            }
                        }
                    }
                }

                List<MoveToPointController> cardPoints = mapManager.FindPoints(GameObjectType.CARD);
                if (cardPoints.Count != 0)
                {
                    foreach (MoveToPointController cardPoint in cardPoints)
                    {
                        // Card points with no path are left out.
                        MapManagerAI.PathHistory path = mapManager.GetPathToPoint(avatar.GetCurrentPoint(), cardPoint);
                        if (path != null)
                            availableOptions.Add(new AvailableOptionsAvatarAi { type = AvailableOptionsAvatarAiType.CARD, path = path });
                    }
                }

                MoveToPointController optionToClick = null;
                int leftCardsForWin = avatar.GetLeftCardsForWin();
                // Rule 1: when this avatar is 1 or 2 cards from winning, it attacks a weaker enemy
                // one step away if its chance is above 75.
                if (leftCardsForWin == 1 || leftCardsForWin == 2)
                {
                    List<AvailableOptionsAvatarAi> enemyOptionsWeak = availableOptions.Where(option => option.type == AvailableOptionsAvatarAiType.ENAMY_CLOSE_WEAKER).ToList();
                    foreach (AvailableOptionsAvatarAi availableOptionAvatarWeak in enemyOptionsWeak)
                    {
                        if (availableOptionAvatarWeak.path.GetLength() == 1)
                        {
                            if (availableOptionAvatarWeak.winPercent > 75)
                            {
                                optionToClick = availableOptionAvatarWeak.path.GetNextPoint();
                                break;
                            }
                        }
                    }
                }

                // Rule 2: when 1 card from winning, it takes a card one step away.
                if (!optionToClick && leftCardsForWin == 1)
                {
                    List<AvailableOptionsAvatarAi> cardOptions = availableOptions.Where(option => option.type == AvailableOptionsAvatarAiType.CARD).ToList();
                    foreach (AvailableOptionsAvatarAi availableOptionAvatarCard in cardOptions)
                    {
                        if (availableOptionAvatarCard.path.GetLength() == 1)
                        {
                            optionToClick = availableOptionAvatarCard.path.GetNextPoint();
                            break;
                        }
                    }
                }

                // Rule 3: it goes for an enemy close to winning unless the odds against are worse
                // than 90, so a value of -90 or below is skipped.
                if (!optionToClick)
                {
                    List<AvailableOptionsAvatarAi> enemyOptionat1CloseWinWith1CardLeft = availableOptions.Where(option => option.type == AvailableOptionsAvatarAiType.ENEMY_CLOSE_WIN_1_CARD_LEFT).ToList();
                    foreach (AvailableOptionsAvatarAi availableOptionAvatarStrong in enemyOptionat1CloseWinWith1CardLeft)
                    {
                        if (availableOptionAvatarStrong.winPercent > -90)
                        {
                            optionToClick = availableOptionAvatarStrong.path.GetNextPoint();
                            break;
                        }
                    }
                }

                List<MoveToPointController> strongPoints = new List<MoveToPointController>();
                AvailableOptionsAvatarAi maxEnemyWeakOption = null;
                // Rule 4: picks a weaker enemy by tiers above 85, 70 and 40, where the first
                // option to reach a higher tier wins. Example: chances 50, 90, 80 in order; 50
                // sets tier 40, 90 sets tier 85, and 80 cannot beat 85, so 90 is chosen.
                if (!optionToClick)
                {
                    int maxWinPeercent = 0;
                    List<AvailableOptionsAvatarAi> enemyCloseWeakerOptions = availableOptions.Where(option => option.type == AvailableOptionsAvatarAiType.ENAMY_CLOSE_WEAKER).ToList();
                    foreach (AvailableOptionsAvatarAi availableOptionAvatarWeak in enemyCloseWeakerOptions)
                    {
                        if (maxWinPeercent < 85 && availableOptionAvatarWeak.winPercent > 85)
                        {
                            maxEnemyWeakOption = availableOptionAvatarWeak;
                            maxWinPeercent = 85;
                        }
                        else if (maxWinPeercent < 70 && availableOptionAvatarWeak.winPercent > 70)
                        {
                            maxEnemyWeakOption = availableOptionAvatarWeak;
                            maxWinPeercent = 70;
                        }
                        else if (maxWinPeercent < 40 && availableOptionAvatarWeak.winPercent > 40)
                        {
                            maxEnemyWeakOption = availableOptionAvatarWeak;
                            maxWinPeercent = 40;
                        }
                    }
                    if (maxEnemyWeakOption != null)
                    {
                        optionToClick = maxEnemyWeakOption.path.GetNextPoint();
                    }
                }

                // Rule 5: goes for the nearest card whose first step is not a step towards an
                // enemy with odds below -65; those first steps are gathered into strongPoints.
                if (!optionToClick)
                {
                    List<AvailableOptionsAvatarAi> enemyCloseStrongerOptions = availableOptions.Where(option => option.type == AvailableOptionsAvatarAiType.ENEMY_CLOSE_STRONGER).ToList();
                    strongPoints.AddRange(enemyCloseStrongerOptions.Where(option => option.winPercent < -65).Select(option => option.path.GetNextPoint()));
                    AvailableOptionsAvatarAi minPath = maxEnemyWeakOption;
                    List<AvailableOptionsAvatarAi> cardOptions = availableOptions.Where(option => option.type == AvailableOptionsAvatarAiType.CARD).ToList();
                    foreach (AvailableOptionsAvatarAi availableOptionAvatarCard in cardOptions)
                    {
                        if (!strongPoints.Contains(availableOptionAvatarCard.path.GetNextPoint()))
                        {
                            // Only a strictly shorter path replaces the current pick, so among
                            // equal lengths the first card listed wins.
                            if (minPath == null || minPath.path.GetLength() > availableOptionAvatarCard.path.GetLength())
                            {
                                minPath = availableOptionAvatarCard;
                            }
                        }
                    }
                    if (minPath != null)
                    {
                        optionToClick = minPath.path.GetNextPoint();
                    }
                }

                // Rule 6: moves to the point with the highest card bonus among those GetPoints
                // returns for strongPoints, and only if it beats the current point's bonus.
                if (!optionToClick)
                {
                    MoveToPointController bestPoint = avatar.GetCurrentPoint();
                    List<MoveToPointController> accessablePoints = avatar.GetCurrentPoint().GetPoints(strongPoints);
                    foreach (MoveToPointController point in accessablePoints)
                    {
                        if (bestPoint.GetCardsBonus() < point.GetCardsBonus())
                        {
                            bestPoint = point;
                        }
                    }

                    if (bestPoint != avatar.GetCurrentPoint())
                    {
                        optionToClick = bestPoint;
                    }
                }

                // Rule 7: falls back to the current point's GetBestPointWithBonus.
                if (!optionToClick)
                {
                    optionToClick = avatar.GetCurrentPoint().GetBestPointWithBonus();
                }
                // Goes through the same handler as a human click, so the move is dropped while the
                // game is paused.
                ListenerMoveToPointControllerClickEvent(optionToClick);
            }
        }

        /// <summary>
        /// Passes the avatar's previous and current points to the map's bridge change.
        /// </summary>
        private void BridgeChange(AvatarController script)
        {
            mapManager.BridgeChange(script.GetPrevtPoint(), script.GetCurrentPoint(), true);
        }

        /// <summary>
        /// Runs when an avatar settles on a new point. It re-selects the avatar's battle cards and
        /// flies a copy of the point's bonus badge to its statistics panel. For the active avatar,
        /// it may also spawn a card and arms the next turn.
        /// </summary>
        private void TurnFinished(AvatarController avatar, bool isWrap)
        {
            avatar.SelectCardsForBattle(avatar.GetCurrentPoint().GetCardsBonus());
            RectTransform cardsBonusContainer = avatar.GetCurrentPoint().GetCardsBonusContainer();
            RectTransform cardsBonusContainerCopy = CALRALIO_Helper.Instantiate(cardsBonusContainer, cardsBonusContainer.parent, new Vector3(), true).GetComponent<RectTransform>();
            cardsBonusContainerCopy.anchoredPosition = cardsBonusContainer.anchoredPosition;
            cardsBonusContainerCopy.SetParent(avatar.GetAvatarStatisticsController().GetRectTransform());
            cardsBonusContainerCopy.SetSiblingIndex(1);
            MoveTo3DUI moveTo3DUI = cardsBonusContainerCopy.gameObject.AddComponent<MoveTo3DUI>();
            // The copy flies to a fixed spot on the statistics panel and destroys itself when it
            // stops.
            moveTo3DUI.MoveToStart(new Vector2(73.7f, -124.2f), 2000.0f);
            moveTo3DUI.OnMovingStop += (MoveTo3DUI script) =>
            {
                GameObject.Destroy(script.gameObject);
            };

            // Other avatars, such as battle losers sent to a random point, stop here, so only the
            // active avatar's arrival ends the turn.
            if (avatar != avatarManager.GetActiveAvatarController())
            {
                return;
            }
            if (!isWrap)
            {
                BridgeChange(avatar);
            }

            turnsIncrementer++;
            // Even turns spawn a card on rolls 56 to 99, a 44 percent chance; odd turns that are
            // multiples of 3 always spawn one. Example: turn 3 always spawns, turns 2, 4 and 6 get
            // the 44 percent roll, and turn 5 gets nothing.
            if (turnsIncrementer % 2 == 0)
            {
                if (UnityEngine.Random.Range(0, 100) > 55) {
                    CreateCard();
                }
            }
            else
            {
                if (turnsIncrementer % 3 == 0)
                {
                    CreateCard();
                }
            }

            nextAvatarTurnRequest = true;
            // A paused timer is resumed just long enough to start the wait, then paused again, so
            // the delay counts only while the game runs.
            if (IfGamePaused())
            {
                nextAvatarTurnRequestTimer.Resume();
            }
            nextAvatarTurnRequestTimer.Wait(nextAvatarTurnRequestTimerDelay);
            if (IfGamePaused())
            {
                nextAvatarTurnRequestTimer.Pause();
            }
        }

        /// <summary>
        /// Handles an avatar reaching its target point: an empty point does nothing, a card is
        /// picked up, and another avatar starts a battle.
        /// </summary>
        private void CheckNewPoint(AvatarController avatar)
        {
            if (avatar.GetMovingToPoint().GetCurrentGameObject() == null)
            {
                return;
            }
            switch (avatar.GetMovingToPoint().GetCurrentGameObject().GetGameObjectType())
            {
                case GameObjectType.CARD:
                    // The card moves from the point to the avatar, the point is emptied, and the
                    // statistics panels are re-sorted.
                    avatar.AddCard((CardController)avatar.GetMovingToPoint().GetCurrentGameObject());
                    avatar.GetMovingToPoint().SetCurrentGameObject(null);
                    avatarManager.SortAvatarStatisticsController(true);
                    break;
                case GameObjectType.AVATAR:
                    // The attacker stops at once; UpdateInherit resumes it after the damage
                    // animation.
                    avatar.PauseMovingToPoint();
                    AvatarController avatarController = (AvatarController)avatar.GetMovingToPoint().GetCurrentGameObject();

                    if (avatar.IfMainPlayer() || avatarController.IfMainPlayer())
                    {
                        // A stored winner is a result brought back for this meeting. "main" means
                        // the main player won, and avatar1Win is set for whichever side the main
                        // player is on.
                        if (PrefsObject.GetInstance().IfHas(PrefsKeys.GetKey(PrefsKeys.ClassType.BATTLE_FIELD, "prevBattleWinner")))
                        {
                            string winner = PrefsObject.GetInstance().GetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.BATTLE_FIELD, "prevBattleWinner"), "main");
                            bool avatar1Win = true;
                            if (winner == "main")
                            {
                                avatar1Win = avatar.IfMainPlayer();
                            }
                            else
                            {
                                avatar1Win = !avatar.IfMainPlayer();
                            }
                            BattleResults(avatar, avatarController, avatar1Win, false);
                            // The stored result is deleted here only when the defender is the main
                            // player; otherwise UpdateInherit deletes it after the damage
                            // animation.
                            if (avatarController.IfMainPlayer())
                            {
                                PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.BATTLE_FIELD, "prevBattleWinner"));
                            }
                        }
                        else
                        {
                            panelMainPlayerPreBattle.Enable();
                            GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(ManagerMusicSettings.MusicType.Event_tournament_main_attack);
                            // The pre-battle panel gets the main player's avatar first as the
                            // hidden one and the opponent second.
                            AvatarController avatarHidden = avatar.IfMainPlayer() ? avatar : avatarController;
                            AvatarController avatarNotHidden = avatar.IfMainPlayer() ? avatarController : avatar;
                            panelMainPlayerPreBattle.ActivateAvatars(avatarHidden, avatarNotHidden);
                        }
                    }
                    else
                    {
                        // Two AI avatars fight with a progress bar placed at the attacker's
                        // position, pushed ahead along its velocity times 100. Setting task to
                        // FIGHT makes UpdateInherit fill it.
                        fightProgressbar = CALRALIO_Helper.Instantiate(settingsCommon.GetProgressbarPrefab(), panelMoveToPoints.GetPanelAvatars(), avatar.GetTransform().localPosition + avatar.GetMoveTo3D().GetVelocity() * 100.0f).GetComponent<ProgressbarController>();
                        fightProgressbar.SetPercent(0.0f);
                        task = Task.FIGHT;
                    }
                    break;
            }
        }

        /// <summary>
        /// Slides the settings panel off to x -2030 and marks it to be hidden when the slide ends.
        /// It then toggles pause; opening the panel always leaves the game paused, so closing
        /// resumes it.
        /// </summary>
        private void ListenerPanelBattleSettingsCancelButtonClickAction()
        {
            panelBattleSettings.DisableBlockAllClicks();
            panelBattleSettings.GetMoveTo3D().MoveToStart(new Vector2(-2030.0f, 0.0f), panelBattleSettings.GetMoveSpeed());
            panelBattleSettingsHidTask = true;
            ListenerPauseButtonClickEvent();
        }

        /// <summary>
        /// Does exactly what the cancel handler does, down to resuming the game.
        /// </summary>
        private void ListenerPanelBattleSettingsApplyButtonClickAction()
        {
            panelBattleSettings.DisableBlockAllClicks();
            panelBattleSettings.GetMoveTo3D().MoveToStart(new Vector2(-2030.0f, 0.0f), panelBattleSettings.GetMoveSpeed());
            panelBattleSettingsHidTask = true;
            ListenerPauseButtonClickEvent();
        }

        private void ListenerPanelBattleSettingsChangeSettingsTypeButtonClickAction()
        {
        }

        /// <summary>
        /// Hides the settings panel only after a slide out; a slide in leaves it visible.
        /// </summary>
        private void ListenerPanelBattleSettingsMovingStop(MoveTo3DUI script)
        {
            if (panelBattleSettingsHidTask)
            {
                panelBattleSettings.GetGameObject().SetActive(false);
            }
        }

        /// <summary>
        /// Starts loading the main menu and pauses the game, if it is not already paused, so turns
        /// stop advancing during the load.
        /// </summary>
        private void ListenerBackButtonClickAction()
        {
            GameEngineBase.GetInstance().GetModule<ModuleLoadScene>().TaskSubstrateLvl1Show();
            GameEngineBase.GetInstance().GetModule<ModuleLoadScene>().LoadMainMenuScene();
            if (!IfGamePaused())
            {
                PauseGame();
            }
        }

        /// <summary>
        /// Deletes the tournament team choice and loads the tournament scene, passing false.
        /// </summary>
        private void ListenerNewTournamentButtonClickAction()
        {
            PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.TEAM_SELECT, "turnamentMyTeam"));
            GameEngineBase.GetInstance().GetModule<ModuleLoadScene>().TaskSubstrateLvl1Show();
            GameEngineBase.GetInstance().GetModule<ModuleLoadScene>().LoadTournamentScene(false);
        }

        /// <summary>
        /// Pauses the game and switches the pause icon unless already paused. It then shows the
        /// settings panel on top of its siblings, fills it from prefs, blocks other clicks and
        /// slides it in to x 20.
        /// </summary>
        private void ListenerSettingsButtonClickEvent()
        {
            if (!IfGamePaused())
            {
                panelButtonsTopRight.PauseButtonChangeIcon(true);
                PauseGame();
            }

            panelBattleSettings.GetGameObject().SetActive(true);
            panelBattleSettings.GetComponent<RectTransform>().SetSiblingIndex(100);
            panelBattleSettings.SetSettingsFromPrefs();
            panelBattleSettings.EnableBlockAllClicks();
            panelBattleSettings.GetMoveTo3D().MoveToStart(new Vector2(20.0f, 0.0f), panelBattleSettings.GetMoveSpeed());
            panelBattleSettingsHidTask = false;
        }

        /// <summary>
        /// Toggles pause and keeps the pause button icon in step with the new state.
        /// </summary>
        private void ListenerPauseButtonClickEvent()
        {
            if (IfGamePaused())
            {
                panelButtonsTopRight.PauseButtonChangeIcon(false);
                ResumeGame();
            }
            else
            {
                panelButtonsTopRight.PauseButtonChangeIcon(true);
                PauseGame();
            }
        }

        /// <summary>
        /// Every move, human or AI, goes through here. While paused the request is dropped, so an
        /// AI turn or a restored move issued during a pause does not happen.
        /// </summary>
        private void ListenerMoveToPointControllerClickEvent(MoveToPointController script)
        {
            if (IfGamePaused())
            {
                return;
            }
            AvatarController avatar = avatarManager.GetActiveAvatarController();
            if (debugAvatarManualControl || avatar.IfMainPlayer())
            {
                // Human avatars lose their clickable points once a move is chosen, so only one
                // click counts per turn.
                mapManager.DeactivateClickablePoints(avatar.GetCurrentPoint());
            }
            GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(ManagerMusicSettings.MusicType.Tournament_MoveToPoint_Click, false, 0.15f);
            avatar.MoveToPoint(script, false);
        }

        /// <summary>
        /// On a change of point, the old point is emptied and gets a new random card bonus, and the
        /// new point takes the avatar, before TurnFinished runs.
        /// </summary>
        private void ListenerAvatarChangedPointEvent(AvatarController script, bool isWrap)
        {
            script.GetPrevtPoint().SetCurrentGameObject(null);
            script.GetPrevtPoint().SetRandomCardsBonus();
            script.GetCurrentPoint().SetCurrentGameObject(script);
            TurnFinished(script, isWrap);
        }

        private void ListenerAvatarPointReachedEvent(AvatarController script)
        {
            CheckNewPoint(script);
        }

        /// <summary>
        /// Ends the game: it sets gameFinished, awards 20 points if the completing avatar is the
        /// main player or 10 otherwise, and saves a place-based tournament achievement for each
        /// avatar. The podium and medals follow in FixedUpdateInherit.
        /// </summary>
        private void ListenerAvatarFullCardComplectEvent(AvatarController avatar)
        {
            gameFinished = true;
            if (avatar.IfMainPlayer())
            {
                PointsObject.GetInstance().AddPoints(20);
            }
            else 
            {
                PointsObject.GetInstance().AddPoints(10);
            }
            List<AvatarStatisticsController> controllers = new List<AvatarStatisticsController>();
            foreach(AvatarController avatarController in avatarManager.GetAvatarControllerList()) {
                controllers.Add(avatarController.GetAvatarStatisticsController());
            }
            // Sorted with the same comparison the podium uses, so each avatar's saved achievement
            // matches its medal.
            controllers.Sort();
            int place = 0;
            foreach (AvatarStatisticsController controller in controllers)
            {
                List<AchievementsSettings.Achievement> achievements = new List<AchievementsSettings.Achievement>();
                place++;
                if (place == 1)
                {
                    achievements.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.P_TurnamentWin));
                }
                else if (place == 2 || place == 3)
                {
                    achievements.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.P_TurnamentParticipateLvl1));
                }
                else
                {
                    achievements.Add(ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.P_TurnamentParticipateLvl2));
                }
                // Finds the avatar that owns this statistics panel; the main player's achievement
                // is also saved to the main-player record.
                foreach (AvatarController avatarController in avatarManager.GetAvatarControllerList())
                {
                    if (avatarController.GetAvatarStatisticsController() == controller)
                    {
                        ObjectReferences.achievementsSettings.SaveAchivments(achievements, avatarController.GetSetId());
                        if (avatarController.IfMainPlayer())
                        {
                            ObjectReferences.achievementsSettings.SaveAchivmentsForMainPlayer(achievements);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Ends a medal animation started in FixedUpdateInherit by deactivating it.
        /// </summary>
        private void ListenerGameFinishedSpellFinalSpriteReachedAction(SimpleSpellController script)
        {
            script.Deactivate();
        }
    }
}
