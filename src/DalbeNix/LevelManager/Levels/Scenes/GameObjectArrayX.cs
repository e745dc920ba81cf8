using UnityEngine;

namespace DalbeNix.LevelManager.Levels.Scenes
{
    public static class GameObjectArrayX
    {
        /// <summary>
        /// The first component of type T found on the given objects, in order; default when none has one.
        /// </summary>
        public static T GetComponent<T>(this GameObject[] gameObjects)
        {
            foreach (var gameObject in gameObjects)
            {
                var component = gameObject.GetComponent<T>();
                if (component != null)
                    return component;
            }
            return default;
        }
    }
}
