// Stand-in for Unity's GameObject.GetComponents: every component of the type on this object.
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject
    {
        public T[] GetComponents<T>() => m_components.OfType<T>().ToArray();
    }
}
