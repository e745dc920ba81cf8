// Stand-in for Unity's MonoBehaviour.StartCoroutine(string): starts this behaviour's coroutine method of that name.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour
    {
        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null));
    }
}
