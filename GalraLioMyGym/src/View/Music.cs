/*
 * Background music player that starts when the object awakes and plays the tracks in shuffled
 * order, one after another, until stopped. Each pass through the list uses a fresh shuffle. Stop
 * fades the audio source out, and Play(AudioClip) plays a single clip at full volume.
 */
namespace GalraLio.MyGym.View
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using DG.Tweening;
    using JetBrains.Annotations;
    using UnityEngine;

    [RequireComponent(typeof(AudioSource))]
    public class Music : MonoBehaviour
    {
        [SerializeField, EditorAssigned]
        private AudioClip[] tracks;
        private AudioSource source;
        private bool isPlaying;
        private List<AudioClip> randomized;
        private Coroutine playRoutine;

        private void Awake()
        {
            source = GetComponent<AudioSource>();
            ShufflePlay();
        }

        public void ShufflePlay()
        {
            isPlaying = true;
            playRoutine = StartCoroutine(Play());
        }

        private IEnumerator Play()
        {
            while (isPlaying)
            {
                PlayNextTrack();
                // Waits the length of the clip that PlayNextTrack has just set before moving on.
                yield return new WaitForSeconds(source.clip.length);
            }
        }

        public void Stop()
        {
            // Stops the running loop, if any, so a later ShufflePlay starts from a single loop.
            if (playRoutine != null)
            {
                StopCoroutine(playRoutine);
                playRoutine = null;
            }
            isPlaying = false;
            // DOTween fades the volume to zero over 0.3 seconds instead of cutting the sound off.
            source.DOFade(0, 0.3f);
        }

        public void Play(AudioClip clip)
        {
            source.clip = clip;
            // Volume goes back to 1 because Stop may have faded it to zero.
            source.volume = 1;
            source.Play();
        }

        private void PlayNextTrack()
        {
            // When the shuffled list runs out, it is refilled from all tracks and shuffled again,
            // so each track plays once per round.
            if (randomized == null || randomized.Count == 0)
            {
                randomized = tracks.ToList();
                randomized.Shuffle();
            }

            var currentTrack = randomized[0];
            randomized.RemoveAt(0);

            source.volume = 1;
            source.clip = currentTrack;
            source.Play();
        }
    }
}
