/*
 * Plays short UI effect clips by rotating over the AudioSources on its object, and starts or stops
 * a child music source. Both on/off flags are persisted through Core.Settings. Awake publishes the
 * static instance and gathers the sources, and Start restores the saved flags with true as the
 * default.
 */
using UnityEngine;

namespace View
{
	[RequireComponent(typeof(AudioSource))]
	public class Sound : MonoBehaviour
	{

		/// <summary>
		/// Assigned in Awake; if several exist, the last one to wake is kept.
		/// </summary>
		public static Sound instance;

        private AudioSource[] source;
        private AudioSource musicSource;
        public AudioClip windowOpen;
		public AudioClip claim;
		public AudioClip newVisitor;
		public AudioClip levelUp;
		public AudioClip visitorSelection;
		public AudioClip equipSelection;

        static readonly string musicSettingsProperty = "MusicEnabled";
        static readonly string soundSettingsProperty = "SoundEnabled";

        private int lastSourceIdx = 0;

        private bool soundEnabled = false;

        #region Public Properties
        /// <summary>
        /// The getter reports whether the music source is playing right now, not the saved setting.
        /// </summary>
        public bool musicOn
        {
            get {  return IsMusicOn(); }
            set { MusicOn(value); }
        }
        public bool soundOn
        {
            get { return soundEnabled; }
            set { SoundOn(value); }
        }
        #endregion

        #region MonoBehaviour methods
        void Awake()
        {
			instance = this;
            source = GetComponents<AudioSource>();
            // Requires a child named Music with an AudioSource.
            musicSource = transform.Find("Music").GetComponent<AudioSource>();
		}

        void Start()
        {
           // MusicOn also writes the value back to settings.
           MusicOn(Core.Settings.GetBool(musicSettingsProperty, true));
           // Assigned directly rather than through SoundOn, so loading does not save the value
           // again.
           soundEnabled = Core.Settings.GetBool(soundSettingsProperty, true);
        }
        #endregion

        public void WindowOpen() { Play(windowOpen); }

		public void Claim() { Play(claim); }

		public void NewVisitor() { Play(newVisitor); }

		public void LevelUp() { Play(levelUp); }

		public void VisitorSelect() { Play(visitorSelection); }

		public void EquipmentSelect() { Play(equipSelection); }

		private void Play(AudioClip clip)
        {
            if (!soundOn)
                return;
            if (clip == null)
            {
				Debug.LogWarning("Trying to play NULL clip");
            }
            else
            {
                // The index advances before use, so plays cycle through sources 1, 2, 0. At least
                // three AudioSources are needed. A fourth quick sound restarts the source used
                // three plays earlier.
                lastSourceIdx++;
                lastSourceIdx %= 3;
                source[lastSourceIdx].clip = clip;
                source[lastSourceIdx].Play();
            }
        }

        private void MusicOn(bool value)
        {
            if (musicSource != null)
            {
                if (value)
					musicSource.Play();
				else
                    musicSource.Stop();
            }
            Core.Settings.Set(musicSettingsProperty, value);
        }

        private bool IsMusicOn()
        {
            if (musicSource != null)
            {
                return musicSource.isPlaying;
            }
            return false;
        }

        private void SoundOn(bool value)
        {
            // The setting is saved only when the value actually changes.
            if (value != soundEnabled)
            {
                soundEnabled = value;
                Core.Settings.Set(soundSettingsProperty, value);
            }
        }
	}
}
