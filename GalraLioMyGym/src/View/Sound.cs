/*
 * Plays interface sound effects and keeps the player's music and sound settings. The last Sound to
 * wake becomes the static instance. Settings are read from PlayerPrefs on start (defaulting to
 * on), saved on each change and applied through exposed parameters on the audio mixer. A temporary
 * mute silences both groups without touching the saved settings, and UnMute restores whatever
 * those settings are at that moment. Effects rotate across the object's AudioSource components.
 */
namespace GalraLio.MyGym.View
{
    using JetBrains.Annotations;
    using MyGym;
    using UnityEngine;
    using UnityEngine.Audio;

    [RequireComponent(typeof(AudioSource))]
    public class Sound : MonoBehaviour
    {
        [SerializeField]
        protected AudioMixer audioMixer;

        [SerializeField]
        protected AudioClip windowOpen;

        [SerializeField]
        protected AudioClip claim;

        [SerializeField]
        protected AudioClip newVisitor;

        [SerializeField]
        protected AudioClip levelUp;

        [SerializeField]
        protected AudioClip visitorSelection;

        [SerializeField]
        protected AudioClip equipSelection;

        public static Sound instance { get; private set; }

        /// <summary>
        /// Holds all AudioSource components on this object; the rotation index needs at least three
        /// of them.
        /// </summary>
        private AudioSource[] source;
        private int lastSourceIdx = 0;

        private static readonly string musicSettingsProperty = "MusicEnabled";
        private static readonly string soundSettingsProperty = "SoundEnabled";

        static readonly string mixerGroupSound = "Sound";
        static readonly string mixerGroupMusic = "Music";

        private bool isMusicEnabled;
        private bool isSoundEnabled;
        /// <summary>
        /// True between Mute and UnMute; while it is set, setting changes are stored but not sent
        /// to the mixer.
        /// </summary>
        private bool temporaryMuted;

        public bool MusicOn
        {
            get
            {
                return isMusicEnabled;
            }
            set
            {
                SetMusicOn(value)  ;
            }
        }

        public bool SoundOn
        {
            get
            {
                return isSoundEnabled;
            }
            set
            {
                SetSoundOn(value);
            }
        }

        [UsedImplicitly]
        void Awake()
        {
            instance = this;
            source = GetComponents<AudioSource>();
        }

        [UsedImplicitly]
        void Start()
        {            
            // A missing key reads as 1, so music and sound start enabled when nothing has been
            // saved yet.
            SetMusicOn(PlayerPrefs.GetInt(musicSettingsProperty, 1) != 0)  ;
            SetSoundOn(PlayerPrefs.GetInt(soundSettingsProperty, 1) != 0);                
        }

        public void Mute()
        {
            EnableMixerGroup(mixerGroupMusic, false);
            EnableMixerGroup(mixerGroupSound, false);
            temporaryMuted = true;
        }

        public void UnMute()
        {
            // UnMute without a previous Mute changes nothing.
            if (temporaryMuted)
            {
                temporaryMuted = false;
                EnableMixerGroup(mixerGroupMusic, isMusicEnabled);
                EnableMixerGroup(mixerGroupSound, isSoundEnabled);
            }
        }

        public void WindowOpen(float volumeScale = 1f )
        {
            PlayOneShot(windowOpen, volumeScale);
        }

        public void Claim(float volumeScale = 1f )
        {
            PlayOneShot(claim, volumeScale);
        }

        public void NewVisitor(float volumeScale = 1f )
        {
            PlayOneShot(newVisitor, volumeScale);
        }

        public void LevelUp(float volumeScale = 1f )
        {
            PlayOneShot(levelUp, volumeScale);
        }

        public void VisitorSelect(float volumeScale = 1f )
        {
            PlayOneShot(visitorSelection, volumeScale);
        }

        public void EquipmentSelect(float volumeScale = 1f )
        {
            PlayOneShot(equipSelection, volumeScale);
        }              


        private void PlayOneShot(AudioClip clip, float volumeScale = 1f )
        {
            // Effects are dropped while sound is off, and a null clip only logs a warning.
            if (!SoundOn)
                return;

            if (clip == null)
            {
                GalraLio.Debug.LogWarning("Trying to play NULL clip");
                return;
            }

            lastSourceIdx ++;
            // The index is raised before use, so it cycles 1, 2, 0, 1 and starts from the second
            // source.
            lastSourceIdx %= 3;
            source[lastSourceIdx].PlayOneShot(clip, volumeScale);
        }

        private void Play(AudioClip clip)
        {
            if (!SoundOn)
                return;

            if (clip == null)
            {
                GalraLio.Debug.LogWarning("Trying to play NULL clip");
                return;
            }

            lastSourceIdx ++;
            lastSourceIdx %= 3;
            source[lastSourceIdx].clip = clip;            
            source[lastSourceIdx].Play();
        }

        private void SetMusicOn(bool value)
        {
            // During a temporary mute the value is still stored and saved, and UnMute applies it
            // later.
            if (!temporaryMuted)
                EnableMixerGroup(mixerGroupMusic, value);

            isMusicEnabled = value;
            PlayerPrefs.SetInt(musicSettingsProperty, value ? 1 : 0);
            PlayerPrefs.Save();
        }

        private void SetSoundOn(bool value)
        {
            if (!temporaryMuted)
            EnableMixerGroup(mixerGroupSound, value);

            isSoundEnabled = value;
            PlayerPrefs.SetInt(soundSettingsProperty, value ? 1 : 0);
            PlayerPrefs.Save();
        }

        private void EnableMixerGroup(string groupName, bool value)
        {
            if (audioMixer != null)
            {
                // The exposed mixer parameter is set to 0 for on and -80 for off.
                audioMixer.SetFloat(groupName, (value == true) ? 0 : -80);
            }
            else
                GalraLio.Debug.LogError("audioMixer == null");
        }

        private bool IsEnabledMixerGroup(string groupName)
        {
            float value = 0.0f;

            if (audioMixer != null)
                audioMixer.GetFloat(groupName, out value);
            else
                GalraLio.Debug.LogError("audioMixer == null");

            // Reads the parameter back and treats a value of zero as enabled; without a mixer the
            // value stays 0, so the group counts as enabled.
            return Mathf.Abs(value) < Mathf.Epsilon;
        }
    }
}
