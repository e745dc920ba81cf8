/*
 * GameObject helpers that fetch or add a component by type, optionally copying another component's
 * values onto it through CopyFieldsOf. They also set a layer on an object or its whole hierarchy,
 * and find the component of a type nearest a point.
 */
using System;
using UnityEngine;
using System.Linq;
using Object = UnityEngine.Object;

namespace DalbeNix.Core.Extensions
{
    public static class GameObjectX
    {
        public static T CopyComponent<T>(this GameObject gameObject, T componentToCopy) where T : Component
        {
            Type type = componentToCopy.GetType();
            Component component;
            // A component already found for that type is reused, so its values are overwritten
            // instead of a second one being added.
            if (gameObject.TryGetComponent(type, out component) == false)
                component = gameObject.AddComponent(type);
            return component.CopyFieldsOf(componentToCopy);
        }

        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            Type type = typeof(T);
            Component component;
            if (gameObject.TryGetComponent(type, out component) == false)
                component = gameObject.AddComponent(type);
            return component as T;
        }

        public static void SetLayer(this GameObject gameObject, int layer, bool recursively = false)
        {
            gameObject.layer = layer;
            if (recursively && gameObject.transform.childCount > 0)
            {
                for (int i = 0; i < gameObject.transform.childCount; i++)
                {
                    // Each child recurses with the same arguments, so every descendant is reached
                    // depth first.
                    gameObject.transform.GetChild(i).gameObject.SetLayer(layer, recursively);
                }
            }
        }

        public static T FindClosestObjectsOfType<T>(Vector3 center) where T : Component
        {
            // Squared distance orders the same as distance without a square root; FirstOrDefault
            // gives null when nothing of type T is found.
            return Object.FindObjectsByType<T>(FindObjectsSortMode.None)
                           .OrderBy(go => (go.transform.position - center).sqrMagnitude)
                           .FirstOrDefault();
        }
    }
}
