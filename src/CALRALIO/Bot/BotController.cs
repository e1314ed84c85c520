/*
 * Drives a bot humanoid. Awake binds a BotAI and a MainModelAnimator and adds the move, weapon and
 * jump components, and ActivateInherit works out health, shield and strength from object type,
 * tournament stats and difficulty. Each frame the AI runs only while the bot is alive, not
 * animating, not jumping, under no tutorial task and not confused. Activation, pause, resume and
 * death are passed on to the optional player and playerAi objects. A heal-wind glow is created
 * once, kept facing the camera and released when it finishes, on death or on deactivation.
 */
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.Types.GameObjectTypes;
using CALRALIO.MainMenuScene;
using CALRALIO.Humanoid;
using CALRALIO.Types.SpellTypes;
using CALRALIO.Types.SpellAnimationTypes;

//1. подключен к GUI, который содержит все необходимые объекты и логику -> зависимости

namespace CALRALIO.Bot {
	public class BotController : HumanoidController {

		public enum TutorialTasks {
			NONE, STAND
		}

		//resources

		public Animator stickAnimator;

		public Transform mainModel;

		private float stickAnimatorSpeedBeforePause;

		private MainModelAnimator mainModelAnimator = null;

		private SkinnedMeshRenderer hashMeshRenderer = null;

		private SimpleSpellController healWindSimpleSpellController = null;

		private BotRunModeController hashBotRunModeController = null;

		private string rank;

		private Color rankColor;

		private TutorialTasks tutorialTasks; //необходимо для туториала, пытается застоять на месте

		private CALRALIO.Players.PlayerAi playerAi;

		private CALRALIO.Players.Player player;

		//public
		
		protected override void AwakeInherit () {
			
			//биндинг основной логики
			humanoidAi = new BotAI (this);

			//main model animator:

			mainModelAnimator = new MainModelAnimator (stickAnimator, mainModel, this);

			// Each BotController adds its own move, weapon and jump-mode components when it wakes.
			this.gameObject.AddComponent<BotMove> ();
			this.gameObject.AddComponent<BotWeapon> ();
			this.gameObject.AddComponent<BotJumpMode> ();
		}
		
		protected override void StartInherit () {
			
		}

		protected override void ActivateInherit (Vector3 position) {

			//устанавливаем ранг:

			if (nguiBotWorldInfoController != null) {

				nguiBotWorldInfoController.SetRank (GetRank (), GetRankColor ());
			}

			mainModelAnimator.NormalizePoseAfterDie();

			//Показываем имя

			if (GetMeshRenderer ().enabled && nguiBotWorldInfoController != null) {
				
				nguiBotWorldInfoController.Activate();
			}

			//устанавливаем параметры в зависимости от дифекульти:
			
			int health = 100;
			// These defaults hold for every type not named in the switch; shield and strength
			// change only through tournament stats.
			float shield = 0.5f;
			float strength = 1.5f;
			
			//устанавливаем начальные параметры:
			switch (GetGameObjectType ()) {

			case GameObjectType.PLAYER:
				health = 160;
				break;

			case GameObjectType.GENERAL:
				health = 140;
				break;

			case GameObjectType.SOLDER:
				health = 120;
				break;
			}

			// Example: a PLAYER-type bot on team 1 in a battle scene outside a tournament gets 160
			// + 240 = 400 health on VeryEasy, 280 on Easy and 160 on any other difficulty.
			if (GetGameObjectType () == GameObjectType.PLAYER && SceneLoaderObject.GetInstance ().IfBattleScene ()) {

				//если играем турниры, то занчения влияют на начальные значения:
				if (SceneLoaderObject.GetInstance ().loadBattleSceneFromTurnament) {
											
					// The team's achievement stats are added on top of the type base, so they
					// stack with the difficulty bonus below.
					CALRALIO.Achivments.AchievementsSettings.AchievementStats achievementStats = ObjectReferences.humanoidManager.GetPlayerAchievementStats (GetTeam ());
					
					health += achievementStats.health;
					shield += achievementStats.shield;
					strength += achievementStats.strength;
				}

				//если враг:
									
				if (GetTeam() == 1) {
					
					PrefsKeys.Difficult difficultSettings = ObjectReferences.difficultSettings.GetCurrentDifficultySettings ();										
											
					switch (difficultSettings) {
					case PrefsKeys.Difficult.VeryEasy:
						health += 240;
						break;
						
					case PrefsKeys.Difficult.Easy:
						health += 120;
						break;
					}
				}
			}

			// Applied once per activation, after every modifier has been added.
			SetHealth (health).SetShild (shield).SetStrength (strength);

			// player and playerAi are set through SetPlayer and SetPlayerAi, and the bool check
			// skips them when they are not set.
			if (player) {
				player.Activate ();
			}

			if (playerAi) {
				playerAi.Activate ();
			}
		}

		protected override void DeactivateInherit () {

			//уничтожаем healGlow, если он был наложен, ат.к если рестартим, не проигрывается анимация и не вызывается событие уничтожения
			ListenerHealGlowFinalSpriteReachedAction (null);

			if (player) {
				player.Deactivate ();
			}
			
			if (playerAi) {
				playerAi.Deactivate ();
			}
		}

		protected override void UpdateInherit () {

			if (IfDead ()) {

				mainModelAnimator.IfActive ();
				
				return;
			}
			
			// While the main model animator reports itself active or a jump is in progress, the AI
			// is not updated that frame.
			if (mainModelAnimator.IfActive() || GetBotJumpMode().IfJumpModeActive()){
				return;
			}

			// Any tutorial task other than NONE freezes the AI, and only TutorialTask(NONE) lets
			// it run again.
			if (tutorialTasks != TutorialTasks.NONE) {

				return;
			}

			if (!IfConfusion()) {
				
				humanoidAi.UpdateAi();
			}
		}

		protected override void FixedUpdateInherit () {
			
			//обновляем позицию:
			mainModelAnimator.UpdateState ();

			//HealGlow
			if (healWindSimpleSpellController != null) {

				healWindSimpleSpellController.SetSpriteContainerRotation (ObjectReferences.cameraController.GetTransform().rotation);
			}
		}

		protected override void PauseInherit ()
		{
			// Pause has to come before Resume, because the saved speed starts at zero and a Resume
			// with no earlier Pause would stop the stick animator.
			stickAnimatorSpeedBeforePause = stickAnimator.speed;
			stickAnimator.speed = 0;
			
			mainModelAnimator.Pause();

			if (player) {
				player.Pause ();
			}
			
			if (playerAi) {
				playerAi.Pause ();
			}

			// Needs a BotRunModeController on the same GameObject.
			GetBotRunModeController().Pause();
		}

		protected override void ResumeInherit ()
		{
			stickAnimator.speed = stickAnimatorSpeedBeforePause;
			
			mainModelAnimator.Resume();

			if (player) {
				player.Resume ();
			}
			
			if (playerAi) {
				playerAi.Resume ();
			}

			GetBotRunModeController().Resume();
		}

		protected override void AddHealthInherit (int value) {
			
		}

		protected override void ReduceHealthInherit (int value) {
			
		}

		protected override void DeathActionInherit () {

			//Basic Animation
			mainModelAnimator.DieAction();
			
			//Audio
			GameEngineBase.GetInstance ().GetManager<ManagerMusic> ().PlayAudioClip (GetGameObject (), ManagerMusicSettings.MusicType.bot_death, false, 0.7f);
			
			//如果死亡，停下
			if (GetNavMeshAgent().enabled) {
				// Stop is called only while the agent is enabled, because Unity does not accept it
				// on a disabled agent.
				GetNavMeshAgent().Stop();
			}
			
			if (player) {
				player.DeathAction ();
			}
			
			if (playerAi) {
				playerAi.DeathAction ();
			}

			//destroy heal glow
			ListenerHealGlowFinalSpriteReachedAction (null);
		}

		protected override void CreateSpellInherit (SpellType spellType) {
			
			switch (spellType) {
				
				// While a glow exists, the null check makes a repeat HEAL_WIND do nothing, so the
				// glow neither restarts nor stacks; a new one can be made only after the listener
				// clears the field.
				case SpellType.HEAL_WIND:
				
				//glow
				if (healWindSimpleSpellController == null) {

					healWindSimpleSpellController = ObjectReferences.spellsManager.GetSimpleSpellController();

					healWindSimpleSpellController.Activate();

					healWindSimpleSpellController.SetParent (GetTransform ());
					healWindSimpleSpellController.SetSpellAnimationParameters (SpellAnimationType.HEAL_GROUND_EXPLOSION_1, 0, 21);//неявное завершение 
				
					// Rotation is set at once so the first frame faces the camera, and
					// FixedUpdateInherit keeps it lined up after that.
					healWindSimpleSpellController.SetSpriteContainerRotation (ObjectReferences.cameraController.GetTransform().rotation);

					healWindSimpleSpellController.SetLocalPosition (new Vector3 (0, 1.3f, 0));
					healWindSimpleSpellController.SetLocalScale (new Vector3 (1.4f, 1.4f, 1.4f));

					healWindSimpleSpellController.SetChangeDelay (0.03f);
					healWindSimpleSpellController.SetSpriteLayer ("SpellsAndBullets");
				
					healWindSimpleSpellController.OnFinalSpriteReachedAction += ListenerHealGlowFinalSpriteReachedAction;
				}
				
				break;
			}
		}

		public void EnableMeshRender() {
			
			//включаем
			GetMeshRenderer().enabled = true;
			
			if (nguiBotWorldInfoController != null) {
				
				nguiBotWorldInfoController.Activate();
			}
		}

		//отдельная функция для воздействия сторонних сил
		public void ExplosionAction (Vector3 forceVector, float force) {

			// Explosions are ignored during jump mode, so no roll starts mid-jump.
			if (GetBotJumpMode ().IfJumpModeActive ()) {

				return;
			}

			mainModelAnimator.ExplosionRollAction (forceVector);
		}

		/// <summary>
		/// Listeners the heal glow final sprite reached action.
		/// Modify effect when complies animation playing
		/// </summary>
		/// <param name="script">Script.</param>
		private void ListenerHealGlowFinalSpriteReachedAction(SimpleSpellController script) {

			// Called with null from death and deactivation as well as from the glow's event. The
			// parameter is not read, so the cached field alone decides what is released, and a
			// second call does nothing.
			if (healWindSimpleSpellController != null) {
				healWindSimpleSpellController.Deactivate ();
				healWindSimpleSpellController = null;
			}
		}

		//доступно с версии 0.2.5

		/// <summary>
		/// Tutorials the task.
		/// </summary>
		/// <param name="task">Task.</param>
		public void TutorialTask (TutorialTasks task) {
			tutorialTasks = task;
		}

		public BotController SetRank(string rank, Color rankColor) {
			this.rank = rank;
			this.rankColor = rankColor;
			return this;
		}
		
		public BotController SetPlayer(CALRALIO.Players.Player value) {
			player = value;
			return this;
		}
		
		public BotController SetPlayerAi(CALRALIO.Players.PlayerAi value) {
			playerAi = value;
			return this;
		}

		public CALRALIO.Players.PlayerAi GetPlayerAi() {
			return playerAi;
		}
		
		public CALRALIO.Players.Player GetPlayer() {
			return player;
		}

		public string GetRank() {
			return rank;
		}

		public Color GetRankColor() {
			return rankColor;
		}

		public BotRunModeController GetBotRunModeController() {
			// Cached after the first non-null result, so GetComponent runs again only while the
			// component is missing.
			return hashBotRunModeController ?? (hashBotRunModeController = this.GetComponent<BotRunModeController>());
		}

		public SkinnedMeshRenderer GetMeshRenderer() {
			// Expects mainModel to have a child named sticky:MainModel with a SkinnedMeshRenderer,
			// and ActivateInherit reads its enabled flag before showing the world info.
			return hashMeshRenderer ?? (hashMeshRenderer = mainModel.FindChildByName ("sticky:MainModel").GetComponent<SkinnedMeshRenderer>());
		}
	}
}
