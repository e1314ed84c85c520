/*
 * Achievements module settings whose initialization hook adds nothing to the base settings class.
 */
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.MainScene;

namespace CALRALIO.LauncherScene{
    public class ModuleAchievementsSettings : ManagerSettingsBase{

        protected override void InitializeInherit(GameEngineToken token)
        {
        }

    }
}
