/*
 * Statistics panel whose show and hide simply activate and deactivate its game object; it adds no
 * setup or cleanup of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using CALRALIO.Core;
using CALRALIO.Core.UI;
using CALRALIO.LauncherScene;
using CALRALIO.Types;
using CALRALIO.MainScene;
using CALRALIO.MainMenuScene;

public class PanelPlayersStatistics : PanelBase
{
    protected override void InitializeInherit(GameEngineToken token)
    {
    }

    protected override void DestroyInherit(GameEngineToken token)
    {
    }

    protected override void EnableInherit()
    {
        this.GetGameObject().SetActive(true);
    }

    protected override void DisableInherit()
    {
        this.GetGameObject().SetActive(false);
    }
}
