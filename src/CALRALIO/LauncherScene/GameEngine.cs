/*
 * Launcher-scene engine that registers ModuleLoadScene as its only module and no managers. On
 * enable it fetches that module, enables it with the engine token and asks it to load the main
 * menu scene. On disable it disables the module. When the application loses focus it saves the
 * module, but only if the module exists and is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using CALRALIO.Core;
using System;

namespace CALRALIO.LauncherScene
{
    public class GameEngine : GameEngineBase
    {
        ModuleLoadScene moduleLoadScene;

        protected override List<Type> GetModulesList()
        {
            return new List<Type>()
            {
                typeof(ModuleLoadScene)
            };
        }

        protected override List<Type> GetManagersList()
        {
            return new List<Type>();
        }

        protected override void EnableInherit(GameEngineToken token)
        {
            moduleLoadScene = GetModule<ModuleLoadScene>();

            moduleLoadScene.Enable(GetGameEngineToken());

            moduleLoadScene.LoadMainMenuScene();
        }

        protected override void DisableInherit(GameEngineToken token)
        {
            moduleLoadScene.Disable(GetGameEngineToken());
        }

        protected override void OnApplicationFocusInherit(bool focusStatus)
        {
            if(!focusStatus)
            {
                // moduleLoadScene stays null until EnableInherit runs, so this check avoids
                // calling into it before then.
                if(moduleLoadScene != null)
                {
                    if(moduleLoadScene.IfEnable())
                    {
                        moduleLoadScene.Save(GetGameEngineToken());
                    }
                }
            }
        }
    }
}
