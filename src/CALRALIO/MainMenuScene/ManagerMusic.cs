/*
 * Plays music and sounds through pooled AudioSource components. 2D sources live on one GameObject
 * created on enable, and 3D sources are attached to whatever GameObject the caller passes, grouped
 * per object. Clips come from ManagerMusicSettings, which loads and caches them, and the music and
 * sound toggles are read from its prefs on enable. Destroy stops and removes every source and
 * unloads the cached clips; it runs before a scene load starts, on disable and when the autoReset
 * timer fires. Update spreads queued clip preloads over frames.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using CALRALIO.Core;
using CALRALIO.LauncherScene;

namespace CALRALIO.MainMenuScene {

	public class ManagerMusic : ManagerBase {
		
		private List<AudioSource> audioSources;
		private List<GameObjectAudioSources> gameObjectAudioSources;

		private ManagerMusicSettings managerMusicSettings;

		private GameObject managerMusicGameObject2DSounds;

		private CALRALIO_Timer autoReset;

		private bool isMusicEnabled;
        private bool isSoundsEnabled;


        /// <summary>
        /// Queue of clips to load ahead of use; null means nothing is queued. PreloadMusicTypes
        /// stores the caller's list itself, so that list is emptied in place.
        /// </summary>
        private List<ManagerMusicSettings.MusicType> preloadMusicTypes;
        private int preloadMusicTypesCounter;


		public ManagerMusic() {}
		

		protected override void EnableInherit() {
			this.managerMusicSettings = GameEngineBase.GetInstance().GetSettings<ManagerMusicSettings>();
			this.audioSources = new List<AudioSource>();
			this.gameObjectAudioSources = new List<GameObjectAudioSources>();

			this.managerMusicGameObject2DSounds = new GameObject();
			this.managerMusicGameObject2DSounds.name = "ManagerMusicGameObject2DSounds";

			// The handler unsubscribes itself on its first call, so the cleanup before a scene
			// load runs once per enable.
			GameEngineBase.GetInstance().GetModule<ModuleLoadScene>().OnBeforeLoadStart += ListenerBeforeLoadStart;

			this.isMusicEnabled = this.managerMusicSettings.IfMusicEnabled();
            this.isSoundsEnabled = this.managerMusicSettings.IfSoundsEnabled();
		}

		
		protected override void DisableInherit() {
			Destroy();
		}


		protected override void UpdateInherit(GameEngineToken token) {
            if (this.preloadMusicTypes != null) {
                // One clip is loaded every fifth Update: the counter counts 1 to 5, triggers on 5
                // and resets to 0. Once the queue is empty, the next trigger sets it to null and
                // preloading ends.
                if (++this.preloadMusicTypesCounter > 4) {
                    this.preloadMusicTypesCounter = 0;
                    if (this.preloadMusicTypes.Count == 0) {
                        this.preloadMusicTypes = null;
                        return;
                    }
                    // The returned clip is dropped. The call only fills the settings cache, so a
                    // later play does not load the clip on demand.
                    this.managerMusicSettings.GetAudioClip(this.preloadMusicTypes[0]);
                    this.preloadMusicTypes.RemoveAt(0);
                }
            }
		}


		protected override void FixedUpdateInherit(GameEngineToken token) {
			if (autoReset != null && autoReset.IfReady()) {
				// Cleared before Destroy so the reset runs once per timer.
				autoReset = null;
				Destroy();
			}
		}


		#region Listeners

		private void ListenerBeforeLoadStart() {
			GameEngineBase.GetInstance().GetModule<ModuleLoadScene>().OnBeforeLoadStart -= ListenerBeforeLoadStart;
			Destroy();
		}

		#endregion Listeners


		private void Destroy() {
            // Each source is stopped and its clip reference cleared before the component is
            // destroyed. This way no source still references the clip when the settings Destroy
            // unloads assets.
            foreach (AudioSource audioSource in this.audioSources) {
                if (audioSource != null) {
                    if (audioSource.isPlaying) {
                        audioSource.Stop();
                    }
                    audioSource.clip = null;
                }
                GameObject.Destroy(audioSource);
            }
            this.audioSources = new List<AudioSource>();
            foreach (GameObjectAudioSources gameObjectAudioSource in this.gameObjectAudioSources) {
                foreach (AudioSource audioSource in gameObjectAudioSource.audioSources) {
                    if (audioSource != null) {
                        if (audioSource.isPlaying) {
                            audioSource.Stop();
                        }
                        audioSource.clip = null;
                    }
                    GameObject.Destroy(audioSource);
                }
            }
            this.gameObjectAudioSources = new List<GameObjectAudioSources>();
            this.managerMusicSettings.Destroy();
		}


		#region Public interface

		public void MusicChangeActive() {
			// The new state is the inverse of the stored pref, not of the field, and it is written
			// back to prefs.
			this.isMusicEnabled = !this.managerMusicSettings.IfMusicEnabled();
            this.managerMusicSettings.MusicSetActive(this.isMusicEnabled);
            if (!this.isMusicEnabled) {
                AudioStop(ManagerMusicSettings.MusicType.Background_action);
                AudioStop(ManagerMusicSettings.MusicType.Background_atmospheric);
            } else {
                // Turning music on restarts the background that matches the current scene. In the
                // battle scene that is action at volume 0.25 with an offset of 0 to 199; otherwise
                // it is atmospheric at volume 0.2 with an offset of 0 to 169.
                if (SceneLoaderObject.GetInstance().IfBattleScene()) {
                    PlayAudioClip(ManagerMusicSettings.MusicType.Background_action, true, 0.25f, UnityEngine.Random.Range(0, 200));
                } else {
                    PlayAudioClip(ManagerMusicSettings.MusicType.Background_atmospheric, true, 0.2f, UnityEngine.Random.Range(0, 170));
                }
            }
		}


        public void SoundsChangeActive() {
            this.isSoundsEnabled = !this.managerMusicSettings.IfSoundsEnabled();
            this.managerMusicSettings.SoundsSetActive(this.isSoundsEnabled);
        }


		/// <summary>
		/// Plays a clip as a fully 3D sound (spatialBlend 1, linear rolloff, spread 360) on a
		/// source attached to the given GameObject. The volume set here replaces the 2.0 set when
		/// the source was created.
		/// </summary>
		public void PlayAudioClip(GameObject gameObject, ManagerMusicSettings.MusicType musicType, bool loop, float volume = 1.0f) {
            if (!IfSoundAvailable(musicType)) {
                return;
            }

			AudioClip audioClip = this.managerMusicSettings.GetAudioClip(musicType);
			AudioSource audioSource = GetAudioSource(gameObject);
			audioSource.clip = audioClip;
			audioSource.loop = loop;
			audioSource.rolloffMode = AudioRolloffMode.Linear;
			audioSource.spatialBlend = 1.0f;
			audioSource.volume = volume;
			audioSource.spread = 360.0f;
			audioSource.Play();
		}


		/// <summary>
		/// Plays a clip on the 2D pool. time is the start offset in seconds, and 0 skips setting
		/// it.
		/// </summary>
		public void PlayAudioClip(ManagerMusicSettings.MusicType musicType, bool loop = false, float volume = 1, float time = 0) {
            if (!IfSoundAvailable(musicType)) {
                return;
            }
			
			AudioClip audioClip = this.managerMusicSettings.GetAudioClip(musicType);
			AudioSource audioSource = GetAudioSource();
			audioSource.clip = audioClip;
			audioSource.loop = loop;
			audioSource.volume = volume;
			if (time != 0) {
				audioSource.time = time;
			}
			audioSource.Play();
		}


        public void AudioStop(ManagerMusicSettings.MusicType musicType) {
            // Only the 2D pool is searched, and only the first source holding this clip is
            // stopped. Fetching the clip may load it if it was not cached.
            AudioClip audioClip = this.managerMusicSettings.GetAudioClip(musicType);
            AudioSource audioSource = this.audioSources.FirstOrDefault((AudioSource source) => { return source.clip == audioClip; });
            if (audioSource) {
                audioSource.Stop();
            }
        }


		/// <summary>
		/// Paused sources report isPlaying as false, so a later PlayAudioClip can take one of them
		/// from the pool and replace its clip.
		/// </summary>
		public void AudioPauseAll() {
			foreach (AudioSource audioSource in this.audioSources) {
				if (audioSource.isPlaying) {
					audioSource.Pause();
				}
			}
		}


		public void AudioStopAll() {
			foreach (AudioSource audioSource in this.audioSources) {
				if (audioSource.isPlaying) {
					audioSource.Stop();
				}
			}
		}


        public void PreloadMusicTypes(List<ManagerMusicSettings.MusicType> musicTypes) {
            this.preloadMusicTypes = musicTypes;
            this.preloadMusicTypesCounter = 0;
        }

		#endregion Public interface


		#region Private functions

        /// <summary>
        /// Only the two background types count as music and follow the music flag. Every other
        /// type, NONE included, follows the sound flag.
        /// </summary>
        private bool IfSoundAvailable(ManagerMusicSettings.MusicType musicType) {
            if (musicType == ManagerMusicSettings.MusicType.Background_action ||
                musicType == ManagerMusicSettings.MusicType.Background_atmospheric
            ) {
                if (!this.isMusicEnabled) {
                    return false;
                }
            } else {
                if (!this.isSoundsEnabled) {
                    return false;
                }
            }
            return true;
        }


		/// <summary>
		/// Returns the first idle source or adds a new one, so the pool grows to the largest number
		/// of 2D sounds playing at once.
		/// </summary>
		private AudioSource GetAudioSource() {
			foreach (AudioSource audioSource in this.audioSources) {
				if (!audioSource.isPlaying) {
					return audioSource;
				}
			}
			AudioSource _audioSource = this.managerMusicGameObject2DSounds.AddComponent<AudioSource>();
			_audioSource.playOnAwake = false;
			this.audioSources.Add(_audioSource);
			return _audioSource;
		}


		private AudioSource GetAudioSource(GameObject gameObject) {
			// Entries are matched by GameObject reference, and a new entry is made the first time
			// an object is used.
			GameObjectAudioSources _gameObjectAudioSources = this.gameObjectAudioSources.FirstOrDefault((GameObjectAudioSources g) => { return g.gameObject == gameObject; });
			if (_gameObjectAudioSources == null) {
				_gameObjectAudioSources = new GameObjectAudioSources {
					gameObject = gameObject
				};
				this.gameObjectAudioSources.Add(_gameObjectAudioSources);
			}

			foreach (AudioSource audioSource in _gameObjectAudioSources.audioSources) {
				if (!audioSource.isPlaying) {
					return audioSource;
				}
			}
			AudioSource _audioSource = gameObject.AddComponent<AudioSource>();
			_audioSource.volume = 2.0f;
			_audioSource.playOnAwake = false;
			_gameObjectAudioSources.audioSources.Add(_audioSource);
			return _audioSource;
		}

		#endregion Private functions


        #region Private classes

        /// <summary>
        /// Pairs a caller's GameObject with the sources added to it, so its idle sources can be
        /// reused.
        /// </summary>
        private class GameObjectAudioSources {
            internal GameObject gameObject;
            internal List<AudioSource> audioSources = new List<AudioSource>();
        }

        #endregion Private classes
	}
}
