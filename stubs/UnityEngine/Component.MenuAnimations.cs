// Stand-in for Unity's Component.GetComponents: forwards to its GameObject.
namespace UnityEngine
{
    public partial class Component
    {
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
    }
}
