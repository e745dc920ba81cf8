/*
 * Marks a field as a remote config, with an optional key and description; RemoteConfigMaster uses
 * Key in place of the field name only when it is non-null.
 */
using System;

namespace DalbeNix.RemoteConfigs
{
    [AttributeUsage(AttributeTargets.Field)]
    public class RemoteConfigAttribute : Attribute
    {
        private string key;
        public string Key => key;

        private string description;
        public string Description => description;

        /// <summary>Without a key the field's name is used.</summary>
        public RemoteConfigAttribute(string key = null, string description = null)
        {
            this.key = key;
            this.description = description;
        }
    }
}
