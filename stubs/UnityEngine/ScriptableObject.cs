// Stand-in for Unity's ScriptableObject: a data object; CreateInstance calls Awake and OnEnable.
using System;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Serialized.Fill(Activator.CreateInstance(type, true));
            EngineLoop.Enable(so);
            return so;
        }
    }
}
