/*
 * Panel with no lifecycle work; it only hands out the CameraScreenFader on the same GameObject.
 */
using CALRALIO.Core;

namespace CALRALIO 
{
    namespace MainMenuScene
    {
        public class PanelSceneFader : PanelBase
        {
            CameraScreenFader                     hashCameraScreenFader;





            protected override void InitializeInherit(GameEngineToken token)
            {
            }



            protected override void DestroyInherit(GameEngineToken token)
            {
            }



            protected override void EnableInherit()
            {
            }



            protected override void DisableInherit()
            {
            }





            public CameraScreenFader GetSceneFader()
            {
                // The lookup result is kept only when it is non-null, so a missing fader is looked
                // up again on the next call.
                return hashCameraScreenFader == null ? hashCameraScreenFader     = GetComponent<CameraScreenFader>() : hashCameraScreenFader;
            }
        }
    }
}
