/*
 * Creates the Player and PlayerAi objects that the humanoid pool factories attach to bot units.
 * Awake registers this manager in ObjectReferences and makes an empty root object named
 * PlayersContainer. Each create call adds a new named child object under that root, adds the
 * component to it and links it to the given BotController.
 */
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.Bot;

namespace CALRALIO.Players {
    public class PlayersManager : MonoBehaviour {
        private Transform playersContainer;

        private void Awake() {
            ObjectReferences.playersManager = this;
            // playersContainer is assigned only here, so Awake must run before any create call
            // parents a new object to it.
            playersContainer = new GameObject().transform;
            playersContainer.name = "PlayersContainer";
        }

        private void Start() {
        }



        public Player CreatePlayer(BotController botController) {
            Transform playerTransform = new GameObject().transform;
            playerTransform.parent = playersContainer;
            playerTransform.name = "Player";
            Player player = playerTransform.gameObject.AddComponent<Player>();
            player.SetHumanoidController(botController);
            return player;
        }

        public PlayerAi CreatePlayerAi(BotController botController) {
            Transform playerAiTransform = new GameObject().transform;
            playerAiTransform.parent = playersContainer;
            playerAiTransform.name = "PlayerAi";
            PlayerAi playerAi = playerAiTransform.gameObject.AddComponent<PlayerAi>();
            playerAi.SetHumanoidController(botController);
            return playerAi;
        }
    }
}
