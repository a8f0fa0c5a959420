// Small working replacement for Jotunn, the Valheim modding library: only what AG Tweaks, the start and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jotunn.Configs;
using Jotunn.Entities;
using UnityEngine;

namespace Jotunn
{
    public static class Logger
    {
        public static void LogWarning(object data)
        {
            Console.Error.WriteLine($"[Warning] {data}");
        }
    }
}

namespace Jotunn.Configs
{
    public class RecipeConfig
    {
        public string Name;
        public string Item;
        public string CraftingStation;
        public int MinStationLevel;
        public List<RequirementConfig> Requirements = new List<RequirementConfig>();

        public void AddRequirement(RequirementConfig requirement)
        {
            Requirements.Add(requirement);
        }
    }

    public class RequirementConfig
    {
        public string Item;
        public int Amount;
        public int AmountPerLevel;

        /// <summary>
        /// The recover flag is ignored in this stub. Jotunn's RequirementConfig keeps it in its
        /// Recover field.
        /// </summary>
        public RequirementConfig(string item, int amount, int amountPerLevel, bool recover)
        {
            Item = item;
            Amount = amount;
            AmountPerLevel = amountPerLevel;
        }
    }
}

namespace Jotunn.Entities
{
    public class CustomItem
    {
        public GameObject ItemPrefab;

        /// <summary>
        /// fixReference is ignored here. In Jotunn it asks for the prefab's mock references to be
        /// swapped for the vanilla objects.
        /// </summary>
        public CustomItem(GameObject itemPrefab, bool fixReference)
        {
            ItemPrefab = itemPrefab;
        }
    }

    public class CustomRecipe
    {
        public RecipeConfig Config;

        public CustomRecipe(RecipeConfig config)
        {
            Config = config;
        }
    }

    public class CustomStatusEffect
    {
        public StatusEffect StatusEffect;

        public CustomStatusEffect(StatusEffect statusEffect, bool fixReference)
        {
            StatusEffect = statusEffect;
        }
    }

    public class CustomLocalization
    {
        // Each language's words by their token.
        public Dictionary<string, Dictionary<string, string>> Translations = new Dictionary<string, Dictionary<string, string>>();

        public void AddTranslation(string language, Dictionary<string, string> words)
        {
            Translations.TryAdd(language, new Dictionary<string, string>());
            foreach (KeyValuePair<string, string> word in words)
            {
                Translations[language][word.Key] = word.Value;
            }
        }
    }
}

namespace Jotunn.Managers
{
    public class PrefabManager
    {
        public static event Action OnVanillaPrefabsAvailable;

        // Called by the game once its prefabs are loaded.
        public static void InvokeOnVanillaPrefabsAvailable()
        {
            OnVanillaPrefabsAvailable?.Invoke();
        }

        public static class Cache
        {
            // The loaded GameObject, component or ScriptableObject of type T with that name, or null.
            public static T GetPrefab<T>(string name) where T : UnityEngine.Object
            {
                return UnityEngine.Object.All.OfType<T>().FirstOrDefault(prefab => prefab.name == name);
            }
        }
    }

    // Keeps the items, recipes and status effects that mods add.
    public class ItemManager
    {
        public static ItemManager Instance { get; } = new ItemManager();

        public List<CustomItem> Items = new List<CustomItem>();
        public List<CustomRecipe> Recipes = new List<CustomRecipe>();
        public List<CustomStatusEffect> StatusEffects = new List<CustomStatusEffect>();

        /// <summary>
        /// This stub adds with no checks, so a duplicate is kept twice. Jotunn's AddItem refuses an
        /// invalid or already added item and returns a bool.
        /// </summary>
        public void AddItem(CustomItem item)
        {
            Items.Add(item);
        }

        public void AddRecipe(CustomRecipe recipe)
        {
            Recipes.Add(recipe);
        }

        public void AddStatusEffect(CustomStatusEffect statusEffect)
        {
            StatusEffects.Add(statusEffect);
        }
    }

    public class LocalizationManager
    {
        public static LocalizationManager Instance { get; } = new LocalizationManager();

        private readonly CustomLocalization localization = new CustomLocalization();

        public CustomLocalization GetLocalization()
        {
            return localization;
        }
    }
}

namespace Jotunn.Utils
{
    public static class AssetUtils
    {
        // Loads the assembly's embedded resource whose name ends with the bundle's name.
        public static AssetBundle LoadAssetBundleFromResources(string bundleName, Assembly resourceAssembly)
        {
            string resource = resourceAssembly.GetManifestResourceNames().First(name => name.EndsWith(bundleName));
            return AssetBundle.LoadFromStream(resourceAssembly.GetManifestResourceStream(resource));
        }
    }

    public enum CompatibilityLevel
    {
        EveryoneMustHaveMod
    }

    public enum VersionStrictness
    {
        Minor
    }

    public class NetworkCompatibility : Attribute
    {
        public NetworkCompatibility(CompatibilityLevel enforceModOnClients, VersionStrictness enforceSameVersion)
        {
        }
    }
}

namespace Jotunn.Extensions
{
    public static class GameObjectExtensions
    {
    }
}
