// Stand-in for the publisher SDK's dependency locator: one instance per service type.
using System;
using System.Collections.Generic;

namespace Ketchapp.Mayo.Dependencies
{
    public static partial class Dependencies
    {
        static readonly Dictionary<Type, object> s_Services = new Dictionary<Type, object>();

        public static T Get<T>() where T : new()
        {
            if (!s_Services.TryGetValue(typeof(T), out object service)) s_Services[typeof(T)] = service = new T();
            return (T)service;
        }
    }
}
