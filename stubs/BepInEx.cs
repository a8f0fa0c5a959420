// Stand-in for BepInEx, the plugin loader: the attributes AG Tweaks carries and the loader's start of a plugin.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour
    {
    }

    public class BepInPlugin : Attribute
    {
        public string Name;
        public string Version;

        /// <summary>
        /// The stub drops GUID and keeps Version as text. BepInEx keeps the GUID and parses the
        /// version into a System.Version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.Name = Name;
            this.Version = Version;
        }
    }

    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency
        }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
        }
    }

    public static class Chainloader
    {
        // Starts each class marked [BepInPlugin] in the assembly on a new GameObject; gives back what each is.
        public static List<BepInPlugin> Start(Assembly assembly)
        {
            List<BepInPlugin> started = new List<BepInPlugin>();
            foreach (Type type in assembly.GetTypes())
            {
                BepInPlugin plugin = type.GetCustomAttribute<BepInPlugin>();
                if (plugin != null)
                {
                    new GameObject(plugin.Name).AddComponent(type);
                    started.Add(plugin);
                }
            }
            return started;
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
    }
}
