/*
 * Builds, pools and tracks the humanoid units of two teams. Awake creates ten pools, one for each
 * unit kind (player, general, soldier, robot support, robot) and team. Each pool gets a factory
 * that calls CreateHumanoid and, for players and generals, attaches a Player or PlayerAi through
 * playersManager. CreateHumanoid instantiates a prefab, sets the team and a material cached per
 * unit kind and avatar set, and wires the unit's activate, death and deactivate events to
 * listeners. Those listeners add the unit to, or remove it from, humanoidManagerSettings and
 * teamsManagerSettings. The public Create methods take units from the pools, and Hide, Show, Pause
 * and Resume fan out to every active pooled unit.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using CALRALIO.Achivments;
using CALRALIO.Types;
using GameObjectTypes = CALRALIO.Types.GameObjectTypes;
using CALRALIO.Core;
using PoolManager = CALRALIO.Core.PoolManager;
using CALRALIO.Bot;
using CALRALIO.Players;

namespace CALRALIO.Humanoid
{
    /// <summary>
    /// Manager is an empty MonoBehaviour, so this is a Unity component and Unity calls its Awake,
    /// Start and OnDisable.
    /// </summary>
    public class HumanoidManager : Manager
    {
        public delegate void MouseDownAction(HumanoidController humanoidController);

        /// <summary>
        /// There is one pool per unit kind and team. The Team1 or Team2 suffix is the team number
        /// passed to CreateHumanoid, which uses the ally avatar set for 1 and the opposite set for
        /// 2.
        /// </summary>
        private PoolManager.PoolContainer<BotController> poolContainerPlayerTeam1;
        private PoolManager.PoolContainer<BotController> poolContainerPlayerTeam2;
        private PoolManager.PoolContainer<BotController> poolContainerGeneralTeam1;
        private PoolManager.PoolContainer<BotController> poolContainerGeneralTeam2;
        private PoolManager.PoolContainer<BotController> poolContainerSolderTeam1;
        private PoolManager.PoolContainer<BotController> poolContainerSolderTeam2;
        private PoolManager.PoolContainer<RobotSupportController> poolContainerRobotSupportTeam1;
        private PoolManager.PoolContainer<RobotSupportController> poolContainerRobotSupportTeam2;
        private PoolManager.PoolContainer<RobotController> poolContainerRobotTeam1;
        private PoolManager.PoolContainer<RobotController> poolContainerRobotTeam2;

        /// <summary>
        /// Every humanoid, from any pool, is instantiated at this single fixed world position.
        /// </summary>
        private Vector3 humanoidCreatePositionWithBackedNavMesh = new Vector3(0.94f, 0.0f, 1.72f);
        /// <summary>
        /// Caches SetHolder entries, at most one per unit kind and set id pair as GetMaterial
        /// enforces, so units of the same kind and set share one Material. OnDisable unloads them.
        /// </summary>
        private List<SetHolder> setHolderList;

        public delegate void BotControllerDelegate(HumanoidController botController);

        /// <summary>
        /// Raised after RemoveHumanoid has taken the dead unit out of the manager and team
        /// registries, so subscribers see it already unregistered.
        /// </summary>
        public event BotControllerDelegate OnBotControllerDeathEvent;

        /// <summary>
        /// Uses the same order as the death event: RemoveHumanoid runs before subscribers are
        /// notified.
        /// </summary>
        public event BotControllerDelegate OnBotControllerDeactivateEvent;

        /// <summary>
        /// Holds achievement stats for team 1 (ally avatar set) and team 2 (opposite avatar set).
        /// Both are filled together the first time team 1's slot is found null.
        /// </summary>
        private AchievementsSettings.AchievementStats team1PlayerAchievementStats;
        private AchievementsSettings.AchievementStats team2PlayerAchievementStats;

        /// <summary>
        /// Registers this instance in ObjectReferences and then builds the pools. The factories
        /// read avatarsSettings and playersManager from ObjectReferences when they run, so those
        /// references must be set by then.
        /// </summary>
        private void Awake()
        {
            ObjectReferences.humanoidManager = this;

            setHolderList = new List<SetHolder>();

            poolContainerPlayerTeam1 = new PoolManager.PoolContainer<BotController>().SetCreateObjectFunction(() =>
            {
                var botController = (BotController)CreateHumanoid(GameObjectTypes.GameObjectType.PLAYER, 1);
                // The rank label is "Avatar" plus the ally avatar id, so id 4 gives "Avatar4",
                // drawn in white at 0.4 alpha.
                botController.SetRank("Avatar" + ObjectReferences.avatarsSettings.GetAllyAvatar().id, new Color(1, 1, 1, 0.4f));

                // Only the team 1 player factory attaches a Player. Team 2 players and the
                // generals of both teams get a PlayerAi instead.
                Players.Player player = ObjectReferences.playersManager.CreatePlayer(botController);
                botController.SetPlayer(player);

                return botController;
            });

            poolContainerPlayerTeam2 = new PoolManager.PoolContainer<BotController>().SetCreateObjectFunction(() =>
            {
                var botController = (BotController)CreateHumanoid(GameObjectTypes.GameObjectType.PLAYER, 2);
                botController.SetRank("Avatar" + ObjectReferences.avatarsSettings.GetOppositeAvatar().id, new Color(1, 1, 1, 0.4f));

                Players.PlayerAi player = ObjectReferences.playersManager.CreatePlayerAi(botController);
                botController.SetPlayerAi(player);

                return botController;
            });

            poolContainerGeneralTeam1 = new PoolManager.PoolContainer<BotController>().SetCreateObjectFunction(() =>
            {
                var botController = (BotController)CreateHumanoid(GameObjectTypes.GameObjectType.GENERAL, 1);
                botController.SetRank("General", new Color(1, 1, 1, 0.4f));

                Players.PlayerAi player = ObjectReferences.playersManager.CreatePlayerAi(botController);
                botController.SetPlayerAi(player);

                return botController;
            });

            poolContainerGeneralTeam2 = new PoolManager.PoolContainer<BotController>().SetCreateObjectFunction(() =>
            {
                var botController = (BotController)CreateHumanoid(GameObjectTypes.GameObjectType.GENERAL, 2);
                botController.SetRank("General", new Color(1, 1, 1, 0.4f));

                Players.PlayerAi player = ObjectReferences.playersManager.CreatePlayerAi(botController);
                botController.SetPlayerAi(player);

                return botController;
            });

            // The soldier and robot factories attach no Player or PlayerAi and set no rank. They
            // return the configured unit as CreateHumanoid built it.
            poolContainerSolderTeam1 = new PoolManager.PoolContainer<BotController>().SetCreateObjectFunction(() =>
            {
                return (BotController)CreateHumanoid(GameObjectTypes.GameObjectType.SOLDER, 1);
            });

            poolContainerSolderTeam2 = new PoolManager.PoolContainer<BotController>().SetCreateObjectFunction(() =>
            {
                return (BotController)CreateHumanoid(GameObjectTypes.GameObjectType.SOLDER, 2);
            });

            poolContainerRobotSupportTeam1 = new PoolManager.PoolContainer<RobotSupportController>().SetCreateObjectFunction(() =>
            {
                return (RobotSupportController)CreateHumanoid(GameObjectTypes.GameObjectType.ROBOT_SUPPORT, 1);
            });

            poolContainerRobotSupportTeam2 = new PoolManager.PoolContainer<RobotSupportController>().SetCreateObjectFunction(() =>
            {
                return (RobotSupportController)CreateHumanoid(GameObjectTypes.GameObjectType.ROBOT_SUPPORT, 2);
            });

            poolContainerRobotTeam1 = new PoolManager.PoolContainer<RobotController>().SetCreateObjectFunction(() =>
            {
                return (RobotController)CreateHumanoid(GameObjectTypes.GameObjectType.ROBOT, 1);
            });

            poolContainerRobotTeam2 = new PoolManager.PoolContainer<RobotController>().SetCreateObjectFunction(() =>
            {
                return (RobotController)CreateHumanoid(GameObjectTypes.GameObjectType.ROBOT, 2);
            });
        }

        /// <summary>
        /// Loads both teams' stats only if GetPlayerAchievementStats has not already done so. That
        /// method has the same null check, so the stats are loaded once, whichever runs first.
        /// </summary>
        private void Start()
        {
            if (team1PlayerAchievementStats == null)
            {
                team1PlayerAchievementStats = ObjectReferences.achievementsSettings.GetAchievementStatsForSet(ObjectReferences.avatarsSettings.GetAllyAvatar().id);
                team2PlayerAchievementStats = ObjectReferences.achievementsSettings.GetAchievementStatsForSet(ObjectReferences.avatarsSettings.GetOppositeAvatar().id);
            }
        }

        /// <summary>
        /// Unloads every cached material. The holders stay in setHolderList, and because Destroy
        /// nulls each material, a later GetMaterial call loads it again. It then asks Unity to
        /// unload unreferenced assets and forces a garbage collection.
        /// </summary>
        private void OnDisable()
        {
            foreach (SetHolder setHolder in setHolderList)
                setHolder.Destroy();

            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        /// <summary>
        /// Team 1 returns the ally avatar's stats, and any other value, not only 2, returns the
        /// opposite avatar's. Both are loaded here on first use if Start has not run yet.
        /// </summary>
        public AchievementsSettings.AchievementStats GetPlayerAchievementStats(int team)
        {
            if (team1PlayerAchievementStats == null)
            {
                team1PlayerAchievementStats = ObjectReferences.achievementsSettings.GetAchievementStatsForSet(ObjectReferences.avatarsSettings.GetAllyAvatar().id);
                team2PlayerAchievementStats = ObjectReferences.achievementsSettings.GetAchievementStatsForSet(ObjectReferences.avatarsSettings.GetOppositeAvatar().id);
            }

            return team == 1 ? team1PlayerAchievementStats : team2PlayerAchievementStats;
        }

        /// <summary>
        /// This method, ShowBotWorldInfoInfo, Pause and Resume each list all ten pools by hand. A
        /// new pool must be added to all four of them to be reached.
        /// </summary>
        public void HideBotWorldInfoInfo()
        {
            HideOrShowBotWorldInfoInfo(poolContainerPlayerTeam1, true);
            HideOrShowBotWorldInfoInfo(poolContainerGeneralTeam1, true);
            HideOrShowBotWorldInfoInfo(poolContainerSolderTeam1, true);
            HideOrShowBotWorldInfoInfo(poolContainerRobotSupportTeam1, true);
            HideOrShowBotWorldInfoInfo(poolContainerRobotTeam1, true);

            HideOrShowBotWorldInfoInfo(poolContainerPlayerTeam2, true);
            HideOrShowBotWorldInfoInfo(poolContainerGeneralTeam2, true);
            HideOrShowBotWorldInfoInfo(poolContainerSolderTeam2, true);
            HideOrShowBotWorldInfoInfo(poolContainerRobotSupportTeam2, true);
            HideOrShowBotWorldInfoInfo(poolContainerRobotTeam2, true);
        }

        public void ShowBotWorldInfoInfo()
        {
            HideOrShowBotWorldInfoInfo(poolContainerPlayerTeam1, false);
            HideOrShowBotWorldInfoInfo(poolContainerGeneralTeam1, false);
            HideOrShowBotWorldInfoInfo(poolContainerSolderTeam1, false);
            HideOrShowBotWorldInfoInfo(poolContainerRobotSupportTeam1, false);
            HideOrShowBotWorldInfoInfo(poolContainerRobotTeam1, false);

            HideOrShowBotWorldInfoInfo(poolContainerPlayerTeam2, false);
            HideOrShowBotWorldInfoInfo(poolContainerGeneralTeam2, false);
            HideOrShowBotWorldInfoInfo(poolContainerSolderTeam2, false);
            HideOrShowBotWorldInfoInfo(poolContainerRobotSupportTeam2, false);
            HideOrShowBotWorldInfoInfo(poolContainerRobotTeam2, false);
        }

        public void Pause()
        {
            PauseOrResumeHumanoids(poolContainerPlayerTeam1, true);
            PauseOrResumeHumanoids(poolContainerGeneralTeam1, true);
            PauseOrResumeHumanoids(poolContainerSolderTeam1, true);
            PauseOrResumeHumanoids(poolContainerRobotSupportTeam1, true);
            PauseOrResumeHumanoids(poolContainerRobotTeam1, true);

            PauseOrResumeHumanoids(poolContainerPlayerTeam2, true);
            PauseOrResumeHumanoids(poolContainerGeneralTeam2, true);
            PauseOrResumeHumanoids(poolContainerSolderTeam2, true);
            PauseOrResumeHumanoids(poolContainerRobotSupportTeam2, true);
            PauseOrResumeHumanoids(poolContainerRobotTeam2, true);
        }

        public void Resume()
        {
            PauseOrResumeHumanoids(poolContainerPlayerTeam1, false);
            PauseOrResumeHumanoids(poolContainerGeneralTeam1, false);
            PauseOrResumeHumanoids(poolContainerSolderTeam1, false);
            PauseOrResumeHumanoids(poolContainerRobotSupportTeam1, false);
            PauseOrResumeHumanoids(poolContainerRobotTeam1, false);

            PauseOrResumeHumanoids(poolContainerPlayerTeam2, false);
            PauseOrResumeHumanoids(poolContainerGeneralTeam2, false);
            PauseOrResumeHumanoids(poolContainerSolderTeam2, false);
            PauseOrResumeHumanoids(poolContainerRobotSupportTeam2, false);
            PauseOrResumeHumanoids(poolContainerRobotTeam2, false);
        }

        /// <summary>
        /// Only pooled objects that PoolIfObjectActive reports as active are paused or resumed.
        /// Inactive objects sitting in the pool are skipped.
        /// </summary>
        private void PauseOrResumeHumanoids<T>(PoolManager.PoolContainer<T> poolContainer, bool pause) where T : HumanoidController
        {
            var hidePoolObjects = poolContainer.GetAllPoolObjects();

            foreach (var botController in hidePoolObjects)
            {
                if (botController.PoolIfObjectActive())
                {
                    if (pause)
                    {
                        ((T)botController).Pause();
                    }
                    else
                    {
                        ((T)botController).Resume();
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same active-only filter as PauseOrResumeHumanoids, this time to each unit's
        /// world info display.
        /// </summary>
        private void HideOrShowBotWorldInfoInfo<T>(PoolManager.PoolContainer<T> poolContainer, bool hide) where T : HumanoidController
        {
            var hidePoolObjects = poolContainer.GetAllPoolObjects();

            foreach (var botController in hidePoolObjects)
            {
                if (botController.PoolIfObjectActive())
                {
                    if (hide)
                    {
                        ((T)botController).HideBotWorldInfoInfo();
                    }
                    else
                    {
                        ((T)botController).ShowBotWorldInfoInfo();
                    }
                }
            }
        }


        /// <summary>
        /// Reads the active list from humanoidManagerSettings rather than from the pools. It walks
        /// the list from the end because deactivating a unit can remove it, for example through
        /// ListenerHumanoidDeactivateAction calling RemoveHumanoid. If that happens to this same
        /// list, entries not yet visited keep their indices.
        /// </summary>
        public void DeactivateAll()
        {
            List<HumanoidController> botControllers = ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();

            for (int i = botControllers.Count - 1; i >= 0; i--)
            {
                botControllers[i].Deactivate();
            }
        }

        /// <summary>
        /// Player, soldier and general share the bot prefab, while robot support and robot each
        /// have their own. A type outside these five leaves botPrefab null.
        /// </summary>
        private HumanoidController CreateHumanoid(GameObjectTypes.GameObjectType gameObjectType, int team)
        {
            Transform botPrefab = null;

            switch (gameObjectType)
            {
                case GameObjectTypes.GameObjectType.PLAYER:
                    botPrefab = ObjectReferences.humanoidManagerSettings.GetBotPrefab();
                    break;
                case GameObjectTypes.GameObjectType.SOLDER:
                    botPrefab = ObjectReferences.humanoidManagerSettings.GetBotPrefab();
                    break;
                case GameObjectTypes.GameObjectType.GENERAL:
                    botPrefab = ObjectReferences.humanoidManagerSettings.GetBotPrefab();
                    break;
                case GameObjectTypes.GameObjectType.ROBOT_SUPPORT:
                    botPrefab = ObjectReferences.humanoidManagerSettings.GetRobotSupportPrefab();
                    break;
                case GameObjectTypes.GameObjectType.ROBOT:
                    botPrefab = ObjectReferences.humanoidManagerSettings.GetRobotPrefab();
                    break;
            }

            // Instantiates the prefab with no parent at the fixed creation position. The
            // controller is read as the prefab's HumanoidController component, and the pool
            // factories then cast it to the concrete controller type.
            var humanoidControllerTransform = CALRALIO_Helper.Instantiate(botPrefab, null, humanoidCreatePositionWithBackedNavMesh, false);
            var humanoidController = humanoidControllerTransform.GetComponent<HumanoidController>();

            // Team 1 uses the ally avatar id and any other team uses the opposite avatar id. For
            // example, a team 2 robot gets the material for (ROBOT, opposite id).
            var setId = team == 1 ? ObjectReferences.avatarsSettings.GetAllyAvatar().id : ObjectReferences.avatarsSettings.GetOppositeAvatar().id;
            humanoidController.SetMaterial(GetMaterial(gameObjectType, setId));

            // The team type is set only for teams 1 and 2. Any other number leaves it unset here,
            // while SetTeam still stores the number.
            if (team == 1)
            {
                humanoidController.SetTeamType(TeamType.TEAM_1);
            }
            else if (team == 2)
            {
                humanoidController.SetTeamType(TeamType.TEAM_2);
            }

            humanoidController.SetGameObjectType(gameObjectType);
            humanoidController.SetTeam(team);
            // Units are added to the registries on activation, not here: the activate listener
            // adds a unit and the death and deactivate listeners remove it. The handlers are
            // attached once, when the instance is created.
            humanoidController.OnDeathAction += new HumanoidController.DeathActionDispatcher(ListenerHumanoidDeathAction);
            humanoidController.OnDeactivateEvent += new HumanoidController.BotControllerDelegate(ListenerHumanoidDeactivateAction);
            humanoidController.OnActivateEvent += new HumanoidController.BotControllerDelegate(ListenerHumanoidActivateEvent);

            return humanoidController;
        }

        /// <summary>
        /// Reverses ListenerHumanoidActivateEvent by removing the unit from humanoidManagerSettings
        /// and from the team list for its team type. Both the death and the deactivate listeners
        /// call it.
        /// </summary>
        private void RemoveHumanoid(HumanoidController humanoidController)
        {
            ObjectReferences.humanoidManagerSettings.RemoveHumanoid(humanoidController);
            ObjectReferences.teamsManagerSettings.RemoveObject(humanoidController.GetTeamType(), humanoidController);
        }

        /// <summary>
        /// Looks up the holder for this kind and set id, and creates and caches one if none exists.
        /// For example, the first team 1 soldier creates the (SOLDER, ally id) holder, and later
        /// team 1 soldiers reuse it and share one Material.
        /// </summary>
        private Material GetMaterial(GameObjectTypes.GameObjectType gameObjectType, int setId)
        {
            SetHolder setHolder = setHolderList.FirstOrDefault(set => set.GetGameObjectType() == gameObjectType && set.GetSetId() == setId);

            if (setHolder == null)
            {
                setHolder = new SetHolder(gameObjectType, setId);
                setHolderList.Add(setHolder);
            }

            return setHolder.GetMaterial();
        }

        public void ListenerHumanoidDeathAction(HumanoidController humanoidController)
        {
            RemoveHumanoid(humanoidController);

            // Skips raising the event when nothing has subscribed.
            if (OnBotControllerDeathEvent != null)
                OnBotControllerDeathEvent(humanoidController);
        }

        public void ListenerHumanoidDeactivateAction(HumanoidController humanoidController)
        {
            RemoveHumanoid(humanoidController);

            if (OnBotControllerDeactivateEvent != null)
                OnBotControllerDeactivateEvent(humanoidController);
        }

        private void ListenerHumanoidActivateEvent(HumanoidController humanoidController)
        {
            // Adds the unit to humanoidManagerSettings by team number but to teamsManagerSettings
            // by team type. CreateHumanoid set both values.
            ObjectReferences.humanoidManagerSettings.AddHumanoid(humanoidController.GetTeam(),humanoidController);
            ObjectReferences.teamsManagerSettings.AddObject(humanoidController.GetTeamType(), humanoidController);
        }

        /// <summary>
        /// Team 1 or 2 takes a unit from the matching pool, and any other number returns null
        /// without touching a pool. The other Create methods follow the same rule.
        /// </summary>
        public BotController CreatePlayer(int team)
        {
            if (team == 1)
                return poolContainerPlayerTeam1.GetObject();

            if (team == 2)
                return poolContainerPlayerTeam2.GetObject();

            return null;
        }

        public BotController CreateGeneral(int team)
        {
            if (team == 1)
                return poolContainerGeneralTeam1.GetObject();

            if (team == 2)
                return poolContainerGeneralTeam2.GetObject();

            return null;
        }

        public BotController CreateSolder(int team)
        {
            if (team == 1)
                return poolContainerSolderTeam1.GetObject();

            if (team == 2)
                return poolContainerSolderTeam2.GetObject();

            return null;
        }

        public RobotSupportController CreateRobotSupport(int team)
        {
            if (team == 1)
                return poolContainerRobotSupportTeam1.GetObject();

            if (team == 2)
                return poolContainerRobotSupportTeam2.GetObject();

            return null;
        }

        public RobotController CreateRobot(int team)
        {
            if (team == 1)
                return poolContainerRobotTeam1.GetObject();

            if (team == 2)
                return poolContainerRobotTeam2.GetObject();

            return null;
        }

        /// <summary>
        /// Holds one material slot for a unit kind and avatar set. The material is loaded on the
        /// first GetMaterial call and released by Destroy.
        /// </summary>
        private class SetHolder
        {
            private GameObjectTypes.GameObjectType gameObjectType;
            private int setId;
            private Material material = null;

            internal SetHolder(GameObjectTypes.GameObjectType gameObjectType, int setId)
            {
                this.gameObjectType = gameObjectType;
                this.setId = setId;
            }

            internal GameObjectTypes.GameObjectType GetGameObjectType()
            {
                return gameObjectType;
            }

            internal int GetSetId()
            {
                return setId;
            }

            internal Material GetMaterial()
            {
                if (material == null)
                {
                    string name = string.Empty;

                    switch (gameObjectType)
                    {
                        case GameObjectTypes.GameObjectType.PLAYER:
                            name = "Player";
                            break;
                        case GameObjectTypes.GameObjectType.GENERAL:
                            name = "General";
                            break;
                        case GameObjectTypes.GameObjectType.SOLDER:
                            name = "Solder";
                            break;
                        case GameObjectTypes.GameObjectType.ROBOT:
                            name = "Robot";
                            break;
                        case GameObjectTypes.GameObjectType.ROBOT_SUPPORT:
                            name = "RobotSupport";
                            break;
                    }

                    // Loads from a Resources path built from the set id and kind, so set 3 with
                    // ROBOT_SUPPORT gives "HumanoidSets/Set3/RobotSupport". If nothing is found,
                    // material stays null and the next call tries again.
                    material = Resources.Load<Material>("HumanoidSets/Set" + setId + "/" + name);
                }

         
                return material;
            }
            /// <summary>
            /// Releases the material only if one was loaded. Nulling the field lets GetMaterial
            /// load it again if the holder is used after OnDisable.
            /// </summary>
            internal void Destroy()
            {
                if (material != null)
                {
                    Resources.UnloadAsset(material);
                    this.material = null;
                }

            }
        }
    }


}

/// <summary>
/// Empty MonoBehaviour base declared outside the namespace. Because HumanoidManager inherits it,
/// HumanoidManager is itself a Unity component.
/// </summary>
public class Manager : MonoBehaviour
{
}
