/*
 * Wraps the SDK's analytics calls in a static facade plus fluent per-level and per-step builders
 * that encode level, world and step into custom event names. GetLevel caches one LevelEvent per
 * level index for the life of the process, and GetStep caches one StepEvent per step index inside
 * its level. Every builder call goes through the static CustomEvent overloads, which wrap an
 * optional float in a Data object and send it. Time events report session playtime elapsed since
 * the LevelEvent was constructed. SetLevel and the static Progression wrappers talk to the SDK
 * directly and do not touch the cached builders.
 */
using System.Collections.Generic;
using Ketchapp.MayoSDK;

namespace DalbeNix.MayoManager
{
    public static class Analytics
    {
        /// <summary>
        /// Fluent builder whose methods all return this, so calls chain, e.g.
        /// GetLevel(3).SetWorld(2).ProgressionStart().
        /// </summary>
        public class LevelEvent
        {
            protected string index;
            protected string id;
            protected bool hasId = false;

            protected string world = "";
            /// <summary>
            /// Prefix for every event name this level sends: just the level index, or world_level
            /// once SetWorld runs, e.g. "2_3" for world 2, level 3.
            /// </summary>
            protected string indexAndWorld = "";
            protected bool hasWorld = false;

            /// <summary>
            /// Internal, so instances come only from GetLevel. An empty id becomes null, which the
            /// progression events report as "Standard". The timing baseline is captured here, so
            /// Time events measure from the first GetLevel call for this index, not from
            /// ProgressionStart.
            /// </summary>
            internal LevelEvent(int index, string id)
            {
                this.index = index + "";
                indexAndWorld = this.index;
                this.id = string.IsNullOrEmpty(id) ? null : id;
                hasId = this.id != null;
                sessionPlaytimeStart = Ketchapp.MayoSDK.Analytics.sessionPlaytime;
            }

            /// <summary>
            /// The parameter shadows the level index field: the world number goes first in the
            /// prefix while this.index stays the level. The cache is keyed by level index alone, so
            /// the world stays on that LevelEvent for later GetLevel calls with the same index.
            /// </summary>
            public LevelEvent SetWorld(int index)
            {
                world = "World " + index;
                indexAndWorld = index + "_" + this.index;
                hasWorld = true;

                return this;
            }

            /// <summary>
            /// Steps fetched through GetStep; the level-wide Complete, Failed, Time, Reset and Skip
            /// methods fan out to every step held here.
            /// </summary>
            private Dictionary<int, StepEvent> stepEvents = new Dictionary<int, StepEvent>();

            private StepEvent bStepEvent = null;

            public class StepEvent
            {
                protected LevelEvent levelEvent;
                protected string index;

                /// <summary>
                /// Receives the owning level's start time rather than reading the clock, so step
                /// Time values share the level's baseline.
                /// </summary>
                internal StepEvent(LevelEvent levelEvent, int index, float sessionPlaytimeStart)
                {
                    this.levelEvent = levelEvent;
                    this.index = index + "";
                    this.sessionPlaytimeStart = sessionPlaytimeStart;
                }
                
                public StepEvent CustomEvent(string eventName)
                {
                    // Step events go through the level, so the name gets the level prefix too,
                    // e.g. "2_3_Step_1_Jump".
                    levelEvent.CustomEvent("Step_" + index + "_" + eventName);

                    return this;
                }

                public StepEvent CustomEvent(string eventName, float eventValue)
                {
                    levelEvent.CustomEvent("Step_" + index + "_" + eventName, eventValue);

                    return this;
                }

                public StepEvent ProgressionStart()
                {
                    levelEvent.CustomEvent("Step_" + index + "_ProgressionStart");
                    
                    return this;
                }
                
                public StepEvent ProgressionComplete()
                {
                    levelEvent.CustomEvent("Step_" + index + "_ProgressionComplete");
                    // Completion and failure are both followed by a Time event for this step.
                    ProgressionTime();

                    return this;
                }

                public StepEvent ProgressionFailed()
                {
                    levelEvent.CustomEvent("Step_" + index + "_ProgressionFailed");
                    ProgressionTime();

                    return this;
                }

                protected float sessionPlaytimeStart;

                protected StepEvent ProgressionTime()
                {
                    // Elapsed session playtime since the level was constructed; e.g. created at
                    // 10.0 and finished at 42.5 sends 32.5.
                    float value = Ketchapp.MayoSDK.Analytics.sessionPlaytime - sessionPlaytimeStart;

                    levelEvent.CustomEvent("Step_" + index + "_" + "Time", value);
                    
                    return this;
                }
                
                public StepEvent Reset()
                {
                    levelEvent.CustomEvent("Step_" + index + "_Reset");

                    return this;
                }

                public StepEvent Skip()
                {
                    levelEvent.CustomEvent("Step_" + index + "_Skip");

                    return this;
                }
            }

            /// <summary>
            /// Returns the cached step for the index, creating it on first request; repeated calls
            /// return the same object, so every step fetched once keeps receiving the level-wide
            /// fan-out events.
            /// </summary>
            public StepEvent GetStep(int index)
            {
                if (stepEvents.ContainsKey(index))
                    return bStepEvent = stepEvents[index];
                else
                {
                    stepEvents.Add(index, new StepEvent(this, index, sessionPlaytimeStart));
                    
                    return bStepEvent = stepEvents[index];
                }
            }
            
            public LevelEvent CustomEvent(string eventName)
            {
                Analytics.CustomEvent(indexAndWorld + "_" + eventName);

                return this;
            }

            public LevelEvent CustomEvent(string eventName, float eventValue)
            {
                Analytics.CustomEvent(indexAndWorld + "_" + eventName, eventValue);

                return this;
            }

            protected float sessionPlaytimeStart;
            
            public LevelEvent ProgressionStart()
            {
                // Calls the outer static CustomEvent directly and, unlike completion and failure,
                // does not fan out to steps; with no id the name is e.g.
                // "2_3_ProgressionStart_Standard".
                Analytics.CustomEvent(indexAndWorld + "_ProgressionStart_" + (id == null ? "Standard" : id));

                return this;
            }


            public LevelEvent ProgressionComplete()
            {
                CustomEvent("ProgressionComplete_" + (id == null ? "Standard" : id));

                // Each step fetched so far gets its own completion event, whether or not that step
                // reported progress itself.
                foreach (var pair in stepEvents)
                {
                    CustomEvent("Step_" + pair.Key + "_" + "ProgressionComplete");
                }

                ProgressionTime();
                return this;
            }
            
            public LevelEvent ProgressionFailed()
            {
                CustomEvent("ProgressionFailed_" + (id == null ? "Standard" : id));

                foreach (var pair in stepEvents)
                {
                    CustomEvent("Step_" + pair.Key + "_" + "ProgressionFailed");
                }
                
                ProgressionTime();
                return this;
            }

            /// <summary>
            /// Sends one level Time event, then the same elapsed value once per cached step.
            /// </summary>
            protected void ProgressionTime()
            {
                float value = Ketchapp.MayoSDK.Analytics.sessionPlaytime - sessionPlaytimeStart;

                CustomEvent("Time", value);

                foreach (var pair in stepEvents)
                {
                    CustomEvent("Step_" + pair.Key + "_" + "Time", value);
                }
            }

            public LevelEvent Reset()
            {
                CustomEvent("Reset");
                foreach (var pair in stepEvents)
                {
                    CustomEvent("Step_" + pair.Key + "_" + "Reset");
                }

                return this;
            }

            public LevelEvent Skip()
            {
                CustomEvent("Skip");
                
                foreach (var pair in stepEvents)
                {
                    CustomEvent("Step_" + pair.Key + "_" + "Skip");
                }

                return this;
            }

            /// <summary>
            /// Money, Score, Progression, IncrementalUpgrade and IncrementalOfflineReward pass
            /// straight to the SDK with no level prefix; they only return this to keep chaining.
            /// </summary>
            public LevelEvent Money(int value, int valueInWallet)
            {
                Ketchapp.MayoSDK.Analytics.Money(value, valueInWallet);

                return this;
            }

            public LevelEvent Score(int value)
            {
                Ketchapp.MayoSDK.Analytics.Score(value);
                
                return this;
            }

            public LevelEvent Progression(int value)
            {
                Ketchapp.MayoSDK.Analytics.Progression(value);

                return this;
            }
            
            public LevelEvent PlayerPerformance(string name, int value)
            {
                // Performance names carry a "Level_" prefix on top of the index/world prefix,
                // unlike custom events.
                Ketchapp.MayoSDK.Analytics.PlayerPerformance("Level_" + indexAndWorld + "_" + name, value);
                
                return this;
            }
            public LevelEvent PlayerPerformance(string name, float value)
            {
                Ketchapp.MayoSDK.Analytics.PlayerPerformance("Level_" + indexAndWorld + "_" + name, value);
                
                return this;
            }
            public LevelEvent PlayerPerformance(string name, string value)
            {
                Ketchapp.MayoSDK.Analytics.PlayerPerformance("Level_" + indexAndWorld + "_" + name, value);
                
                return this;
            }

            public LevelEvent IncrementalUpgrade(string name, int level)
            {
                Ketchapp.MayoSDK.Analytics.IncrementalUpgrade(name, level);

                return this;
            }

            public LevelEvent IncrementalOfflineReward(int value)
            {
                Ketchapp.MayoSDK.Analytics.IncrementalOfflineReward(value);

                return this;
            }
        }

        /// <summary>
        /// Process-wide cache of level builders keyed by level index; entries are only ever added.
        /// </summary>
        private static Dictionary<int, LevelEvent> levelEvents = new Dictionary<int, LevelEvent>();

        private static LevelEvent bLevelEvent;

        private static Ketchapp.MayoSDK.Analytics.Data m_data;

        private static Ketchapp.MayoSDK.Analytics.ILevel m_currentLevel;
        
        /// <summary>
        /// Replaces the current level only when none is set or the index differs, so a repeated
        /// call with the same number keeps any id set earlier; the other overloads always build a
        /// new Level.
        /// </summary>
        public static void SetLevel(int levelNumber)
        {
            if (m_currentLevel == null || m_currentLevel.index != levelNumber)
            {
                m_currentLevel = new Ketchapp.MayoSDK.Analytics.Level
                {
                    index = levelNumber
                };
            }
        }

        public static void SetLevel(int levelNumber, string levelIdentifier)
        {
            m_currentLevel = new Ketchapp.MayoSDK.Analytics.Level()
            {
                index = levelNumber,
                id = levelIdentifier
            };
        }

        public static void SetLevel(string levelIdentifier)
        {
            m_currentLevel = new Ketchapp.MayoSDK.Analytics.Level()
            {
                id = levelIdentifier
            };
        }

        public static void ProgressionStart(Ketchapp.MayoSDK.Analytics.ProgressionEvent progressionEvent = null)
        {
            Ketchapp.MayoSDK.Analytics.ProgressionStart(progressionEvent);
        }

        public static void ProgressionCompleted(Ketchapp.MayoSDK.Analytics.ProgressionEndEvent progressionEndEvent = null)
        {
            Ketchapp.MayoSDK.Analytics.ProgressionComplete(progressionEndEvent);
        }

        public static void ProgressionFailed(Ketchapp.MayoSDK.Analytics.ProgressionEndEvent progressionEndEvent = null)
        {
            Ketchapp.MayoSDK.Analytics.ProgressionFailed(progressionEndEvent);
        }

        public static void CustomEvent(string eventId)
        {
            // Passing null selects the Data overload, since null cannot convert to float, so the
            // event is sent with no payload.
            CustomEvent(eventId, null);
        }

        public static void CustomEvent(string eventId, float eventValue)
        {
            // The value is stored under the key "value"; m_data is overwritten on every call.
            m_data = new Ketchapp.MayoSDK.Analytics.Data();
            m_data.SetValue("value", eventValue);
            CustomEvent(eventId, m_data);
        }

        public static void CustomEvent(string eventId, Ketchapp.MayoSDK.Analytics.Data eventValue)
        {
            var cutomEvent = new Ketchapp.MayoSDK.Analytics.CustomEvent(eventId, eventValue);
            cutomEvent.SendEvent();
        }

        /// <summary>
        /// The id matters only on the first call for an index; later calls return the cached
        /// LevelEvent and ignore the id argument.
        /// </summary>
        public static LevelEvent GetLevel(int index, string id = "")
        {
            if (levelEvents.ContainsKey(index))
                return bLevelEvent = levelEvents[index];
            else
            {
                levelEvents.Add(index, new LevelEvent(index, id));

                return bLevelEvent = levelEvents[index];
            }
        }
    }
}
