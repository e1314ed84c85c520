/*
 * Panel that shows and hides by toggling its game object. It gives callers the CameraScreenFader
 * assigned to it in the inspector.
 */
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.MainMenuScene;

public class PanelSceneFaderLvl1 : PanelBase
{
    [SerializeField]
    private CameraScreenFader           cameraScreenFader;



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

    /// <summary>
    /// Returns the serialized reference as it is.
    /// </summary>
    public CameraScreenFader GetCameraScreenFader()
    {
        return this.cameraScreenFader;
    }
}
