// Stand-in for the Unity engine: only what AG Tweaks, the start and the tests call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // Every object made, so that it can be found again by type and name, as Resources.FindObjectsOfTypeAll does.
        internal static readonly List<Object> All = new List<Object>();

        public string name;

        public Object()
        {
            All.Add(this);
        }
    }

    public class GameObject : Object
    {
        public GameObject()
        {
        }

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Makes the component under this object's name and runs its Awake, as the engine does.
        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            // The name is copied once here. In Unity a component's name always follows its
            // GameObject's name, even after a later rename.
            component.name = name;
            component.gameObject = this;
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
    }

    public class MonoBehaviour : Component
    {
    }

    public class ScriptableObject : Object
    {
    }

    // The bundle is a text file naming its assets, one a line; each asset loads as a new object of the type asked for.
    public class AssetBundle : Object
    {
        private HashSet<string> assets;

        public static AssetBundle LoadFromStream(Stream stream)
        {
            using StreamReader reader = new StreamReader(stream);
            return new AssetBundle { assets = reader.ReadToEnd().Split('\n').Select(line => line.Trim()).ToHashSet() };
        }

        public T LoadAsset<T>(string name) where T : Object, new()
        {
            return assets.Contains(name) ? new T { name = name } : null;
        }
    }

    public static class Debug
    {
    }
}
