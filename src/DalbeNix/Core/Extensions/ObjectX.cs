using UnityEngine;
using Object = UnityEngine.Object;

namespace DalbeNix.Core.Extensions
{
    public static class ObjectX
    {
        public static T SafeDestroy<T>(T obj, bool forceImmediate = false) where T : Object
        {
            if (obj != null)
            {
#if UNITY_EDITOR
                if (!Application.isPlaying || forceImmediate)
                {
                    Object.DestroyImmediate(obj);
                }
                else
#endif
                {
                    Object.Destroy(obj);
                }
            }
            return null;
        }

    }
}
