// Stand-in for the engine (UnityEngine): objects, game objects with components, and the game's Resources folder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>An object converts to true when it exists.</summary>
        public static implicit operator bool(Object obj) => !(obj is null);
    }

    public class Component : Object
    {
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        internal static int constructing;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds a new component of the type and runs its Awake, as the engine does.</summary>
        public Component AddComponent(Type type)
        {
            Component component;
            constructing++;
            try { component = (Component)Activator.CreateInstance(type); }
            finally { constructing--; }
            components.Add(component);
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = RoR2.GameAssets.Create();

        /// <summary>The game's asset at the path, the same one at every call, or null where the game has none.
        /// Like the engine, it refuses to load while a component is being constructed.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (GameObject.constructing > 0)
                throw new InvalidOperationException("Load is not allowed to be called from a MonoBehaviour constructor or field initializer; call it in Awake");
            return assets.TryGetValue(path, out Object asset) ? asset as T : null;
        }
    }
}
