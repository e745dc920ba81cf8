using System.Collections.Generic;

namespace DalbeNix.AudioManager
{
    /// <summary>
    /// The AudioObjects of one channel; each call acts on those holding the given sound.
    /// </summary>
    public class AudioObjectsList : List<AudioObject>
    {
        public void Pause(AudioData pAudioData)
        {
            foreach (AudioObject audioObject in FindAll(a => a.audioData == pAudioData)) audioObject.source.Pause();
        }

        public void Resume(AudioData pAudioData)
        {
            foreach (AudioObject audioObject in FindAll(a => a.audioData == pAudioData)) audioObject.source.UnPause();
        }

        public void Stop(AudioData pAudioData)
        {
            foreach (AudioObject audioObject in FindAll(a => a.audioData == pAudioData)) audioObject.Stop();
        }
    }
}
