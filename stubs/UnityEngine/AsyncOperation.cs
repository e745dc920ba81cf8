// Stand-in for Unity's AsyncOperation: a scene load or unload run by SceneManager over the next frames.
using System;

namespace UnityEngine
{
    public partial class AsyncOperation
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        /// <summary>While false, a load waits at progress 0.9 and its scene does not become loaded.</summary>
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
