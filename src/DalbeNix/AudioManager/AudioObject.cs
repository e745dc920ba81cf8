using ENUMS;
using UnityEngine;

namespace DalbeNix.AudioManager
{
    /// <summary>
    /// Plays one AudioData on its AudioSource: pooled by the AudioManager, or placed in the scene
    /// with its own sound and found by its AudioID.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class AudioObject : MonoBehaviour
    {
        public AudioObjectID AudioID;
        public AudioData     audioData;

        [System.NonSerialized] public AudioSource source;

        /// <summary>
        /// The playing sound's own volume; the source gets it scaled by the global volume.
        /// </summary>
        public float Volume { get; private set; } = 1f;

        private void Awake()
        {
            source = GetComponent<AudioSource>();
        }

        private void Start()
        {
            if (AudioManager.I != null) AudioManager.I.AddAudioObject(this);
        }

        public void Play()
        {
            Play(audioData);
        }

        /// <summary>
        /// 999 for the volume or the pitch takes the AudioData's own.
        /// </summary>
        public void Play(AudioData pAudioData, float pVolume = 999f, float pPitch = 999f)
        {
            audioData     = pAudioData;
            Volume        = pVolume == 999f ? pAudioData.volume : pVolume;
            source.clip   = pAudioData.clip;
            source.loop   = pAudioData.loop;
            source.volume = Volume * AudioManager.I.globalVolume;
            source.pitch  = pPitch == 999f ? pAudioData.pitch : pPitch;
            source.Play();
        }

        public void Stop()
        {
            source.Stop();
        }
    }
}
