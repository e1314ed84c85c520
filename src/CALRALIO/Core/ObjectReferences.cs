/*
 * Holds process-wide static slots for modules, managers, settings objects, camera controllers and
 * UI anchors, so any code can reach them through ObjectReferences without a scene lookup. The
 * class itself assigns nothing, so each field is null until other code sets it. Readers such as
 * AchievementsView dereference achievementsSettings directly, so those assignments must happen
 * before such reads.
 */
using UnityEngine;
using CALRALIO.Achivments;
using CALRALIO.Bot;
using CALRALIO.Humanoid;
using CALRALIO.MainScene;
using CALRALIO.MainMenuScene;
using CALRALIO.Ground;
using CALRALIO.Types.GameObjectTypes;
using CALRALIO.Core.PoolManager;
using CALRALIO.CameraModule;
using CALRALIO.Modules;
using CALRALIO.Settings;
using CALRALIO.Bullets;
using CALRALIO.Modifiers.Settings;
using CALRALIO.Players;
using CALRALIO.Buffs;
using CALRALIO.Ngui;
using CALRALIO.Player;
using CALRALIO.Spells;
using CALRALIO.HumanoidKill;
using CALRALIO.MoveToPoints;
using CALRALIO.Ground.Signals;
using CALRALIO.Teams;
using CALRALIO.Bullets.Settings;

namespace CALRALIO.Core
{
    public static class ObjectReferences
    {
        /// <summary>
        /// Game-level modules, grouped apart from the managers below.
        /// </summary>
        public static GameModule gameModule;
        public static TutorialModule tutorialModule;
        public static RewardsModule rewardsModule;

        public static CALRALIO.Humanoid.HumanoidManager humanoidManager;
        public static BulletsManager bulletsManager;
        public static HumanoidKillManager humanoidKillManager;
        public static PlayersManager playersManager;
        public static SpellsManager spellsManager;
        public static MoveToPointManager moveToPointManager;
        public static GroundSignalsManager groundSignalsManager;

        public static GameManager gameManager;
        public static GroundManager groundManager;
        public static CardsManager cardsManager;
        public static TouchManager touchManager;
        /// <summary>
        /// PoolManager.PoolManager names the class inside the CALRALIO.Core.PoolManager namespace,
        /// which has the same name.
        /// </summary>
        public static PoolManager.PoolManager poolManager;

        /// <summary>
        /// Camera controllers for the scene camera and the Ngui camera.
        /// </summary>
        public static CameraController cameraController;
        public static NguiCameraController nguiCameraController;

        /// <summary>
        /// Settings objects. AchievementsView reads achievementsSettings for achievement lists,
        /// stats, the icon prefab and saving.
        /// </summary>
        public static PlayerSettings playerSettings;
        public static BotSettings botSettings;
        public static HumanoidManagerSettings humanoidManagerSettings;
        public static BuffPointsManagerSettings buffPointsManagerSettings;
        public static CommonSettings commonSettings;
        public static BulletsManagerSettings bulletsManagerSettings;
        public static ModifiersSettings modifiersSettings;
        public static PlayersManagerSettings playersManagerSettings;
        public static SpellAnimationsSettings spellAnimationsSettings;
        public static AchievementsSettings achievementsSettings;
        public static BulletsSettings bulletsSettings;
        public static TeamLogos teamLogos;
        public static TeamsManagerSettings teamsManagerSettings;
        public static GroundSignalsManagerSettings groundSignalsManagerSettings;
        public static AvatarsSettings avatarsSettings;
        public static OpenableSettings openableSettings;
        public static DifficultSettings difficultSettings;

        /// <summary>
        /// UI anchor references, one field per anchor type. Like every field here, each stays null
        /// until assigned elsewhere.
        /// </summary>
        public static TopAnchor topAnchor;
        public static TopLeftAnchor topLeftAnchor;
        public static TopRightAnchor topRightAnchor;
        public static BottomLeftAnchor bottomLeftAnchor;
        public static BottomRightAnchor bottomRightAnchor;
        public static CenterAnchor centerAnchor;
        public static BottomAnchor bottomAnchor;
    }
}
