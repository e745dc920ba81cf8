// Stand-in for the publisher SDK's analytics: there is no analytics server here; every event is
// written to the log ("[Analytics] <event> <values>").
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ketchapp.MayoSDK
{
    public static partial class Analytics
    {
        public interface ILevel
        {
            int index { get; }
        }

        public partial class Level : ILevel
        {
            public int index { get; set; }
            public string id { get; set; }
        }

        public partial class ProgressionEvent { }

        public partial class ProgressionEndEvent { }

        public partial class Data
        {
            readonly Dictionary<string, float> m_values = new Dictionary<string, float>();

            public void SetValue(string key, float value) => m_values[key] = value;

            public override string ToString() => string.Join(" ", m_values.Select(v => v.Key + "=" + v.Value));
        }

        public partial class CustomEvent
        {
            readonly string m_eventId;
            readonly Data m_data;

            public CustomEvent(string eventId, Data data)
            {
                m_eventId = eventId;
                m_data = data;
            }

            public void SendEvent() => Send(m_eventId, m_data);
        }

        /// <summary>Seconds played in this session (the engine loop's real time).</summary>
        public static float sessionPlaytime => Time.realtimeSinceStartup;

        public static void Money(int value, int valueInWallet) => Send("Money", value, valueInWallet);
        public static void Score(int value) => Send("Score", value);
        public static void Progression(int value) => Send("Progression", value);
        public static void PlayerPerformance(string name, int value) => Send("PlayerPerformance", name, value);
        public static void PlayerPerformance(string name, float value) => Send("PlayerPerformance", name, value);
        public static void PlayerPerformance(string name, string value) => Send("PlayerPerformance", name, value);
        public static void IncrementalUpgrade(string name, int level) => Send("IncrementalUpgrade", name, level);
        public static void IncrementalOfflineReward(int value) => Send("IncrementalOfflineReward", value);
        public static void ProgressionStart(ProgressionEvent progressionEvent) => Send("ProgressionStart");
        public static void ProgressionComplete(ProgressionEndEvent progressionEndEvent) => Send("ProgressionComplete");
        public static void ProgressionFailed(ProgressionEndEvent progressionEndEvent) => Send("ProgressionFailed");

        static void Send(string eventId, params object[] values)
            => Debug.Log(("[Analytics] " + eventId + " " + string.Join(" ", values)).TrimEnd());
    }
}
