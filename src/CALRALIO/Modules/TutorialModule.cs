/*
 * Runs a scripted spell demonstration on a small staged battle. Activate saves the camera pose and
 * moves the camera to a fixed spot, spawns four soldiers at half health, hides the normal HUD
 * anchors and subscribes to hand, spell card, back button, fade and shot-button events.
 * FixedUpdate drives a small state machine held in `task`, using taskTimer for delays, while
 * HandMoveToFinished, ListenerSpellClickEvent and ListenerShotButtonClickAction move it between
 * states. With autoShow the hand clicks the card and casts by itself; otherwise the hand only
 * animates and the player clicks the card and taps the field. The back button starts a screen fade
 * whose completion calls Deactivate, which unsubscribes, restores the HUD and camera, and
 * reactivates the game module.
 */
using System.Collections.Generic;
using UnityEngine;
using CALRALIO.Bot;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.MainMenuScene;
using CALRALIO.Ngui;
using CALRALIO.Types;
using CALRALIO.Types.BulletTypes;
using CALRALIO.Types.SpellTypes;
using CALRALIO.MoveToPoints;

namespace CALRALIO.Modules
{
	public class TutorialModule : MonoBehaviour 
	{
		
		/// <summary>
		/// Move-to point given to every soldier spawned by CreateSolder.
		/// </summary>
		[SerializeField] private MoveToPoint point;
		/// <summary>
		/// Soldiers spawned by Activate, in creation order: indexes 0 and 1 are team 1, indexes 2
		/// and 3 are team 2. SpellDemonstrationActivate and the mass-spell sounds pick soldiers by
		/// index, so that order matters.
		/// </summary>
		private List<HumanoidController> humadoidList;
		
		private Task task;
		/// <summary>
		/// States of the demonstration. The _SHOW states are used when autoShow is false: the hand
		/// only plays a click animation and the player must act.
		/// </summary>
		private enum Task
		{
			NONE,
			WAIT_BEFORE_START,
			HAND_MOVE_TO_CART,
			HAND_CARD_CLICK,
			HAND_MOVE_TO_HUMANOID,
			HAND_CAST_SPELL_CLICK,
			HAND_MOVE_TO_DEFAULT,
			
			HAND_CARD_CLICK_SHOW,
			HAND_MOVE_TO_HUMANOID_SHOW,
			BACK_BUTTON_ATTRACT_ATTENTION
		}
			
		/// <summary>
		/// Gates FixedUpdate; set by Activate and cleared first thing in Deactivate.
		/// </summary>
		private bool isActive;
		private NguiSpellInfoController spellController;
		private NguiHandController handController;
		private HumanoidController selectedHumanoidController;
		private CALRALIO_Timer taskTimer;
		private int handMoveSpeed;
		/// <summary>
		/// Seconds between repeated back-button attention pulses.
		/// </summary>
		private float backButtonAttractAttentionDelay;
		/// <summary>
		/// Lets FixedUpdate enable the spell card on the first fixed step after Activate instead of
		/// inside Activate itself.
		/// </summary>
		private bool justActivated;
		
		private bool autoShow;
		
		/// <summary>
		/// Camera local pose saved by Activate and restored by Deactivate.
		/// </summary>
		private Vector3 prevCamPosition;
		private Quaternion prevCamRotation;
		
		/// <summary>
		/// Registers in ObjectReferences so other code can reach this module; the values set here
		/// hold for every later activation.
		/// </summary>
		private void Awake()
		{
			ObjectReferences.tutorialModule = this;
			isActive = false;
			handMoveSpeed = 600;
			backButtonAttractAttentionDelay = 2.5f;
		}
		
		/// <summary>
		/// Expected once per Deactivate: a second call before Deactivate subscribes every handler
		/// again and overwrites the saved camera pose.
		/// </summary>
		public void Activate(NguiSpellInfoController spell)
		{
			ObjectReferences.bottomLeftAnchor.GetDamageInfoPanel().DeactivateAll();
			ObjectReferences.humanoidManager.HideBotWorldInfoInfo();
			ObjectReferences.nguiCameraController.GetCameraScreenFaderLevel2().DeactivateSceneFade(3);
			
			
			autoShow = false;
			task = Task.NONE;
			
			// Saved before the camera is moved below, so Deactivate can put it back.
			prevCamPosition = ObjectReferences.cameraController.GetTransform().localPosition;
			prevCamRotation = ObjectReferences.cameraController.GetTransform().localRotation;
			
			ObjectReferences.cameraController.GetTransform().localPosition = new Vector3(38.5f, 11.2f, -122.6f);
			ObjectReferences.cameraController.GetTransform().localRotation = Quaternion.Euler(new Vector3(51, 90, 0));
			
			// A fresh list each run; the soldiers of the previous run were deactivated by
			// Deactivate.
			humadoidList = new List<HumanoidController>();
			isActive = true;
			justActivated = true;
			
			// Team 1 stands at z -119.99 facing 180 degrees and team 2 at z -124 facing 0, so the
			// two pairs face each other across the staged field.
			CreateSolder(1, new Vector3(45.1f, 5.6f, -119.99f), new Vector3(0, -180, 0));
			CreateSolder(1, new Vector3(42f, 5.6f, -119.99f), new Vector3(0, -180, 0));
			
			CreateSolder(2, new Vector3(45.1f, 5.6f, -124f), new Vector3(0, 0, 0));
			CreateSolder(2, new Vector3(42f, 5.6f, -124f), new Vector3(0, 0, 0));
			
			
			ObjectReferences.bottomLeftAnchor.GetPanelTutorial().Activate(spell);
			ObjectReferences.bottomLeftAnchor.GetPanelTutorialButtons().Activate(spell);
			// Back button -> screen fade -> ListenerCameraFadeActivated -> Deactivate.
			ObjectReferences.bottomLeftAnchor.GetPanelTutorialButtons().OnBackButtonClick += ListanerBackButtonClick;
			
			// One-second pause; once it elapses, the WAIT_BEFORE_START state in FixedUpdate sends
			// the hand to the card.
			taskTimer = new CALRALIO_Timer().Wait(1);
			task = Task.WAIT_BEFORE_START;
			
			spellController = ObjectReferences.bottomLeftAnchor.GetPanelTutorial().GetSpellController();
			handController = ObjectReferences.bottomLeftAnchor.GetPanelTutorial().GetNguiHandController();
			// Each time the hand arrives, HandMoveToFinished advances the state.
			handController.OnMoveToFinished += HandMoveToFinished;
			
			spellController.SetSpellType(spell.GetSpellType());
			spellController.TaskTutorial();
			
			//Disable panels
			ObjectReferences.topAnchor.Deactivate();
			ObjectReferences.topLeftAnchor.Deactivate();
			ObjectReferences.topRightAnchor.Deactivate();
			// Hides only three child panels, leaving this anchor and its camera listener panel
			// active.
			ObjectReferences.bottomRightAnchor.DeactivatePanelsExcept(); //unter
			ObjectReferences.centerAnchor.Deactivate();
			ObjectReferences.bottomAnchor.Deactivate(); //unten
			
			ObjectReferences.nguiCameraController.GetCameraScreenFaderLevel2().OnCameraFadeActivateCompleted += ListenerCameraFadeActivated;
			
			spellController.OnClickAction += ListenerSpellClickEvent;
			ObjectReferences.cameraController.EnableTutorialMode();
			// Taps on the battlefield reach ListenerShotButtonClickAction through this event.
			ObjectReferences.cameraController.OnShotButtonClickAction += ListenerShotButtonClickAction;
		}
		
		/// <summary>
		/// Undoes Activate: each handler Activate subscribed is removed, the hidden anchors are
		/// shown again, and the saved camera pose is restored. Called when the back-button fade
		/// completes.
		/// </summary>
		public void Deactivate()
		{
			isActive = false;
			
			ObjectReferences.cameraController.OnShotButtonClickAction -= ListenerShotButtonClickAction;
			foreach (HumanoidController humanoid in humadoidList) 
				humanoid.Deactivate();
			
			ObjectReferences.bottomLeftAnchor.GetDamageInfoPanel().DeactivateAll();
			
			handController.OnMoveToFinished -= HandMoveToFinished;
			ObjectReferences.bottomLeftAnchor.GetPanelTutorialButtons().OnBackButtonClick -= ListanerBackButtonClick;
			spellController.OnClickAction -= ListenerSpellClickEvent;
			
			ObjectReferences.cameraController.DisableTutorialMode();
			
			ObjectReferences.nguiCameraController.GetCameraScreenFaderLevel2().OnCameraFadeActivateCompleted -= ListenerCameraFadeActivated;
			
			
			ObjectReferences.bottomLeftAnchor.GetPanelTutorial().Deactivate();
			ObjectReferences.bottomLeftAnchor.GetPanelTutorialButtons().Deactivate();
			
			//Enable panels
			ObjectReferences.topAnchor.Activate();
			ObjectReferences.topLeftAnchor.Activate();
			ObjectReferences.topRightAnchor.Activate();
			ObjectReferences.bottomRightAnchor.ActivatePanelsExcept(); //unter
			ObjectReferences.centerAnchor.Activate();
			ObjectReferences.bottomAnchor.Activate(); //unten
			
			
			handController.SetToDefault();
			
			ObjectReferences.humanoidManager.ShowBotWorldInfoInfo();
			
			ObjectReferences.cameraController.GetTransform().localPosition = prevCamPosition;
			ObjectReferences.cameraController.GetTransform().localRotation = prevCamRotation;
			
			// Hands control back to the game module; in tutorial mode the game is also told this
			// step has finished.
			ObjectReferences.gameModule.Activate(true);
			
			if(ObjectReferences.gameModule.IfTutorialMode())
				ObjectReferences.gameModule.TutorialStep(GameModule.TutorialSteps.TUTORIAL_MODULE_DEACTIVATE);
		}
		
		/// <summary>
		/// On each fixed step while active, keeps every soldier at 150 health or more, then
		/// advances the current state.
		/// </summary>
		private void FixedUpdate()
		{
			if(!isActive) return;
			
			if(justActivated)
			{
				justActivated = false;
				spellController.Enable();
			}
			
			
			for ( int i = 0; i < humadoidList.Count; i++ )
			{
				HumanoidController humanoid = humadoidList[i];
				// Example: a soldier hit down to 120 gets 30 back and returns to 150; healing
				// above 150 is left alone.
				if(humanoid.GetHealth() < 150) 
				{
					humanoid.AddHealth(150 - humanoid.GetHealth());
				}
			}
			
			switch (task)
			{
				// The hand's arrival at the card is handled by HandMoveToFinished, not here.
				case Task.WAIT_BEFORE_START:
					if(taskTimer.IfReady()) 
					{
						handController.TaskMoveToCard(handMoveSpeed);
						task = Task.HAND_MOVE_TO_CART;
					}
					break;
				// Reached only with autoShow, once the hand has pressed the card for one second.
				case Task.HAND_CARD_CLICK:
					if(taskTimer.IfReady()) 
					{
						handController.DeactivateClickState();
						SpellDemonstrationActivate();
					}
					break;
				// While in this state, the back button gets an attention pulse every
				// backButtonAttractAttentionDelay seconds.
				case Task.BACK_BUTTON_ATTRACT_ATTENTION:
					if(taskTimer.IfReady()) 
					{
						taskTimer.Wait(backButtonAttractAttentionDelay);
						ObjectReferences.bottomLeftAnchor.GetPanelTutorialButtons().BackButtonAttractAttention();
					}
					break;
				// The target point is recomputed every step, 40 units below the soldier's screen
				// point and flattened to z 0 for the UI plane.
				case Task.HAND_MOVE_TO_HUMANOID:
				case Task.HAND_CAST_SPELL_CLICK:
				case Task.HAND_MOVE_TO_HUMANOID_SHOW:
					Vector3 selectedHumanoidScreenPoint = CALRALIO_Helper.NguiWorldToScreenPoint(handController.GetGameObject(),
						selectedHumanoidController.GetPosition()).ModifyAddValues(y: -40).ModifyReplaceValues(z: 0);
					
					if(task == Task.HAND_MOVE_TO_HUMANOID || task == Task.HAND_MOVE_TO_HUMANOID_SHOW)
					{
						// Within 10 units the hand starts clicking: with autoShow a one-second
						// press, otherwise only an animation while the player taps. The break
						// skips this step's move call.
						if(handController.GetLocalPosition().IfCloserToTargetThan(selectedHumanoidScreenPoint, 10))
						{
							if(autoShow) 
							{
								taskTimer.Wait(1);
								handController.ActivateClickState();
								task = Task.HAND_CAST_SPELL_CLICK;
							}
							else 
							{
								task = Task.HAND_CAST_SPELL_CLICK;
								handController.ActivateClickAnimation();
							}
							break; 
						}
					}
					
					// Also runs in HAND_CAST_SPELL_CLICK, so the hand stays on the soldier while
					// clicking.
					handController.GetMoveTo3D().MoveToStart(selectedHumanoidScreenPoint, handMoveSpeed, true, false);					
					
					// After the one-second press, the hand returns, the card is prepared and a
					// fire bullet is dropped straight down from 5 units above the soldier onto a
					// point 0.2 above it. The hand's arrival then loops back through
					// HandMoveToFinished.
					if(task == Task.HAND_CAST_SPELL_CLICK && autoShow)
					{
						if(taskTimer.IfReady())
						{
							handController.DeactivateClickState();
							task = Task.HAND_MOVE_TO_DEFAULT;
							handController.TaskMoveToDefault(handMoveSpeed);
							
							spellController.PrepareSpell();
							
							HumanoidController h = selectedHumanoidController;
							Vector3 humanoidPosition = h.GetPosition().ModifyAddValues(y: 0.2f);
							Vector3 spawnPoint = humanoidPosition.ModifyAddValues(y: 5);
							
							ObjectReferences.bulletsManager.CreateFallBullet(null, h.GetTeam(), BulletType.FALL_FIRE_BULLET, spawnPoint, humanoidPosition,
							                                                 (humanoidPosition - spawnPoint).normalized, 1);
						}
					}
					break;
			}
			
		}
		
		/// <summary>
		/// Health is set to 300 and then reduced by 150, starting each soldier at the same 150 that
		/// FixedUpdate keeps as a floor.
		/// </summary>
		private void CreateSolder(int team, Vector3 position, Vector3 rotation)
		{
			var newSolder = ObjectReferences.humanoidManager.CreateSolder(team);
			newSolder.Activate( position );
			newSolder.GetTransform().rotation = Quaternion.Euler(rotation);
			newSolder.SetCurrentMoveToPoint(point);
			newSolder.SetHealth(300);
			newSolder.Damage(150);
			
			humadoidList.Add(newSolder);
		}
		
		/// <summary>
		/// Chooses the target and next state from the spell type: damage spells aim at the last
		/// soldier (team 2), heal spells at the first (team 1). The task changes only from
		/// HAND_CARD_CLICK_SHOW or HAND_MOVE_TO_CART. Mass spells need no target, so the hand goes
		/// home and the card is prepared. Spell types not listed change nothing.
		/// </summary>
		private void SpellDemonstrationActivate()
		{
			switch(spellController.GetSpellType())
			{	case SpellType.FORCE_MASS_PULL:
				case SpellType.LIGHTNING_ELECTRIC:
				case SpellType.FALL_FIRE_BULLET:
					if(task == Task.HAND_CARD_CLICK_SHOW || task == Task.HAND_MOVE_TO_CART) 
					{
						if(autoShow) 
							task = Task.HAND_MOVE_TO_HUMANOID;
						else
							task = Task.HAND_MOVE_TO_HUMANOID_SHOW;
					}
					selectedHumanoidController = humadoidList[humadoidList.Count - 1];
					break;
				
				case SpellType.LIGHTNING_HEAL:
				case SpellType.FALL_HEAL_BULLET:
					if(task == Task.HAND_CARD_CLICK_SHOW || task == Task.HAND_MOVE_TO_CART) 
					{
						if(autoShow) 
							task = Task.HAND_MOVE_TO_HUMANOID;
						else
							task = Task.HAND_MOVE_TO_HUMANOID_SHOW;
					}
					selectedHumanoidController = humadoidList[0];
					break;
					
				case SpellType.MASS_HEAL:
				case SpellType.MASS_POISON:
				case SpellType.MASS_SPEED_REDUCE:
				case SpellType.MASS_SPEED_INCREASE:
				case SpellType.MASS_SHILD_INCREASE:
					if(autoShow) 
						task = Task.HAND_MOVE_TO_DEFAULT;
					else
						task = Task.BACK_BUTTON_ATTRACT_ATTENTION;
					
					handController.TaskMoveToDefault(handMoveSpeed);
					spellController.PrepareSpell();
					break;
			}
		}
		
		/// <summary>
		/// Arrival at the card either simulates the click and starts a one-second press (autoShow)
		/// or plays the click animation and waits. Arrival home restarts the loop after two
		/// seconds.
		/// </summary>
		private void HandMoveToFinished()
		{
			switch(task)
			{
				case Task.HAND_MOVE_TO_CART:
					if(autoShow) 
					{
						task = Task.HAND_CARD_CLICK;
						spellController.ClickSimulation();
						spellController.Enable();
					
						handController.ActivateClickState();
						taskTimer.Wait(1f);
					}
					else 
					{
						task = Task.HAND_CARD_CLICK_SHOW;
						handController.ActivateClickAnimation();
					}
					break;
				
				case Task.HAND_MOVE_TO_DEFAULT:
					task = Task.WAIT_BEFORE_START;
					taskTimer.Wait(2);
					break;
			}
		}
		
		/// <summary>
		/// Only starts the fade; Deactivate runs when the fade reports completion.
		/// </summary>
		private void ListanerBackButtonClick()
		{
			ObjectReferences.nguiCameraController.GetCameraScreenFaderLevel2().ActivateSceneFade(0.99f, 3);
		}
		
		private void ListenerCameraFadeActivated(CameraScreenFader script) 
		{
			Deactivate();
		}
		
		/// <summary>
		/// Mass spells act at once on team 1, with their sound played at the first soldier, and the
		/// card is prepared without glow. Every other spell turns the glow on, which makes
		/// ListenerShotButtonClickAction accept the next battlefield tap. Both paths then run
		/// SpellDemonstrationActivate.
		/// </summary>
		private void ListenerSpellClickEvent(NguiSpellInfoController script)
		{
			if(task == Task.HAND_CARD_CLICK_SHOW || task == Task.HAND_MOVE_TO_CART) 
			{
				handController.DeactivateClickState();
			}
			
			bool autoActivate = false;
			int team = 1;
			if(script.GetSpellType() == SpellType.MASS_HEAL)
			{
				ObjectReferences.spellsManager.CreateeMassHeal(team, true);
				
				GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(humadoidList[0].GetGameObject(), ManagerMusicSettings.MusicType.Spell_Mass_Heal, false, 0.45f);
				
				script.PrepareSpell();
				spellController.PrepareSpell();
			}  
			else if(script.GetSpellType() == SpellType.MASS_SPEED_INCREASE)
			{
				ObjectReferences.spellsManager.CreateeMassSpeedIncrease(team, 5);
				
				GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(humadoidList[0].GetGameObject(), ManagerMusicSettings.MusicType.Spell_buff, false, 0.6f);
				
				script.PrepareSpell();
				spellController.PrepareSpell();
			}  
			else if(script.GetSpellType() == SpellType.MASS_SHILD_INCREASE)
			{
				ObjectReferences.spellsManager.CreateeMassShieldIncrease(team, 5);
				
				GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(humadoidList[0].GetGameObject(), ManagerMusicSettings.MusicType.Spell_buff, false, 0.6f);
				
				script.PrepareSpell();
				spellController.PrepareSpell();
			}  
			else if(script.GetSpellType() == SpellType.MASS_SPEED_REDUCE)
			{
				ObjectReferences.spellsManager.CreateeMassSpeedReduce(team, 5);
				
				GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(humadoidList[0].GetGameObject(), ManagerMusicSettings.MusicType.Spell_debuff, false, 0.3f);
				
				script.PrepareSpell();
				spellController.PrepareSpell();
			}  
			else if(script.GetSpellType() == SpellType.MASS_POISON)
			{
				ObjectReferences.spellsManager.CreateeMassPoison(team, 5);
				
				GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(humadoidList[0].GetGameObject(), ManagerMusicSettings.MusicType.Spell_debuff, false, 0.3f);
				
				script.PrepareSpell();
				spellController.PrepareSpell();
			}
			
			else
				autoActivate = true;
			
			
			// The glow is the only gate checked by ListenerShotButtonClickAction.
			if(autoActivate)
			{
				spellController.ActivateGlow();
				SpellDemonstrationActivate();
			}
			else
			{
				spellController.DeactivateGlow();
				SpellDemonstrationActivate();
			}
		}
		
		/// <summary>
		/// Turns a tap into the glowing spell at the ground point hit by the tap. If no ground
		/// point or lightning target is found, nothing changes and the glow stays on, so the player
		/// can tap again.
		/// </summary>
		private void ListenerShotButtonClickAction(Vector2 screenPoint)
		{
			if(!spellController.IfGlowActivated()) 
			{
				return;
			}
			
			SpellType type = spellController.GetSpellType();
			bool canPrepare = false;
			
			bool isFallBullet = type == SpellType.FALL_FIRE_BULLET || type == SpellType.FALL_ICE_BULLET || type == SpellType.FALL_POISON_BULLET || type == SpellType.FALL_HEAL_BULLET;
			
			if(isFallBullet)
			{
				// Starting value only; the switch sets the matching type for each of the four
				// fall-bullet spells.
				BulletType fallBulletType = BulletType.FALL_FIRE_BULLET;
				switch(type)
				{
					case SpellType.FALL_FIRE_BULLET:
						fallBulletType = BulletType.FALL_FIRE_BULLET;
						break;
					case SpellType.FALL_ICE_BULLET:
						fallBulletType = BulletType.FALL_ICE_BULLET;
						break;
					case SpellType.FALL_POISON_BULLET:
						fallBulletType = BulletType.FALL_POISON_BULLET;
						break;
					case SpellType.FALL_HEAL_BULLET:
						fallBulletType = BulletType.FALL_HEAL_BULLET;
						break;
				}
				
				Vector3 groundScreenPoint;
				if(CALRALIO_Helper.CameraGetWorldPoint(out groundScreenPoint, screenPoint, 8, 50))
				{
					canPrepare = true;
					Vector3 groundScreenPointModified = groundScreenPoint.ModifyAddValues(y: 0.2f);
					// The bullet starts 5 units above the hit point and flies straight down onto
					// it.
					Vector3 spawnPoint = groundScreenPointModified.ModifyAddValues(y: 5);
					ObjectReferences.bulletsManager.CreateFallBullet(null, 1, fallBulletType, spawnPoint, groundScreenPointModified,
					                                                 (groundScreenPointModified - spawnPoint).normalized, 1);
				}
			}
			
			else if(type == SpellType.FORCE_MASS_PUSH)
			{
				Vector3 groundScreenPoint;
				if(CALRALIO_Helper.CameraGetWorldPoint(out groundScreenPoint, screenPoint, 8, 50))
				{
					canPrepare = true;
					ObjectReferences.spellsManager.CreateeMassPush(groundScreenPoint);
				}
			}
			
			else if(type == SpellType.FORCE_MASS_PULL)
			{
				Vector3 groundScreenPoint;
				if(CALRALIO_Helper.CameraGetWorldPoint(out groundScreenPoint, screenPoint, 8, 50))
				{
					canPrepare = true;
					ObjectReferences.spellsManager.CreateeMassPull(groundScreenPoint, 1, true);
				}
			}
			
			else if(type == SpellType.LIGHTNING_ELECTRIC)
			{
				if(CreateLightningSpell(screenPoint, false))
				{
					canPrepare = true;
				}
			}
			
			else if(type == SpellType.LIGHTNING_HEAL)
			{
				if(CreateLightningSpell(screenPoint, true))
				{
					canPrepare = true;
				}
			}
			
			
			
			// After a cast, the glow is turned off so further taps are ignored. In game tutorial
			// mode the hand moves to 20 right and 60 below the back button; otherwise it goes
			// home. The first attention pulse comes after one second.
			if(canPrepare)
			{
				spellController.PrepareSpell();
				spellController.DeactivateGlow();
				
				if(ObjectReferences.gameModule.IfTutorialMode())
				{
					handController.GetMoveTo3D().MoveToStart(ObjectReferences.bottomLeftAnchor.GetPanelTutorialButtons().backButton.transform.localPosition.ModifyAddValues(x: 20, y: -60),
					                                         handMoveSpeed, true, false);
				}
				else
				{
					handController.DeactivateClickState();
					handController.TaskMoveToDefault(handMoveSpeed);
				}
				task = Task.BACK_BUTTON_ATTRACT_ATTENTION;
				
				
				taskTimer.Wait(1);
			}
		}
		
		/// <summary>
		/// Finds the nearest active humanoid to the tapped ground point, within squared distance
		/// 160, among all active humanoids, not only the spawned four. Heal picks team 1 and damage
		/// picks any other team. Returns false if no ground point or no candidate is found.
		/// </summary>
		private bool CreateLightningSpell(Vector2 screenPoint, bool isHeal)
		{
			int team = 1;
			Vector3 groundWorldPoint;
			if(CALRALIO_Helper.CameraGetWorldPoint(out groundWorldPoint, screenPoint, 8, 50))
			{
				HumanoidController selectedEnemy = null;
				// Starts above the 160 cutoff, so the first candidate in range is always taken.
				float minDistance = 3000;
				List<HumanoidController> humadoidList = ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();
				for( int i = humadoidList.Count - 1; i > -1; i--)
				{
					HumanoidController h = humadoidList[i];
					
					// && binds tighter than ||: heal skips anyone not on team 1, and damage skips
					// team 1.
					if(isHeal && h.GetTeam() != team || !isHeal && h.GetTeam() == team) 
						continue;
					
					// Squared distance: a humanoid 10 units away gives 100 and is accepted; one 13
					// away gives 169 and is skipped.
					float distance = (h.GetPosition() - groundWorldPoint).sqrMagnitude; 
					if(distance < 160)
					{
						if(distance < minDistance || selectedEnemy == null)
						{
							selectedEnemy = h;
							minDistance = distance;
						}
					}
				}
				
				if(selectedEnemy != null)
				{
					ObjectReferences.spellsManager.CreateSpellLightning(groundWorldPoint, selectedEnemy, isHeal, team, true);
					return true;
				}
			}
			return false;
		}
	}
}
