/*
 * Singleton whose first Awake reads the version and runs patch notes, then passes the previous and
 * current versions to a registered callback when an update was found.
 */
using System;
using UnityEngine;

namespace DalbeNix.Core.Helpers
{
    [ScriptExecutionOrder(-50404)]
    public partial class AppVersion : DesignPatterns.SingletonAutoInitialize<AppVersion>
    {
        private static bool hasBeenUpdated;
        private static string previousVersion;
        private static string currentVersion;

        protected Action<string, string> whenUpdated;

        /// <summary>
        /// Static, so GetVersion and PatchNotes run only once even if Awake runs on several
        /// instances.
        /// </summary>
        private static bool isInitialized;

        public void WhenUpdated(Action<string, string> _whenUpdated)
        {
            // Replaces any earlier callback; if an update was already found, it fires immediately.
            whenUpdated = _whenUpdated;

            if (whenUpdated != null && hasBeenUpdated)
            {
                whenUpdated(previousVersion, currentVersion);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (isInitialized == false)
            {
                isInitialized = true;
                GetVersion();
                PatchNotes();
            }
        }
    }
}
