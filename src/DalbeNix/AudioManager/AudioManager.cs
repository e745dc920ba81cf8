/*
 * Builds one pool of AudioObjects per configured channel in Awake, then plays each sound on a
 * source taken from the pool of that sound's channel. Play, Pause, Resume and Stop each have enum,
 * string and AudioData forms. The enum and string forms resolve the data with Get and pass it to
 * the AudioData form; Stop's enum form is named Stops. Each pool is a queue whose front holds the
 * source played longest ago, so Play takes the first idle source, or else reuses the front source
 * or grows the pool. StopAll and the volume and mute changes walk the same queues, so they reach
 * pooled sources only.
 */
using System.Collections.Generic;
using DalbeNix.Core.DesignPatterns;
using UnityEngine;

namespace DalbeNix.AudioManager
{
    public partial class AudioManager : Singleton<AudioManager>
    {
        /// <summary>
        /// Inspector settings for one channel; Setup turns each entry into a child GameObject that
        /// holds its pooled sources.
        /// </summary>
        [System.Serializable]
        public struct ChannelData
        {
            /// <summary>
            /// Used both as the holder GameObject's name and as the argument to
            /// Channels.GetWithName, which gives the channel value that sounds are matched against.
            /// </summary>
            public string      name;
            /// <summary>
            /// Range keeps every channel at 1 to 15 pooled sources at Setup; a channel that can't
            /// override adds one when all of them are busy.
            /// </summary>
            [Tooltip("This number represents how many sounds can be played in an instant before the AudioManager start to re-use old reference")]
            [Range(1, 15)]
            public int         maxAudioSources;
            [Tooltip("If there are no free audiosources, the manager, will create a new one or re-use an old one.")]
            public bool        canOverride;
            /// <summary>
            /// Merged into _allAudioData during Setup.
            /// </summary>
            public List<AudioData>  audioDataList;
        }
        
        /// <summary>
        /// Runtime form of a ChannelData entry. Being a struct, a foreach over _channels yields
        /// copies, but audioObjects is a shared Queue reference, so changes made through a copy
        /// still reach the pool.
        /// </summary>
        [System.Serializable]
        public struct Channel
        {
            public Channels          channel;
            /// <summary>
            /// Play always re-enqueues the source it uses at the back, so the front is the source
            /// whose last play started earliest.
            /// </summary>
            public Queue<AudioObject> audioObjects;
            public bool              canOverride;
        }
        
        /// <summary>
        /// The Range applies only in the Inspector; ChangeVolume clamps values set from code.
        /// </summary>
        [Space]
        [Range(0f, 1f)]
        public float globalVolume;
        
        [Space]
        public List<ChannelData> channelsData;
        
        /// <summary>
        /// Built in Setup in the same order as channelsData; Play stops at the first entry whose
        /// channel matches.
        /// </summary>
        private List<Channel>        _channels;
        
        /// <summary>
        /// Holds every channel's audioDataList joined in channel order, so an entry listed in two
        /// channels appears twice.
        /// </summary>
        private List<AudioData>   _allAudioData;
        /// <summary>
        /// Initialised at declaration so AddAudioObject works even if it is called before Setup;
        /// the pool methods here never read this list.
        /// </summary>
        private List<AudioObject> _allAudioObjects = new List<AudioObject>();

        protected override void Awake()
        {
            base.Awake();
            
            StayOnSceneChange = true;
            
            // Setup runs from Awake so the pools exist before other components call Play from
            // their Start.
            Setup();
        }
        
        private void Setup()
        {
            // On crée dans le code Unity les les AudioSources 
            
            _channels = new List<Channel>();
            _allAudioData = new List<AudioData>();

            foreach (var channel in channelsData)
            {
                // Child of the manager; Play later uses it as the parent for extra sources.
                GameObject channelGameObject = new GameObject(channel.name);
                channelGameObject.transform.SetParent(transform);
                Queue<AudioObject> queue = new Queue<AudioObject>();
                _allAudioData.AddRange(channel.audioDataList);
                // The count is used as stored, so a value of 0 gives an empty pool and Play then
                // drops that channel's sounds.
                for (int i = 0; i < channel.maxAudioSources; i++)
                {
                    AudioObject audioObject           = new GameObject("Audio Source").AddComponent<AudioObject>();
                    audioObject.transform.SetParent(channelGameObject.transform);
                    
                    queue.Enqueue(audioObject);
                }

                // If two entries resolve to the same channel, Play uses only the first in the
                // list, while Mute reaches both.
                _channels.Add(new Channel{channel = Channels.GetWithName(channel.name), audioObjects = queue, canOverride = channel.canOverride});
            }
        }

        /// <summary>
        /// Adds to a list kept apart from the channel pools; StopAll, ChangeVolume and the mute
        /// methods don't iterate it.
        /// </summary>
        public void AddAudioObject(AudioObject pAudioObject)
        {
            _allAudioObjects.Add(pAudioObject);
        }

        #region PLAY

        /// <summary>
        /// pVolume and pPitch pass through unchanged to AudioObject.Play.
        /// </summary>
        public void Play(System.Enum pAudioEnumValue, float pVolume = 999f, float pPitch = 999f)
        {
            AudioData audioData = Get(pAudioEnumValue);
            
            Play(audioData, pVolume, pPitch);
        }
        
        public void Play(string pID, float pVolume = 999f, float pPitch = 999f)
        {
            AudioData audioData = Get(pID);
            
            Play(audioData, pVolume, pPitch);
        }
        
        public void Play(AudioData pAudioData, float pVolume = 999f, float pPitch = 999f)
        {
            // Null data, or data without a clip, plays nothing and raises no error.
            if (pAudioData != null)
            {
                if (pAudioData.clip == null) return;
                
                // If no channel matches the sound's channel, the loop ends without playing
                // anything.
                foreach (Channel channel in _channels)
                {
                    if (channel.channel == pAudioData.channel)
                    {
                        //Get a pool of AudioObjects from the specific channel
                        Queue<AudioObject> queue = channel.audioObjects;

                            //Getting an AudioObject from the pool must be at least similar when you use an enqueue and a dequeue 
                            Queue<AudioObject> recover = new Queue<AudioObject>();
                            AudioObject freeAudioObject = null;
                            // Makes one full pass over the queue: the first idle source is set
                            // aside, every other one goes to recover in order, then recover
                            // refills the queue. Example: [A busy, B idle, C idle] leaves [A, C]
                            // with B free; B is then enqueued at the back, giving [A, C, B].
                            while (queue.Count > 0)
                            {
                                AudioObject audioObjectQueue = queue.Dequeue();
                                // The freeAudioObject check keeps only the first idle source; any
                                // later idle ones go back to the queue.
                                if (audioObjectQueue.source.isPlaying || freeAudioObject != null)
                                {
                                    recover.Enqueue(audioObjectQueue);
                                }
                                else
                                {
                                    freeAudioObject = audioObjectQueue;
                                }
                            
                                if (queue.Count == 0)
                                {
                                    while (recover.Count > 0)
                                    {
                                        queue.Enqueue(recover.Dequeue());
                                    }
                                
                                    break;
                                }
                            }

                            // With no idle source, the front one, the oldest played, is taken
                            // again if the channel can override; else a new source joins the channel.
                            if (freeAudioObject == null)
                            {
                                // With no free source, only an empty pool gets here; the sound is
                                // dropped, which also keeps Peek below from running on an empty
                                // queue.
                                if (queue.Count <= 0) return;
                                // The front source is cut off and restarted with the new sound.
                                if (channel.canOverride) freeAudioObject = queue.Dequeue();
                                else
                                {
                                    // The pool grows for good: a channel with three busy sources
                                    // gets a fourth that stays in its queue.
                                    freeAudioObject = new GameObject("Audio Source").AddComponent<AudioObject>();
                                    // The front source's parent is the channel holder, so the new
                                    // source joins that group.
                                    freeAudioObject.transform.SetParent(queue.Peek().transform.parent);
                                    // Copying mute keeps a muted channel silent for sources added
                                    // after Mute ran.
                                    freeAudioObject.source.mute = queue.Peek().source.mute;
                                }
                            }
                            // The back of the queue now holds the source just played, which keeps
                            // the oldest-first order.
                            queue.Enqueue(freeAudioObject);
                            freeAudioObject.Play(pAudioData, pVolume, pPitch);

                            break;
                    }
                }
            }
        }

        #endregion

        #region PLAY SPATIALIZED

        public void PlaySpatialized(System.Enum pAudioEnumValue, AudioObject pAudioObject, float pVolume = 999f, float pPitch = 999f)
        {
            AudioData audioData = Get(pAudioEnumValue);
            
            PlaySpatialized(audioData, pAudioObject, pVolume, pPitch);
        }
        
        public void PlaySpatialized(string pID, AudioObject pAudioObject, float pVolume = 999f, float pPitch = 999f)
        {
            AudioData audioData = Get(pID);
            
            PlaySpatialized(audioData, pAudioObject, pVolume, pPitch);
        }
        
        public void PlaySpatialized(AudioData pAudioData, AudioObject pAudioObject, float pVolume = 999f, float pPitch = 999f)
        {
            if (pAudioData != null)
            {
                if (pAudioData.clip == null) return;

                foreach (Channel channel in _channels)
                {
                    if (channel.channel == pAudioData.channel)
                    {
                        //Get a pool of AudioObjects from the specific channel
                        Queue<AudioObject> queue = channel.audioObjects;

                        //Getting an AudioObject from the pool must be at least similar when you use an enqueue and a dequeue 
                        Queue<AudioObject> recover = new Queue<AudioObject>();
                        while (queue.Count > 0)
                        {
                            AudioObject audioObjectQueue = queue.Dequeue();
                            recover.Enqueue(audioObjectQueue);

                            if (queue.Count == 0)
                            {
                                while (recover.Count > 0)
                                {
                                    queue.Enqueue(recover.Dequeue());
                                }
                            
                                break;
                            }
                        }
            
                        // Reached only after a matching channel is found, so nothing plays for a
                        // sound whose channel isn't configured; the caller's AudioObject is used
                        // instead of a pooled one.
                        if (pAudioObject == null) return;
                        
                        pAudioObject.Play(pAudioData, pVolume, pPitch);

                        break;
                    }
                }
            }
        }

        #endregion
        
        #region PAUSE
        
        public void Pause(System.Enum pAudioEnumValue)
        {
            AudioData audioData = Get(pAudioEnumValue);
            
            Pause(audioData);
        }
        
        public void Pause(string pID)
        {
            AudioData audioData = Get(pID);
            
            Pause(audioData);
        }
        
        public void Pause(AudioData pAudioData)
        {
            // Null or clip-less data skips the lookup, so FindAudioObjectsList only receives
            // playable sounds; Resume and Stop use the same guard.
            if (pAudioData != null && pAudioData.clip != null)
            {
                FindAudioObjectsList(pAudioData).Pause(pAudioData);
            }
        }

        #endregion

        #region RESUME

        public void Resume(System.Enum pAudioEnumValue)
        {
            AudioData audioData = Get(pAudioEnumValue);
            
            Resume(audioData);
        }
        
        public void Resume(string pID)
        {
            AudioData audioData = Get(pID);
            
            Resume(audioData);
        }
        
        public void Resume(AudioData pAudioData)
        {
            if (pAudioData != null && pAudioData.clip != null)
            {
                FindAudioObjectsList(pAudioData).Resume(pAudioData);
            }
        }

        #endregion

        #region STOP

        public void Stops(System.Enum pAudioEnumValue)
        {
            AudioData audioData = Get(pAudioEnumValue);
            
            Stop(audioData);
        }
        
        public void Stop(string pID)
        {
            AudioData audioData = Get(pID);
            
            Stop(audioData);
        }
        
        public void Stop(AudioData pAudioData)
        {
            if (pAudioData != null && pAudioData.clip != null)
            {
                FindAudioObjectsList(pAudioData).Stop(pAudioData);
            }
        }
        
        /// <summary>
        /// Only pooled sources are stopped; objects registered through AddAudioObject that aren't
        /// in a pool are not reached.
        /// </summary>
        public void StopAll()
        {
            foreach (Channel channel in _channels)
            {
                foreach (AudioObject audioObject in channel.audioObjects)
                {
                    audioObject.Stop();
                }
            }
        }

        #endregion
        
        public void ChangeVolume(float pVolume)
        {
            // Clamped to 0..1, so for example 1.4 becomes 1 and -0.2 becomes 0.
            globalVolume = Mathf.Clamp01(pVolume);
            
            // Example: a source with Volume 0.8 under a global volume of 0.5 is set to 0.4.
            foreach (Channel channel in _channels)
            {
                foreach (AudioObject audioObject in channel.audioObjects)
                {
                    // Every pooled source keeps its sound's own volume, scaled by the global volume.
                    audioObject.source.volume = audioObject.Volume * globalVolume;
                }
            }
        }

        /// <summary>
        /// Every channel entry with this value is changed, not just the first; sources that Play
        /// adds later copy their mute state from the front source.
        /// </summary>
        public void Mute(Channels pChannel, bool pMute)
        {
            foreach (Channel channel in _channels)
            {
                if (channel.channel == pChannel)
                {
                    foreach (AudioObject audioObject in channel.audioObjects)
                    {
                        audioObject.source.mute = pMute;
                    }
                }
            }
        }
        
        /// <summary>
        /// Sets mute on every pooled source in every channel, whatever its current state.
        /// </summary>
        public void MuteAllChannels(bool pMute)
        {
            foreach (Channel channel in _channels)
            {
                foreach (AudioObject audioObject in channel.audioObjects)
                {
                    audioObject.source.mute = pMute;
                }
            }
        }
    }
}
