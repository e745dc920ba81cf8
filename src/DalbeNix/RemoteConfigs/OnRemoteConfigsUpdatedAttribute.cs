using System;

namespace DalbeNix.RemoteConfigs
{
    /// <summary>
    /// Marks a static method to run when the remote configs are updated.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class OnRemoteConfigsUpdatedAttribute : Attribute
    {
    }
}
