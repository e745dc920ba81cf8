/*
 * Finds audio data by name and audio objects by id or channel. It plays sounds either from named
 * data in a category's channel or from an AudioObject moved to a target. The static calls reach
 * the lists through I.
 */
using ENUMS;
using UnityEngine;

namespace DalbeNix.AudioManager
{
    /// <summary>
    /// Lookups by id, and the call forms the game uses.
    /// </summary>
    public partial class AudioManager
    {
        /// <summary>
        /// Matches by the enum value's name, so the data must be named exactly like the enum
        /// member.
        /// </summary>
        private AudioData Get(System.Enum pAudioEnumValue)
        {
            return Get(pAudioEnumValue.ToString());
        }

        private AudioData Get(string pID)
        {
            return _allAudioData.Find(audioData => audioData.name == pID);
        }

        private AudioObjectsList FindAudioObjectsList(AudioData pAudioData)
        {
            // Builds a new list on each call, and every channel entry whose channel equals the
            // data's adds its objects; if none match, the list is empty.
            AudioObjectsList audioObjects = new AudioObjectsList();
            foreach (Channel channel in _channels)
            {
                if (channel.channel == pAudioData.channel) audioObjects.AddRange(channel.audioObjects);
            }
            return audioObjects;
        }

        public void Play(string pID, SoundCategory pCategory)
        {
            Channels channel = Channels.GetWithName(pCategory.ToString());
            // The name and the channel named after the category must both match, so the same name
            // in another channel is skipped.
            Play(_allAudioData.Find(audioData => audioData.name == pID && audioData.channel == channel));
        }

        public void Stop(System.Enum pAudioEnumValue)
        {
            Stops(pAudioEnumValue);
        }

        public static AudioObject GetAudioByID(AudioObjectID pAudioID)
        {
            return I._allAudioObjects.Find(audioObject => audioObject.AudioID == pAudioID);
        }

        /// <summary>
        /// Plays the AudioObject's own sound, moved to pTarget when one is given.
        /// </summary>
        public static void Play(AudioObject pAudioObject, GameObject pTarget)
        {
            if (pAudioObject == null) return;
            if (pTarget != null) pAudioObject.transform.position = pTarget.transform.position;
            I.PlaySpatialized(pAudioObject.audioData, pAudioObject);
        }

        public static void Play(AudioObjectID pAudioID, GameObject pTarget)
        {
            Play(GetAudioByID(pAudioID), pTarget);
        }

        public static void SetSelectedObject(AudioObject pAudioObject, GameObject pTarget)
        {
            Play(pAudioObject, pTarget);
        }

        public static void PlayStaticAdvertisement()
        {
            I.Play("Advertisement");
        }
    }
}
