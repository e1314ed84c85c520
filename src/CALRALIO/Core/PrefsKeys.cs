namespace CALRALIO.Core
{
    /// <summary>
    /// Builds the PlayerPrefs keys, "CLASS.name", e.g. "TUTORIAL_MAIN.first_launch".
    /// </summary>
    public static class PrefsKeys
    {
        /// <summary>
        /// The part of the game that owns a key.
        /// </summary>
        public enum ClassType
        {
            TUTORIAL_MAIN,
            TEAM_SELECT,
            AVATARS,
            CARDS,
            MAP_MANAGER,
            BATTLE_FIELD,
            ACHIEVEMENT,
            IN_APP_PURCHASE,
            OPENABLE_BATTLE_SETTINGS,
            OPENABLE_TOURNAMENT_SETTINGS,
            DIFFICULT,
            MUSIC,
            COMMON,
            MAIN_MENU_COMMON
        }

        /// <summary>
        /// Bot difficulty, stored by number (the default 2 is Normal).
        /// </summary>
        public enum Difficult
        {
            VeryEasy = 0,
            Easy = 1,
            Normal = 2
        }

        public static string GetKey(ClassType classType, string key)
        {
            return classType + "." + key;
        }
    }
}
