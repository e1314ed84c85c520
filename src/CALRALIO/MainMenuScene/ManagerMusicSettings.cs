/*
 * Caches one AudioClip per MusicType and stores the music and sound toggles in prefs as 1 or 0. A
 * clip is loaded on first request from Resources at "AudioClips/" plus the enum member's name.
 * InitializeInherit must run before GetAudioClip or Destroy, because both use the list it creates.
 * Destroy unloads each cached clip, then asks Unity to free unused assets and runs a garbage
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.MainMenuScene {

	public class ManagerMusicSettings : ManagerSettingsBase {

        [Serializable]
        private class SoundSettings {
            [SerializeField] internal MusicType musicType;
            internal AudioClip audio;


            internal AudioClip GetAudio() {
                if (this.audio == null) {
                    // Example: Jump_Circle loads "AudioClips/Jump_Circle". If the load returns
                    // null, nothing is cached and the next call tries again.
                    this.audio = Resources.Load<AudioClip>("AudioClips/" + this.musicType.ToString());
                }
                return this.audio;
            }


            internal void Destroy() {
                if (this.audio != null) {
                    Resources.UnloadAsset(this.audio);
                    this.audio = null;
                }
            }

        }

        /// <summary>
        /// Member names are part of the Resources paths, so renaming a member changes which asset
        /// it loads.
        /// </summary>
        public enum MusicType {
			NONE,
			Background_action,
			Background_atmospheric,
			ButtonClick_LightSwitchOff,
			ButtonClick_LightSwitchOn,

			Bullet_fire_launch,
			Bullet_fire_explosian,
			Bullet_fall_fire_explosian,
            Bullet_fall_heal_explosian,
            Jump_Circle,
			
			Robot_support_cast,
			Robot_support_death,
			Robot_death,
			bot_death,

			Spell_Lightning_damage,
			Spell_Mass_Pull,
			Spell_buff,
			Spell_debuff,
			Spell_Mass_Heal,

			Event_battle_lose,
			Event_battle_win,
			Event_tournament_end,
			Event_common,

			Event_tournament_main_attack,
			Tournament_damage_spell,

			Tournament_MoveToPoint_Click,
		}


		private List<SoundSettings> sounds;


		public ManagerMusicSettings() {}
		

		protected override void InitializeInherit(GameEngineToken token) {
			this.sounds = new List<SoundSettings>();
		}


        public void Destroy() {
            foreach (SoundSettings soundSetting in this.sounds) {
                soundSetting.Destroy();
            }
            this.sounds = new List<SoundSettings>();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }


		#region Public interface

		public AudioClip GetAudioClip(MusicType musicType) {
			// An unknown type gets a new entry on its first request, so the list holds at most one
			// entry per type.
			SoundSettings soundSetting = this.sounds.FirstOrDefault((SoundSettings soundSetting_) => { return soundSetting_.musicType == musicType; });
			if (soundSetting == null) {
				soundSetting = new SoundSettings {
					musicType = musicType
				};
				this.sounds.Add(soundSetting);
			}
			return soundSetting.GetAudio();
		}


        public bool IfMusicEnabled() {
            // A missing pref counts as 1, so music and sounds are enabled by default. Any stored
            // value other than 1 means disabled.
            return PrefsObject.GetInstance().GetPref<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.MUSIC, "MusicEnabled"), 1) == 1;
        }

        public bool IfSoundsEnabled() {
            return PrefsObject.GetInstance().GetPref<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.MUSIC, "SoundsEnabled"), 1) == 1;
        }

        public void MusicSetActive(bool value) {
            PrefsObject.GetInstance().SetPref(
                PrefsKeys.GetKey(PrefsKeys.ClassType.MUSIC, "MusicEnabled"),
                value ? 1 : 0
            );
        }

        public void SoundsSetActive(bool value) {
            PrefsObject.GetInstance().SetPref(
                PrefsKeys.GetKey(PrefsKeys.ClassType.MUSIC, "SoundsEnabled"),
                value ? 1 : 0
            );
        }

        #endregion Public interface


    }

}
