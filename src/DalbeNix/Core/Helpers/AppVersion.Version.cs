using UnityEngine;

namespace DalbeNix.Core.Helpers
{
    public partial class AppVersion
    {
        private const string versionKey = "AppVersion";

        /// <summary>
        /// Compares the running version with the one the last run stored, then stores it.
        /// </summary>
        private void GetVersion()
        {
            currentVersion = Application.version;
            previousVersion = PlayerPrefs.GetString(versionKey, currentVersion);
            hasBeenUpdated = previousVersion != currentVersion;
            PlayerPrefs.SetString(versionKey, currentVersion);
            PlayerPrefs.Save();
        }

        private void PatchNotes() { }
    }
}
