/*
 * Totals wall-clock seconds across frames: Start sets a baseline time, and each Update adds the
 * time since the last reading, then moves the baseline forward.
 */
using System;
using DalbeNix.Core.DesignPatterns;
using UnityEngine;

namespace DalbeNix.MayoManager.Utils
{
    public class AnalyticsTime : SingletonAutoInitialize<AnalyticsTime>
    {
        protected DateTime previousDateTimeNow;
        protected TimeSpan timeSpan;
        protected float sessionPlaytime;

        /// <summary>
        /// Read-only to callers; only this class and subclasses change the value.
        /// </summary>
        public float SessionPlaytime => sessionPlaytime;

        protected void Start()
        {
            previousDateTimeNow = DateTime.Now;
        }

        protected void Update()
        {
            // Uses the system clock, not frame time, so any long gap between frames is added whole
            // on the next Update.
            timeSpan = DateTime.Now - previousDateTimeNow;
            previousDateTimeNow = DateTime.Now;
            sessionPlaytime += (float)timeSpan.TotalSeconds;
        }
    }
}
