using System;
using Core.DesignPatterns;
using DalbeNix.Core.DesignPatterns;
using DalbeNix.Core.Utils;
using DalbeNix.MayoManager.Analytics;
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
        }

        protected void Update()
        {
        }
    }
}
