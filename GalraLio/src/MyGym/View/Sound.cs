/*
 * Plays short sound effects through the AudioSource components on this object, and switches the
 * mixer's music and sound groups on or off. Awake publishes the component as the static instance
 * and collects its sources. Start then reads the saved music and sound flags from Settings and
 * applies them. The setters write each flag to both Settings and the mixer. Mute and UnMute
 * silence the mixer temporarily without touching the saved flags.
 */
using GalraLio.MyGym.Core;
using UnityEngine;
using UnityEngine.Audio;

namespace GalraLio.MyGym.View
{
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

        private AudioSource[] source;

        /// <summary>
        /// Index of the source used by the last effect; it is advanced before each play, so the
        /// first effect uses index 1.
        /// </summary>
        private int lastSourceIdx;

        private static readonly string musicSettingsProperty = "MusicEnabled";
        private static readonly string soundSettingsProperty = "SoundEnabled";

        /// <summary>
        /// These names are passed to AudioMixer.SetFloat and GetFloat, so they must match exposed
        /// parameters of the mixer.
        /// </summary>
        private static readonly string mixerGroupSound = "Sound";
        private static readonly string mixerGroupMusic = "Music";
      
        public bool MusicOn
        {
            get
            {
                return isMusicEnabled;
            }
            set
            {
                SetMusicOn(value);
            }
        }

        private bool isMusicEnabled;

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
        private bool isSoundEnabled;

        /// <summary>
        /// Set by Mute; while true, the setters only store the flag and leave the mixer silent, and
        /// UnMute later applies the stored flags.
        /// </summary>
        private bool temporaryMuted;

        void Awake()
        {
            instance = this;
            source = GetComponents<AudioSource>();
        }

        void Start()
        {
            // Going through the setters also writes each value back to Settings.
            SetMusicOn(Settings.GetBool(musicSettingsProperty, true));
            SetSoundOn(Settings.GetBool(soundSettingsProperty, true));
        }

        public void Mute()
        {
            EnableMixerGroup(mixerGroupMusic, false);
            EnableMixerGroup(mixerGroupSound, false);
            temporaryMuted = true;
        }

        public void UnMute()
        {
            // An UnMute without a preceding Mute changes nothing.
            if (temporaryMuted == true)
            {
                temporaryMuted = false;

                EnableMixerGroup(mixerGroupMusic, MusicOn);
                EnableMixerGroup(mixerGroupSound, SoundOn);
            }
        }

        public void WindowOpen(float volumeScale = 1f)
        {
            PlayOneShot(windowOpen, volumeScale);
        }

        public void Claim(float volumeScale = 1f)
        {
            PlayOneShot(claim, volumeScale);
        }

        public void NewVisitor(float volumeScale = 1f)
        {
            PlayOneShot(newVisitor, volumeScale);
        }

        public void LevelUp(float volumeScale = 1f)
        {
            PlayOneShot(levelUp, volumeScale);
        }

        public void VisitorSelect(float volumeScale = 1f)
        {
            PlayOneShot(visitorSelection, volumeScale);
        }

        public void EquipmentSelect(float volumeScale = 1f)
        {
            PlayOneShot(equipSelection, volumeScale);
        }

        private void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            // This checks the stored flag rather than the mixer, so while temporarily muted,
            // effects still play into the silenced group.
            if (SoundOn == false)
            {
                return;
            }

            if (clip == null)
            {
                Debug.LogWarning("Trying to play NULL clip");
                return;
            }

            // Cycles 0, 1, 2: from 2 it becomes 3, then 0, so the object needs at least three
            // AudioSource components.
            lastSourceIdx++;
            lastSourceIdx %= 3;

            source[lastSourceIdx].PlayOneShot(clip, volumeScale);
        }

        private void Play(AudioClip clip)
        {
            if (SoundOn == false)
            {
                return;
            }

            if (clip == null)
            {
                Debug.LogWarning("Trying to play NULL clip");
                return;
            }

            lastSourceIdx++;
            lastSourceIdx %= 3;

            // Unlike PlayOneShot, assigning the clip and calling Play replaces whatever this
            // source was playing.
            source[lastSourceIdx].clip = clip;
            source[lastSourceIdx].Play();
        }

        private void SetMusicOn(bool value)
        {
            if (temporaryMuted == false)
            {
                EnableMixerGroup(mixerGroupMusic, value);
            }

            Settings.Set(musicSettingsProperty, value);
            
            isMusicEnabled = value;
        }

        private void SetSoundOn(bool value)
        {
            if (temporaryMuted == false)
            {
                EnableMixerGroup(mixerGroupSound, value);
            }

            Settings.Set(soundSettingsProperty, value);
            isSoundEnabled = value;
        }

        private void EnableMixerGroup(string groupName, bool value)
        {
            if (audioMixer != null)
            {
                // -80 dB silences the group and 0 dB leaves it at unit gain.
                audioMixer.SetFloat(groupName, (value == false) ? -80 : 0);
            }
            else
            {
                Debug.LogError("audioMixer == null");
            }
        }

        private bool IsEnabledMixerGroup(string groupName)
        {
            var value = 0f;

            if (audioMixer != null)
            {
                audioMixer.GetFloat(groupName, out value);
            }
            else
            {
                Debug.LogError("audioMixer == null");
            }

            // A group counts as enabled only when its parameter reads 0 dB. Without a mixer, value
            // stays 0, so it reports enabled.
            return Mathf.Abs(value) < Mathf.Epsilon;
        }
    }
}
