using System;

namespace DalbeNix.Core.Save {
    /// <summary>
    /// File settings a save data asset can hold.
    /// </summary>
    [Serializable]
    public class FileConfiguration {
    }
}
