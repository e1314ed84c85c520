/*
 * Drives one bot's spell casting. SetHumanoidController must run before Start and Activate,
 * because both read the controller: Start builds one target-finding monitor per spell family, and
 * Activate loads the bot's spells from the cards manager into a fresh SpellContainer. On each
 * FixedUpdate where the timer is ready, the container is ticked, and the ready spells are tried in
 * order until one finds a target and is cast. Pause and Resume freeze and restore both the timer
 * and the container, so they rely on Activate having already created the container.
 */
using System.Collections.Generic;
using CALRALIO.Bot;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.MainMenuScene;
using CALRALIO.Players.AiMonitors;
using CALRALIO.Types;
using CALRALIO.Types.BulletTypes;
using CALRALIO.Types.ModifierTypes;
using CALRALIO.Types.SpellTypes;
using UnityEngine;

namespace CALRALIO.Players {
    public class PlayerAi : MonoBehaviour {

        // AI MONITORS 
        private MonitorSpellFireFall monitorSpellFireFall;
        /// <summary>
        /// Every monitor is created in Start from the controller's team and is null before then.
        /// UseSpell consults only the monitor that matches the spell type it is given.
        /// </summary>
        private MonitorSpellHealFallBullet monitorSpellHealFallBullet;
        private MonitorSpellForceMassPull monitorSpellForceMassPull;
        private MonitorSpellLightningElectric monitorSpellLightningElectric;
        private MonitorSpellLightningHeal monitorSpellLightningHeal;
        private MonitorSpellMassHeal monitorSpellMassHeal;
        private MonitorSpellMassBuff monitorSpellMassBuff;
        private MonitorSpellMassSpeedReduce monitorSpellMassSpeedReduce;
        private MonitorSpellMassPoison monitorSpellMassPoison;
        private MonitorHeal monitorHeal;
        private MonitorPoison monitorPoison;
        private MonitorShieldIncrease monitorShieldIncrease;
        private MonitorShieldReduce monitorShieldReduce;
        private MonitorStrengthIncrease monitorStrengthIncrease;
        private MonitorStrengthReduce monitorStrengthReduce;
        private MonitorSpeedIncrease monitorSpeedIncrease;
        private MonitorSpeedReduce monitorSpeedReduce;
        
        
        /// <summary>
        /// Set through SetHumanoidController. It is read by Start, by Activate and by every cast
        /// attempt.
        /// </summary>
        private HumanoidController humanoidController;
        /// <summary>
        /// Paces cast attempts. It is created in the constructor, so it exists before Start sets
        /// the first wait.
        /// </summary>
        private readonly CALRALIO_Timer useSpellTimer;
        /// <summary>
        /// Replaced on every Activate, so reactivating discards any spells held in the previous
        /// container.
        /// </summary>
        protected SpellContainer spellContainer;
        
        /// <summary>
        /// Together with isPause, this gates FixedUpdate. Deactivate and DeathAction clear only
        /// this flag, and the timer and container are left as they were.
        /// </summary>
        private bool isActive;
        private bool isPause;

        public PlayerAi() {
            useSpellTimer = new CALRALIO_Timer();
        }

        /// <summary>
        /// Activate also clears a pending pause, so a paused bot that is reactivated starts running
        /// again.
        /// </summary>
        public void Activate(){
            isActive = true;
            isPause = false;
            spellContainer = new SpellContainer();

            List<CardsManager.SpellProperties> spellList = ObjectReferences.cardsManager.GetSpellProperties(humanoidController.GetGameObjectType(), humanoidController.GetTeam());
            foreach(CardsManager.SpellProperties item in spellList){
                // Each configured spell is added with a count of 1 and that card's own prepare
                // delay.
                spellContainer.AddAutoGenerateSpell(item.spellType, 1, item.prepareDelay);    
            }
        }
        public void Deactivate(){
            isActive = false;
        }
        public void DeathAction(){
            isActive = false;
        }

        /// <summary>
        /// The monitors capture the team at this point, so a later team change would not reach
        /// them.
        /// </summary>
        void Start() {
            monitorSpellFireFall = new MonitorSpellFireFall(humanoidController.GetTeam());
            monitorSpellHealFallBullet = new MonitorSpellHealFallBullet(humanoidController.GetTeam());    
            monitorSpellForceMassPull = new MonitorSpellForceMassPull(humanoidController.GetTeam());
            monitorSpellLightningElectric = new MonitorSpellLightningElectric(humanoidController.GetTeam());
            monitorSpellLightningHeal = new MonitorSpellLightningHeal(humanoidController.GetTeam());
            monitorSpellMassBuff = new MonitorSpellMassBuff(humanoidController.GetTeam());
            monitorSpellMassHeal = new MonitorSpellMassHeal(humanoidController.GetTeam());
            monitorSpellMassPoison = new MonitorSpellMassPoison(humanoidController.GetTeam());
            monitorSpellMassSpeedReduce = new MonitorSpellMassSpeedReduce(humanoidController.GetTeam());
            monitorHeal = new MonitorHeal(humanoidController.GetTeam());
            monitorPoison = new MonitorPoison(humanoidController.GetTeam());
            monitorShieldIncrease = new MonitorShieldIncrease(humanoidController.GetTeam());
            monitorShieldReduce = new MonitorShieldReduce(humanoidController.GetTeam());
            monitorStrengthIncrease = new MonitorStrengthIncrease(humanoidController.GetTeam());
            monitorStrengthReduce = new MonitorStrengthReduce(humanoidController.GetTeam());
            monitorSpeedIncrease = new MonitorSpeedIncrease(humanoidController.GetTeam());
            monitorSpeedReduce = new MonitorSpeedReduce(humanoidController.GetTeam());
            // Delays the first cast attempt after the bot spawns.
            useSpellTimer.Wait(1);
        }
        
        private void FixedUpdate() {
            if (!isActive || isPause) {
                return;
            }
            // Most physics ticks end here, because attempts happen only when the timer is ready.
            if (!useSpellTimer.IfReady()) {
                return;
            }

            // The timer is re-armed before trying any spells, so the next attempt is delayed even
            // when nothing gets cast.
            useSpellTimer.Wait(1);
            spellContainer.Update();
            
            
            // The break means at most one spell is cast per attempt. Spells whose monitor found no
            // target stay ready and are tried again at the next attempt.
            foreach(SpellType item in spellContainer.GetReadySpells()){
                if(UseSpell(item)){
                    spellContainer.RemoveSpell(item, 1);
                    // IncreaseWait runs only after a successful cast, on top of the wait set
                    // above.
                    useSpellTimer.IncreaseWait(1);
                    break;
                }
            }
            
        }
        public void Pause(){
            isPause = true;
            useSpellTimer.Pause();
            spellContainer.Pause();
        }
        public void Resume(){
            isPause = false;
            useSpellTimer.Resume();
            spellContainer.Resume();
        }
        /// <summary>
        /// This relies on Activate having created the container.
        /// </summary>
        public void AddSpell(SpellType spellType, int prepareDelay) {
            spellContainer.AddAutoGenerateSpell(spellType, 1, prepareDelay);
        }

        private bool IfCanUseFallBullet(Vector3 startPosition) {
            // The bit mask 1 << 8 limits the raycast to objects on layer 8.
            int layerMask = 1 << 8;
            // Returns true only when a downward ray of 20 units from the start position hits
            // something on that layer.
            return Physics.Raycast(startPosition, -Vector3.up, 20f, layerMask);
        }
        /// <summary>
        /// Returns true only when a spell was actually used, which lets FixedUpdate consume a
        /// charge. Each branch asks its own monitor for a target and returns false when none is
        /// found.
        /// </summary>
        private bool UseSpell(SpellType spellType){
            //FALL BULLET
            if(spellType == SpellType.FALL_FIRE_BULLET || spellType == SpellType.FALL_ICE_BULLET || spellType == SpellType.FALL_POISON_BULLET) {
                // The FIRE_BULLET starting value is always overwritten, because the enclosing
                // condition guarantees that one of the three cases matches.
                var bulletType = BulletType.FIRE_BULLET;
                switch (spellType) {
                    case SpellType.FALL_FIRE_BULLET:
                        bulletType = BulletType.FALL_FIRE_BULLET;
                        break;
                    case SpellType.FALL_ICE_BULLET:
                        bulletType = BulletType.FALL_ICE_BULLET;
                        break;
                    case SpellType.FALL_POISON_BULLET:
                        bulletType = BulletType.FALL_POISON_BULLET;
                        break;
                }
                // All three falling bullet types share the fire-fall monitor's target choice.
                MonitorSpellFireFall.AvailablePoint result = monitorSpellFireFall.UpdateMonitor(humanoidController);
                if (result != null) {
                    // Example: a point at (2, 0, 3) gives a target of (2, 0.2, 3) and a start of
                    // (2, 5.2, 3). The direction passed in is therefore straight down.
                    Vector3 target = result.GetPosition().ModifyAddValues(0f, 0.2f, 0f);
                    Vector3 startPosition = target.ModifyAddValues(0, 5f, 0);
                    // When the ground check fails, nothing is created, and the call falls through
                    // to the false return at the end.
                    if (IfCanUseFallBullet(startPosition)) {
                        ObjectReferences.bulletsManager.CreateFallBullet(humanoidController, humanoidController.GetTeam(), bulletType, startPosition, target, (target - startPosition).normalized, 1f);
                        return true;
                    }
                }
            //FALL HEAL BULLET
            } else if(spellType == SpellType.FALL_HEAL_BULLET) {
                MonitorSpellHealFallBullet.AvailablePoint result = monitorSpellHealFallBullet.UpdateMonitor(humanoidController);
                if (result != null) {
                    // The heal bullet uses the same offsets and ground check as the damaging
                    // falls, but it aims at an ally chosen by the heal-fall monitor.
                    Vector3 target = result.GetPosition().ModifyAddValues(0f, 0.2f, 0f);
                    Vector3 startPosition = target.ModifyAddValues(0, 5f, 0);
                    if (IfCanUseFallBullet(startPosition)) {
                        ObjectReferences.bulletsManager.CreateFallBullet(humanoidController, humanoidController.GetTeam(), BulletType.FALL_HEAL_BULLET, startPosition, target, (target - startPosition).normalized, 1f);
                        return true;
                    }
                }
            }

            //SPELL LIGHTNING ELECTRIC
            if(spellType == SpellType.LIGHTNING_ELECTRIC) {
                HumanoidController result = monitorSpellLightningElectric.UpdateMonitor(humanoidController);
                if (result != null) {
                    // The lightning is placed 1.5 units along z from the target's position.
                    Vector3 targetVector = result.GetPosition().ModifyAddValues(0f, 0f, 1.5f);
                    ObjectReferences.spellsManager.CreateSpellLightning(targetVector, result, false, humanoidController.GetTeam(), false);
                    return true;
                }   
            }

            //SPELL LIGHTNING HEAL
            if(spellType == SpellType.LIGHTNING_HEAL) {
                HumanoidController result = monitorSpellLightningHeal.UpdateMonitor(humanoidController);
                if (result != null) {
                    Vector3 targetVector = result.GetPosition().ModifyAddValues(0f, 0f, 1.5f);
                    // This call differs from the electric branch only in the third argument, which
                    // is passed as true.
                    ObjectReferences.spellsManager.CreateSpellLightning(targetVector, result, true, humanoidController.GetTeam(), false);
                    return true;
                }   
            }

            // SPELL MASS HEAL
            if(spellType == SpellType.MASS_HEAL) {
                // The mass spells take a yes-or-no answer from their monitor and act on a whole
                // team rather than on a chosen target.
                bool result = monitorSpellMassHeal.UpdateMonitor(humanoidController);
                if(result) {
                    ObjectReferences.spellsManager.CreateeMassHeal(humanoidController.GetTeam(), false);
                    GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(humanoidController.GetGameObject(), ManagerMusicSettings.MusicType.Spell_Mass_Heal, false, 0.45f);
                    return true;
                }
            }
            // SPELL MASS SPEED INCREASE
            if(spellType == SpellType.MASS_SPEED_INCREASE) {
                // The speed and shield buffs share one monitor, so both become castable under the
                // same conditions. Whichever of them comes first among the ready spells is the one
                // that gets cast.
                bool result = monitorSpellMassBuff.UpdateMonitor(humanoidController);
                if(result) {
                    ObjectReferences.spellsManager.CreateeMassSpeedIncrease(humanoidController.GetTeam(), -1f);
                    GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(humanoidController.GetGameObject(), ManagerMusicSettings.MusicType.Spell_buff, false, 0.6f);
                    return true;
                }
            }
            // SPELL MASS SHIELD INCREASE
            if(spellType == SpellType.MASS_SHILD_INCREASE) {
                bool result = monitorSpellMassBuff.UpdateMonitor(humanoidController);
                if(result) {
                    ObjectReferences.spellsManager.CreateeMassShieldIncrease(humanoidController.GetTeam(), -1f);
                    GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(humanoidController.GetGameObject(), ManagerMusicSettings.MusicType.Spell_buff, false, 0.6f);
                    return true;
                }
            }
            // SPELL MASS POISON
            if(spellType == SpellType.MASS_POISON) {
                // The mass poison and mass speed reduce spells play the same debuff sound at the
                // same volume.
                bool result = monitorSpellMassPoison.UpdateMonitor(humanoidController);
                if(result) {
                    ObjectReferences.spellsManager.CreateeMassPoison(humanoidController.GetTeam(), -1f);
                    GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(humanoidController.GetGameObject(), ManagerMusicSettings.MusicType.Spell_debuff, false, 0.3f);
                    return true;
                }
            }

            // SPELL MASS SPEED REDUCE
            if(spellType == SpellType.MASS_SPEED_REDUCE) {
                bool result = monitorSpellMassSpeedReduce.UpdateMonitor(humanoidController);
                if(result) {
                    ObjectReferences.spellsManager.CreateeMassSpeedReduce(humanoidController.GetTeam(), -1f);
                    GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(humanoidController.GetGameObject(), ManagerMusicSettings.MusicType.Spell_debuff, false, 0.3f);
                    return true;
                }
            }
            
            //FORCE MASS PULL
            if(spellType == SpellType.FORCE_MASS_PULL) {
                MonitorSpellForceMassPull.AvailablePoint result = monitorSpellForceMassPull.UpdateMonitor(humanoidController);
                if (result != null) {        
                    // The ground check is made one unit above the chosen point before the pull is
                    // created.
                    if(IfCanUseFallBullet(result.GetPosition().ModifyAddValues(0f, 1f, 0f))) {
                        ObjectReferences.spellsManager.CreateeMassPull(result.GetPosition(), humanoidController.GetTeam(), false);
                    }
                    return true;
                }   
            }
            
            //HEAL
            if(spellType == SpellType.HEAL) {
                HumanoidController result = monitorHeal.UpdateMonitor(humanoidController);
                if (result != null) {
                    // The single-target spells apply their modifier directly to the controller the
                    // monitor chose, always passing -1f.
                    result.AddModifier(ModifierType.HEAL, -1f);
                    return true;
                }   
            }

            //POISON
            if(spellType == SpellType.POISON) {
                HumanoidController result = monitorPoison.UpdateMonitor(humanoidController);
                if (result != null) {
                    result.AddModifier(ModifierType.POISON, -1f);
                    return true;
                }   
            }

            //SHIELD INCREASE
            if(spellType == SpellType.SHIELD_INCREASE) {
                HumanoidController result = monitorShieldIncrease.UpdateMonitor(humanoidController);
                if (result != null) {
                    result.AddModifier(ModifierType.SHIELD_INCREASE, -1f);
                    return true;
                }   
            }

            //SHIELD REDUCE
            if(spellType == SpellType.SHIELD_REDUCE) {
                HumanoidController result = monitorShieldReduce.UpdateMonitor(humanoidController);
                if (result != null) {
                    result.AddModifier(ModifierType.SHIELD_REDUCE, -1f);
                    return true;
                }   
            }

            //STRENGTH INCREASE
            if(spellType == SpellType.STRENGTH_INCREASE) {
                HumanoidController result = monitorStrengthIncrease.UpdateMonitor(humanoidController);
                if (result != null) {
                    result.AddModifier(ModifierType.STRENGTH_INCREASE, -1f);
                    return true;
                }   
            }
            

            //STRENGTH REDUCE
            if(spellType == SpellType.STRENGTH_REDUCE) {
                HumanoidController result = monitorStrengthReduce.UpdateMonitor(humanoidController);
                if (result != null) {
                    result.AddModifier(ModifierType.STRENGTH_REDUCE, -1f);
                    return true;
                }   
            }


            //SPEED INCREASE
            if(spellType == SpellType.SPEED_INCREASE) {
                HumanoidController result = monitorSpeedIncrease.UpdateMonitor(humanoidController);
                if (result != null) {
                    result.AddModifier(ModifierType.SPEED_INCREASE, -1f);
                    return true;
                }   
            }

            //SPEED REDUCE
            if(spellType == SpellType.SPEED_REDUCE) {
                HumanoidController result = monitorSpeedReduce.UpdateMonitor(humanoidController);
                if (result != null) {
                    result.AddModifier(ModifierType.SPEED_REDUCE, -1f);
                    return true;
                }   
            }

            // No branch matched, or no target was found. FixedUpdate then moves on to the next
            // ready spell.
            return false;
        }

        /// <summary>
        /// Returns this so it can be chained at setup, and it must run before Unity calls Start.
        /// </summary>
        public PlayerAi SetHumanoidController(HumanoidController value){
            humanoidController = value;
            return this;
        }
    }
}
