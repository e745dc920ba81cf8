using System;
using UnityEngine;

namespace DalbeNix.Core.DesignPatterns
{
    /// <summary>
    /// One instance per type: the first to wake is Instance and later ones are destroyed.
    /// [Singleton(autoInitialize: true)] makes Instance create its own GameObject when none exists;
    /// dontDestroyOnLoad keeps it across scene loads.
    /// </summary>
    public abstract class Singleton<T> : SingletonBase<T> where T : Singleton<T>
    {
        private static readonly SingletonAttribute attribute =
            (SingletonAttribute) Attribute.GetCustomAttribute(typeof(T), typeof(SingletonAttribute));

        private static T instance;
        private bool stayOnSceneChange;

        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<T>();
                if (instance == null && attribute != null && attribute.autoInitialize)
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }

        public static T I => Instance;

        public bool StayOnSceneChange
        {
            get => stayOnSceneChange;
            set
            {
                stayOnSceneChange = value;
                if (value)
                    DontDestroyOnLoad(gameObject);
            }
        }

        protected virtual void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = (T) this;
            if (attribute != null && attribute.dontDestroyOnLoad)
                StayOnSceneChange = true;
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }
    }

    /// <summary>
    /// Gives a singleton's static members its instance under the name Singleton.
    /// </summary>
    public abstract class SingletonBase<T> : MonoBehaviour where T : Singleton<T>
    {
        protected static T Singleton => Singleton<T>.Instance;
    }

    /// <summary>
    /// A singleton that creates itself on the first use of Instance.
    /// </summary>
    [Singleton(autoInitialize: true)]
    public abstract class SingletonAutoInitialize<T> : Singleton<T> where T : SingletonAutoInitialize<T>
    {
    }

    /// <summary>
    /// A settings asset whose loaded instance is Instance.
    /// </summary>
    public abstract class SingletonScriptableObject<T> : ScriptableObject where T : SingletonScriptableObject<T>
    {
        public static T Instance { get; private set; }

        protected virtual void OnEnable()
        {
            Instance = (T) this;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SingletonAttribute : Attribute
    {
        public readonly bool autoInitialize;
        public readonly bool dontDestroyOnLoad;

        public SingletonAttribute(bool autoInitialize = false, bool dontDestroyOnLoad = false)
        {
            this.autoInitialize = autoInitialize;
            this.dontDestroyOnLoad = dontDestroyOnLoad;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SingletonScriptableObjectAttribute : Attribute
    {
    }
}
