using System;
using DalbeNix.Core.Save;

namespace DalbeNix.UnlockZone
{
    public static class ZoneUtils
    {
        /// <summary>
        /// One zone's save, kept by DataManager under the zone's account id.
        /// </summary>
        public class ZoneSaveData : SaveData<ZoneSaveData>
        {
            public UnlockZoneData unlockZoneData = new UnlockZoneData();
        }

        [Serializable]
        public class UnlockZoneData
        {
            public int level;
            public bool IsActive;
        }

        /// <summary>
        /// A value that tells its listeners when it changes.
        /// </summary>
        public class ObservableValue<T>
        {
            private T _value;

            public event Action<T> OnValueChanged;

            public T Value
            {
                get => _value;
                set
                {
                    if (Equals(_value, value))
                        return;
                    _value = value;
                    OnValueChanged?.Invoke(value);
                }
            }
        }
    }
}
