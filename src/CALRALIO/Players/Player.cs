/*
 * Turns the player's clicks into spells for the humanoid set through SetHumanoidController. A
 * spell-panel click either casts a mass spell at once for that humanoid's team or selects a
 * targeted spell and makes it glow. A later shot-button click converts the screen point to a world
 * point and casts the selected spell there. isActive gates spell clicks, iaPause gates both
 * listeners, and DeathAction clears the selection and disables the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.MainMenuScene;
using CALRALIO.Humanoid;
using CALRALIO.Ngui;
using CALRALIO.Types;
using CALRALIO.Types.SpellTypes;
using CALRALIO.Types.BulletTypes;

namespace CALRALIO.Players
{
	public class Player : MonoBehaviour
	{
		/*
		 * Variables:
		 */
		private NguiSpellInfoController selectedNguiSpellInfoController;
		private HumanoidController humanoidController;
		private bool isActive;
		/// <summary>
		/// Set by Pause and cleared by Resume; while set, both listeners return at once.
		/// </summary>
		private bool iaPause;

		public Player ()
		{

		}

		/*
		 * Unity callback:
		 */
		void Awake()
		{
			
		}

		// Use this for initialization
		void Start () 
		{
			// Both listeners read humanoidController, so SetHumanoidController must run before the
			// first click arrives.
			ObjectReferences.cameraController.OnShotButtonClickAction += ListenerShotButtonClickAction;
			ObjectReferences.bottomAnchor.GetPanelPlayerSpells().OnSpellClickEvent += ListenerSpellClickEvent;
		}

		/*
		 * Public methods:
		 */
		public void Activate ()
		{
			// Re-enables the panel spells that DeathAction disabled.
			ObjectReferences.bottomAnchor.GetPanelPlayerSpells().ActivateAllSpells();
			isActive = true;
		}

		public void Deactivate ()
		{
			isActive = false;
		}

		public void Pause ()
		{
			iaPause = true;
		}

		public void Resume ()
		{
			iaPause = false;
		}

		public void DeathAction ()
		{
			isActive = false;
			// Clearing the selection matters because ListenerShotButtonClickAction checks only the
			// selection and the pause flag, not isActive.
			ResetSelectedSpell ();

			ObjectReferences.bottomAnchor.GetPanelPlayerSpells().DeactivateAllSpells();
		}

		/**
		 * Listeners:
		 */
		private void ListenerSpellClickEvent (NguiSpellInfoController script)
		{
			// Clicks before Activate, after Deactivate or DeathAction, or while paused do nothing.
			if (isActive == false || iaPause == true) {
				return;
			}

			// Activate all spells:
			ObjectReferences.bottomAnchor.GetPanelPlayerSpells().ActivateAllSpells();

			// Deactivate previous selected:
			if (selectedNguiSpellInfoController != null) {
				// The old glow goes off before branching, so clicking the selected spell again
				// turns its glow off and the branch below clears the selection, toggling it.
				selectedNguiSpellInfoController.DeactivateGlow();
			}

			// Mass spells need no target: each casts immediately for the humanoid's team, plays
			// its sound at the humanoid, hands back through PrepareSpell and clears any selection.
			if (script.GetSpellType () == SpellType.MASS_HEAL) {
				ObjectReferences.spellsManager.CreateeMassHeal (humanoidController.GetTeam (), false);

				// Music:
				GameEngineBase.GetInstance ().GetManager<ManagerMusic> ().PlayAudioClip (humanoidController.GetGameObject (), ManagerMusicSettings.MusicType.Spell_Mass_Heal, false, 0.45f);

				// Prepare spell:
				script.PrepareSpell ();
				ResetSelectedSpell ();
			}
			else if (script.GetSpellType () == SpellType.MASS_SPEED_INCREASE) {
				ObjectReferences.spellsManager.CreateeMassSpeedIncrease (humanoidController.GetTeam ());

				// Music:
				GameEngineBase.GetInstance ().GetManager<ManagerMusic> ().PlayAudioClip (humanoidController.GetGameObject (), ManagerMusicSettings.MusicType.Spell_buff, false, 0.6f);

				// Prepare spell:
				script.PrepareSpell ();
				ResetSelectedSpell ();
			}
			else if (script.GetSpellType () == SpellType.MASS_SHILD_INCREASE) {
				ObjectReferences.spellsManager.CreateeMassShieldIncrease (humanoidController.GetTeam ());

				// Music:
				GameEngineBase.GetInstance ().GetManager<ManagerMusic> ().PlayAudioClip (humanoidController.GetGameObject (), ManagerMusicSettings.MusicType.Spell_buff, false, 0.6f);

				// Prepare spell:
				script.PrepareSpell ();
				ResetSelectedSpell ();
			}
			else if (script.GetSpellType () == SpellType.MASS_SPEED_REDUCE) {
				ObjectReferences.spellsManager.CreateeMassSpeedReduce (humanoidController.GetTeam ());

				// Music:
				GameEngineBase.GetInstance ().GetManager<ManagerMusic> ().PlayAudioClip (humanoidController.GetGameObject (), ManagerMusicSettings.MusicType.Spell_debuff, false, 0.3f);

				// Prepare spell:
				script.PrepareSpell ();
				ResetSelectedSpell ();
			}
			else if (script.GetSpellType () == SpellType.MASS_POISON) {
				ObjectReferences.spellsManager.CreateeMassPoison (humanoidController.GetTeam ());

				// Music:
				GameEngineBase.GetInstance ().GetManager<ManagerMusic> ().PlayAudioClip (humanoidController.GetGameObject (), ManagerMusicSettings.MusicType.Spell_debuff, false, 0.3f);

				// Prepare spell:
				script.PrepareSpell ();
				ResetSelectedSpell ();
			}
			else if (selectedNguiSpellInfoController == script) {
				selectedNguiSpellInfoController = null;
			}
			else {
				// Any other spell becomes the selection and waits for a shot click; in tutorial
				// mode this advances the SPELL_SELECT step.
				selectedNguiSpellInfoController = script;
				// Late notify:
				selectedNguiSpellInfoController.ActivateGlow ();

				// Check:
				if (ObjectReferences.gameModule.IfTutorialMode ()) {
					ObjectReferences.gameModule.TutorialStep (Modules.GameModule.TutorialSteps.SPELL_SELECT);
				}
			}
		}

		private void ListenerShotButtonClickAction (Vector2 screenPoint)
		{
			// Without a selected spell the shot click does nothing.
			if (selectedNguiSpellInfoController == null || iaPause == true) {
				return;
			}

			SpellType spellType = selectedNguiSpellInfoController.GetSpellType ();

			// Stays false when the screen point does not resolve to a world point or lightning
			// finds no target, so the selection survives and the player can click again.
			bool spellIsCreate = false;

			// Check if fall bullet:
			bool bIfFallBulletSpell = spellType == SpellType.FALL_FIRE_BULLET ||
				spellType == SpellType.FALL_ICE_BULLET ||
				spellType == SpellType.FALL_POISON_BULLET ||
				spellType == SpellType.FALL_HEAL_BULLET;
			if (bIfFallBulletSpell) {
				// Only a default; the switch below covers all four fall types admitted by the
				// check above.
				BulletType spellBulletType = BulletType.FALL_FIRE_BULLET;
				switch (spellType) {
					case SpellType.FALL_FIRE_BULLET:
						spellBulletType = BulletType.FALL_FIRE_BULLET;
						break;

					case SpellType.FALL_ICE_BULLET:
						spellBulletType = BulletType.FALL_ICE_BULLET;
						break;

					case SpellType.FALL_POISON_BULLET:
						spellBulletType = BulletType.FALL_POISON_BULLET;
						break;

					case SpellType.FALL_HEAL_BULLET:
						spellBulletType = BulletType.FALL_HEAL_BULLET;
						break;
				}

				// Calculate target position:
				Vector3 worldPoint; 
				// The source is built from the target with ModifyAddValues and the direction is
				// the normalized target minus source, so the bullet travels from that source to
				// the clicked point.
				if (CALRALIO_Helper.CameraGetWorldPoint (out worldPoint, screenPoint, 8, 50) == true) {
					spellIsCreate = true;
					// Fixing:
					Vector3 targetPosition = worldPoint.ModifyAddValues (0, 0.2f, 0);

					// Determining start position:
					Vector3 sourcePosition = targetPosition.ModifyAddValues (0, 5, 0);

					// Launch bullet:
					ObjectReferences.bulletsManager.CreateFallBullet (humanoidController, humanoidController.GetTeam (), spellBulletType, sourcePosition, targetPosition, (targetPosition - sourcePosition).normalized, 1f);
				}
			}
			else if (spellType == SpellType.FORCE_MASS_PUSH) {
				// Calculate target position:
				Vector3 worldPoint; 
				if (CALRALIO_Helper.CameraGetWorldPoint (out worldPoint, screenPoint, 8, 50) == true) {
					spellIsCreate = true;
					ObjectReferences.spellsManager.CreateeMassPush (worldPoint);
				}
			}
			else if (spellType == SpellType.FORCE_MASS_PULL) {
				// Calculate target position:
				Vector3 worldPoint; 
				if (CALRALIO_Helper.CameraGetWorldPoint (out worldPoint, screenPoint, 8, 50) == true) {
					spellIsCreate = true;
					// Pull takes the team and a false flag, while push above takes only the point.
					ObjectReferences.spellsManager.CreateeMassPull (worldPoint, humanoidController.GetTeam (), false);
				}
			}
			else if (spellType == SpellType.LIGHTNING_ELECTRIC) {
				// Lightning counts as cast only if a humanoid was in range.
				bool result = CreateLightningSpell (screenPoint, false);
				if (result == true) {
					spellIsCreate = true;
				}
			}
			else if (spellType == SpellType.LIGHTNING_HEAL) {
				bool result = CreateLightningSpell (screenPoint, true);
				if (result == true) {
					spellIsCreate = true;
				}
			}

			// Check spell create status:
			if (spellIsCreate == true) {
				// PrepareSpell runs before the reset, while the selection is still set.
				selectedNguiSpellInfoController.PrepareSpell ();

				ResetSelectedSpell ();
			}
		}

		/// <summary>
		/// Picks the humanoid nearest the clicked point, among same-team humanoids for heal and
		/// other-team humanoids otherwise, within squared distance 160, about 12.65 units. Example:
		/// enemies at squared distances 40 and 90 give the one at 40, while one at 200 is ignored.
		/// Returns false and casts nothing if the point does not resolve or nobody qualifies.
		/// </summary>
		private bool CreateLightningSpell (Vector2 screenPoint, bool isHeal)
		{
			// Calculate target position:
			Vector3 worldPoint; 
			if (CALRALIO_Helper.CameraGetWorldPoint (out worldPoint, screenPoint, 8, 50) == true) {
				// Default:
				HumanoidController targetHumanoidController = null;
				// 3000 exceeds the 160 limit, so the first humanoid in range always replaces this
				// default.
				float minP = 3000;

				// Traverse all characters:
				List<HumanoidController> list = ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers ();
				// Traversed from the end; on equal distances the strict less-than keeps the one
				// met first, the higher index.
				for (int i = list.Count - 1; i > -1; i--) {
					HumanoidController temp  = list [i];

					// Check team:
					bool checkCondition = false;

					if (isHeal == true) {
						checkCondition = temp.GetTeam () == humanoidController.GetTeam ();
					} else {
						checkCondition = temp.GetTeam () != humanoidController.GetTeam ();
					}

					if (checkCondition == true) {
						// Squared distance skips a square root, which is why the limit is 160
						// rather than about 12.65.
						float tempP = (temp.GetPosition () - worldPoint).sqrMagnitude;
						// Check distance:
						if(tempP < 160f) {
							// Check current:
							if (tempP < minP || targetHumanoidController == null) {
								// Save:
								targetHumanoidController = temp;

								// Update:
								minP = tempP;
							}
						}
					}
				}

				// Check result:
				if (targetHumanoidController != null) {
					// Create spell:
					ObjectReferences.spellsManager.CreateSpellLightning (worldPoint, targetHumanoidController, isHeal, humanoidController.GetTeam ());
					return true;
				}
			}

			return false;
		}

		/**
		 * Private methods:
		 */
		private void ResetSelectedSpell ()
		{
			// Re-enabling every spell ends any highlight of the choice just made.
			selectedNguiSpellInfoController = null;

			// Activate all spells:
			ObjectReferences.bottomAnchor.GetPanelPlayerSpells().ActivateAllSpells();
		}
			
		/*
		 * Getters & Setters:
		 */
		public Player SetHumanoidController (HumanoidController value)
		{
			humanoidController = value;
			// Returns this so calls can be chained.
			return this;
		}
	}
}
