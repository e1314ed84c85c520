/*
 * Shows the player's point total in a text field and keeps it current. While enabled it listens to
 * the engine's points-changed event and rereads the total from PointsObject. Alarm forwards to a
 * text alarm effect.
 */
using UnityEngine;
using UnityEngine.UI;
using CALRALIO.MainScene;
using CALRALIO.Core;

namespace CALRALIO.LauncherScene{
    public class PointsController : MonoBehaviour{

        [SerializeField]
        Text textPoints;

        [SerializeField]
        CALRALIO.MainScene.TextAlarmController textAlarmController;


        void OnEnable(){
            // Subscribing here and unsubscribing in OnDisable keeps a hidden label from receiving
            // updates; the text is refreshed on enable because changes made while disabled were
            // missed.
            GameEngineBase.GetInstance().OnPointsCountChangeAction+= ListenerPointsCountChangeAction;
            textPoints.text= PointsObject.GetInstance().GetPoints().ToString();
        }

        void OnDisable(){
            GameEngineBase.GetInstance().OnPointsCountChangeAction-= ListenerPointsCountChangeAction;
        }

        void ListenerPointsCountChangeAction(){
            textPoints.text= PointsObject.GetInstance().GetPoints().ToString();
        }

        public void Alarm(){
            textAlarmController.Alarm();
        }

    }

}
