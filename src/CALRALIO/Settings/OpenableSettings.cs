/*
 * Decides which battle and tournament settings are unlocked and stores their chosen values as
 * strings in prefs. A category counts as fully unlocked when its in-app purchase or the infinity
 * purchase is owned. Otherwise a setting is unlocked only when its "_opened" pref equals 1. Values
 * are read from a "_value" pref and fall back to hard-coded defaults. Initialize reads the
 * purchase flags once and subscribes to purchase completions so the flags can flip to true later.
 * It runs from OnEnable, Start and each unlock check, so callers need not worry about call order.
 */
using UnityEngine;

namespace CALRALIO.Settings
{
    public class OpenableSettings : MonoBehaviour
    {
        /// <summary>
        /// Member names become part of pref keys through ToString, so renaming a member makes its
        /// saved state unreachable. The numeric values are not used here.
        /// </summary>
        public enum BattleSettings
        {
            MaxNumberOfSpellsInHandLevel1 = 0,
            RoundTimeLevel1 = 1,
            FirstCardCustomizationLevel1 = 2,
            SecondCardCustomizationLevel1 = 3,
            IncreaseSpeedSpell = 4,
            IncreaseShieldSpell = 5
        }

        public enum TournamentSettings
        {
            AvatarSet6 = 0,
            AvatarSet7 = 1,
            NumberOfPlayers = 2
        }

        /// <summary>
        /// Cached purchase flags. After Initialize, only the purchase listener changes them, and it
        /// only sets them to true.
        /// </summary>
        private bool inAppBattleSettings;

        private bool inAppTournamentSettings;

        private bool inAppInfinity;

        /// <summary>
        /// Guards Initialize so the purchase flags are read, and the event subscription added, at
        /// most once per component.
        /// </summary>
        private bool initialized;

        void Awake()
        {
            CALRALIO.Core.ObjectReferences.openableSettings = this;
        }

        void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            if (initialized)
            {
                return;
            }
            
            initialized = true;

            var moduleInAppSettings = CALRALIO.Core.GameEngineBase.GetInstance()
                .GetSettings<CALRALIO.LauncherScene.ModuleInAppSettings>();

            inAppBattleSettings = moduleInAppSettings
                .IfBoughtInApp(CALRALIO.MainMenuScene.InAppViewController.InAppTypes.battle_settings);

            inAppTournamentSettings = moduleInAppSettings
                .IfBoughtInApp(CALRALIO.MainMenuScene.InAppViewController.InAppTypes.tournament_settings);

            inAppInfinity = moduleInAppSettings
                .IfBoughtInApp(CALRALIO.MainMenuScene.InAppViewController.InAppTypes.infinity);

            // Keeps the cached flags current when a purchase completes while this component is
            // alive.
            CALRALIO.Core.GameEngineBase.GetInstance().OnInAppPurchaseCompletedAction += ListenerInAppPurchaseCompletedAction;
        }

        void OnEnable()
        {
            Initialize();
        }

        void OnDisable()
        {
            // The handler is detached only outside the battle scene, as SceneLoaderObject reports
            // it; in the battle scene it stays attached.
            if (!SceneLoaderObject.GetInstance().IfBattleScene())
            {
                CALRALIO.Core.GameEngineBase.GetInstance().OnInAppPurchaseCompletedAction -= ListenerInAppPurchaseCompletedAction;
            }
        }

        /// <summary>
        /// Defaults are strings: numbers such as "5" and "90", the flag "true", and spell type
        /// names from ToString so ParseEnum can read them back. Any other value returns
        /// string.Empty.
        /// </summary>
        public string GetDefaultBattleSettings(OpenableSettings.BattleSettings battleSettings)
        {
            string value = string.Empty;

            switch (battleSettings)
            {
                case OpenableSettings.BattleSettings.MaxNumberOfSpellsInHandLevel1:
                    value = "5";
                    break;
                case OpenableSettings.BattleSettings.RoundTimeLevel1:
                    value = "90";
                    break;
                case OpenableSettings.BattleSettings.FirstCardCustomizationLevel1:
                    value = CALRALIO.Types.SpellTypes.SpellType.FALL_FIRE_BULLET.ToString();
                    break;
                case OpenableSettings.BattleSettings.SecondCardCustomizationLevel1:
                    value = CALRALIO.Types.SpellTypes.SpellType.FALL_HEAL_BULLET.ToString();
                    break;
                case OpenableSettings.BattleSettings.IncreaseSpeedSpell:
                    value = "true";
                    break;
                case OpenableSettings.BattleSettings.IncreaseShieldSpell:
                    value = "true";
                    break;
            }

            return value;
        }

        public bool IfOpenedBattleSetting(OpenableSettings.BattleSettings battleSettings)
        {
            // Calling Initialize here lets a check made before OnEnable or Start still see the
            // purchase flags.
            Initialize();
            
            if (inAppBattleSettings || inAppInfinity)
            {
                return true;
            }

            // The pref defaults to 0 and only exactly 1 counts as opened. For example,
            // RoundTimeLevel1 is looked up under the key built from "RoundTimeLevel1_opened".
            return (PrefsObject.GetInstance().GetPref
                (CALRALIO.Core.PrefsKeys.GetKey(CALRALIO.Core.PrefsKeys.ClassType.OPENABLE_BATTLE_SETTINGS, battleSettings.ToString() + "_opened"), 0) == 1);
        }

        public void OpenBattleSetting(OpenableSettings.BattleSettings battleSettings)
        {
            // Writes 1 and does nothing else; nothing in this class writes the opened state back
            // to 0.
            PrefsObject.GetInstance().SetPref(CALRALIO.Core.PrefsKeys.GetKey
                (CALRALIO.Core.PrefsKeys.ClassType.OPENABLE_BATTLE_SETTINGS, battleSettings.ToString() + "_opened"), 1);
        }

        public string GetBattleSettingValue(OpenableSettings.BattleSettings battleSettings)
        {
            // The default is recomputed on every read, so changing a default affects settings
            // never saved but not stored values.
            string defaultValue = GetDefaultBattleSettings(battleSettings);
            
            return PrefsObject.GetInstance().GetPref
                (CALRALIO.Core.PrefsKeys.GetKey
                (CALRALIO.Core.PrefsKeys.ClassType.OPENABLE_BATTLE_SETTINGS, battleSettings.ToString() + "_value"), defaultValue);
        }

        public void SetBattleSettingValue(OpenableSettings.BattleSettings battleSettings, string value)
        {
            PrefsObject.GetInstance().SetPref(CALRALIO.Core.PrefsKeys.GetKey
                (CALRALIO.Core.PrefsKeys.ClassType.OPENABLE_BATTLE_SETTINGS, battleSettings.ToString() + "_value"), value);
        }

        /// <summary>
        /// Overwrites any stored value with the current default.
        /// </summary>
        public void SetBattleSettingsDefaultValue(OpenableSettings.BattleSettings battleSettings)
        {
            string defaultValue = GetDefaultBattleSettings(battleSettings);
            
            SetBattleSettingValue(battleSettings, defaultValue);
        }

        public CALRALIO.Types.SpellTypes.SpellType GetFirstCard()
        {
            // Reads through ObjectReferences.openableSettings rather than this instance, and
            // parses the stored string, FALL_FIRE_BULLET by default, into a SpellType.
            return CALRALIO.Core.CALRALIO_Helper.ParseEnum<CALRALIO.Types.SpellTypes.SpellType>
                    (CALRALIO.Core.ObjectReferences.openableSettings.GetBattleSettingValue(OpenableSettings.BattleSettings.FirstCardCustomizationLevel1));
        }

        public CALRALIO.Types.SpellTypes.SpellType GetSecondCard()
        {
            return CALRALIO.Core.CALRALIO_Helper.ParseEnum<CALRALIO.Types.SpellTypes.SpellType>
                    (CALRALIO.Core.ObjectReferences.openableSettings.GetBattleSettingValue(OpenableSettings.BattleSettings.SecondCardCustomizationLevel1));
        }

        /// <summary>
        /// Avatar sets default to "false", the player count to "5", and any other value to
        /// string.Empty.
        /// </summary>
        public string GetDefaultTournamentSettings(OpenableSettings.TournamentSettings tournamentSettings)
        {
            string value = string.Empty;

            switch (tournamentSettings)
            {
                case OpenableSettings.TournamentSettings.AvatarSet6:
                    value = "false";
                    break;
                case OpenableSettings.TournamentSettings.AvatarSet7:
                    value = "false";
                    break;
                case OpenableSettings.TournamentSettings.NumberOfPlayers:
                    value = "5";
                    break;
            }

            return value;
        }

        public bool IfOpenedTournamentSetting(OpenableSettings.TournamentSettings tournamentSettings)
        {
            Initialize();
            
            // Mirrors the battle check, with tournament_settings or infinity unlocking every
            // tournament setting.
            if (inAppTournamentSettings || inAppInfinity)
            {
                return true;
            }

            return (PrefsObject.GetInstance().GetPref
                    (CALRALIO.Core.PrefsKeys.GetKey(CALRALIO.Core.PrefsKeys.ClassType.OPENABLE_TOURNAMENT_SETTINGS, tournamentSettings.ToString() + "_opened"), 0) == 1);
        }

        public void OpenTournamentSetting(OpenableSettings.TournamentSettings tournamentSettings)
        {
            PrefsObject.GetInstance().SetPref(CALRALIO.Core.PrefsKeys.GetKey
                    (CALRALIO.Core.PrefsKeys.ClassType.OPENABLE_TOURNAMENT_SETTINGS, tournamentSettings.ToString() + "_opened"), 1);
        }

        public string GetTournamentSettingValue(OpenableSettings.TournamentSettings tournamentSettings)
        {
            string defaultValue = GetDefaultTournamentSettings(tournamentSettings);
            
            return PrefsObject.GetInstance().GetPref
                (CALRALIO.Core.PrefsKeys.GetKey
                (CALRALIO.Core.PrefsKeys.ClassType.OPENABLE_TOURNAMENT_SETTINGS, tournamentSettings.ToString() + "_value"), defaultValue);
        }

        public void SetTournamentSettingValue(OpenableSettings.TournamentSettings tournamentSettings, string value)
        {
            PrefsObject.GetInstance().SetPref(CALRALIO.Core.PrefsKeys.GetKey
                    (CALRALIO.Core.PrefsKeys.ClassType.OPENABLE_TOURNAMENT_SETTINGS, tournamentSettings.ToString() + "_value"), value);
        }

        public void SetTournamentSettingsDefaultValue(OpenableSettings.TournamentSettings tournamentSettings)
        {
            string defaultValue = GetDefaultTournamentSettings(tournamentSettings);
            
            SetTournamentSettingValue(tournamentSettings, defaultValue);
        }

        /// <summary>
        /// Purchase types other than these three are ignored, and no case resets a flag to false.
        /// </summary>
        private void ListenerInAppPurchaseCompletedAction(CALRALIO.MainMenuScene.InAppViewController.InAppTypes inAppTypes)
        {
            switch (inAppTypes)
            {
                case CALRALIO.MainMenuScene.InAppViewController.InAppTypes.infinity:
                    inAppInfinity = true;
                    break;
                
                case CALRALIO.MainMenuScene.InAppViewController.InAppTypes.battle_settings:
                    inAppBattleSettings = true;
                    break;

                case CALRALIO.MainMenuScene.InAppViewController.InAppTypes.tournament_settings:
                    inAppTournamentSettings = true;
                    break;
            }
        }
    }
}
