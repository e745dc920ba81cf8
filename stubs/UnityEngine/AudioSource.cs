// Stand-in for Unity's AudioSource: a data holder that plays nothing; it reports playing from
// Play until Stop, Pause or the end of a clip that doesn't loop (in unscaled time).
namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;
        public bool loop;

        private bool _playing, _paused;
        private float _end, _left;

        public bool isPlaying => _playing && (loop || Time.unscaledTime < _end);

        public void Play()
        {
            _playing = clip != null;
            _paused = false;
            _end = Time.unscaledTime + (_playing ? clip.length : 0f);
        }

        public void Pause()
        {
            if (!isPlaying) return;
            _left = _end - Time.unscaledTime;
            _playing = false;
            _paused = true;
        }

        public void UnPause()
        {
            if (!_paused) return;
            _end = Time.unscaledTime + _left;
            _playing = true;
            _paused = false;
        }

        public void Stop()
        {
            _playing = _paused = false;
        }
    }
}
