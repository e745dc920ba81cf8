using UnityEngine;

namespace DalbeNix.AudioManager
{
    /// <summary>
    /// A sound asset, found by its asset name: its clip, the channel it plays on, its own volume and pitch.
    /// </summary>
    public class AudioData : ScriptableObject
    {
        public AudioClip clip;
        public Channels  channel;
        [Range(0f, 1f)]
        public float     volume = 1f;
        public float     pitch  = 1f;
        public bool      loop;

        public void Play()
        {
            AudioManager.I.Play(this);
        }
    }
}
