// The start: plays the game's part, so that every job of AG Tweaks runs, and prints what a player would find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using Jotunn.Configs;
using Jotunn.Managers;
using UnityEngine;

/// <summary>
/// Plays the game's side for the example and the tests. Start must run first: the plugin's Awake
/// runs while it is loaded, the vanilla prefabs are made after that, and only then is the
/// prefabs-ready event raised, so whatever the plugin does on that event finds them all.
/// </summary>
public static class Game
{
    // Starts the plugin as BepInEx does, makes the vanilla prefabs and tells the plugin of them, as Jotunn does.
    public static BepInPlugin Start()
    {
        // Single throws unless the CydaRel assembly holds exactly one class marked [BepInPlugin].
        BepInPlugin plugin = Chainloader.Start(Assembly.Load("CydaRel")).Single();
        MakePrefabs();
        PrefabManager.InvokeOnVanillaPrefabsAvailable();
        return plugin;
    }

    // The vanilla prefabs that the plugin looks up, under the game's names.
    public static void MakePrefabs()
    {
        // Tree adds Wood, FineWood and then the seeds, so on every tree index 0 is Wood, 1 is
        // FineWood and 2 is the seed item.
        Tree("Birch1", "BirchSeeds");
        Tree("Birch2", "BirchSeeds");
        Tree("Oak1", "Acorn");
        // These are bare GameObjects with no component, so they can be found by name only as
        // GameObject, not as any component type.
        new GameObject("QueenBee");
        new GameObject("RoundLog");
        new GameObject("Softtissue");
        Item("WolfMeat");
        Item("Bronze");
        // The arguments are the recipe name, the amount made, then (item, amount) pairs.
        // Recipe_Bronze5 makes 5 Bronze from 10 Copper and 5 Tin.
        Recipe("Recipe_Bronze5", 5, ("Copper", 10), ("Tin", 5));
        Recipe("Recipe_Bronze", 1, ("Copper", 2), ("Tin", 1));
        Recipe("Recipe_MeatPlatter", 1, ("SerpentMeat", 1), ("ChickenMeat", 1), ("HareMeat", 1));
        Recipe("Recipe_SharpeningStone", 1, ("Grausten", 4));
        // Both birds keep the DropTable defaults, so each drops 1-1 until something changes it.
        new GameObject("Seagal").AddComponent<DropOnDestroyed>();
        new GameObject("Crow").AddComponent<DropOnDestroyed>();
        // Every creature drop starts at amount 1-1 and chance 1, with m_levelMultiplier set.
        // Greydwarf has four drops, so only the shaman and the elite have a fifth drop at index 4.
        Creature("Greydwarf", "Wood", "Stone", "Resin", "GreydwarfEye");
        Creature("Greydwarf_Shaman", "Wood", "Resin", "GreydwarfEye", "AncientSeed", "TrophyGreydwarfShaman");
        Creature("Greydwarf_Elite", "Wood", "Resin", "GreydwarfEye", "AncientSeed", "TrophyGreydwarfBrute");
        Creature("Gjall", "Bilebag", "TrophyGjall");
        // The stonecutter's resources are Wood at index 0 and Iron at index 1.
        new GameObject("piece_stonecutter").AddComponent<Piece>().m_resources = Requirements(("Wood", 10), ("Iron", 2));
        new GameObject("blackforge").AddComponent<Piece>();
        new GameObject("cauldron_ext5_mortarandpestle").AddComponent<Piece>();
        new GameObject("piece_artisanstation").AddComponent<CraftingStation>();
    }

    // A few biomes with some of the game's weathers, each at weight 1, set up by EnvMan.
    public static List<BiomeEnvSetup> SetUpBiomes()
    {
        // Each call builds new biome objects with every weight at 1 and runs them through a new
        // EnvMan. Two calls never share weights.
        List<BiomeEnvSetup> biomes = new List<BiomeEnvSetup>
        {
            Biome("Meadows", "Clear", "LightRain", "Misty"),
            Biome("BlackForest", "Clear", "Rain", "ThunderStorm", "Misty"),
            Biome("Ocean", "Clear", "Rain", "ThunderStorm")
        };
        EnvMan envMan = new EnvMan();
        // AppendBiomeSetup runs once for each biome, in list order.
        biomes.ForEach(envMan.AppendBiomeSetup);
        return biomes;
    }

    private static void Tree(string name, string seeds)
    {
        TreeBase tree = new GameObject(name).AddComponent<TreeBase>();
        foreach (string item in new[] { "Wood", "FineWood", seeds })
        {
            tree.m_dropWhenDestroyed.m_drops.Add(new DropTable.DropData { m_item = new GameObject(item), m_stackMin = 1, m_stackMax = 1, m_weight = 1f });
        }
    }

    private static ItemDrop Item(string name)
    {
        return new GameObject(name).AddComponent<ItemDrop>();
    }

    private static Piece.Requirement[] Requirements(params (string item, int amount)[] resources)
    {
        // Each requirement gets a new ItemDrop GameObject, so one name such as Wood can exist many
        // times. A lookup by name returns the first one made.
        return resources.Select(resource => new Piece.Requirement { m_resItem = Item(resource.item), m_amount = resource.amount }).ToArray();
    }

    private static void Recipe(string name, int amount, params (string item, int amount)[] resources)
    {
        // A Recipe is a ScriptableObject whose constructor records it in Object.All, so it can
        // still be found by name after the reference here is dropped.
        new Recipe { name = name, m_amount = amount, m_resources = Requirements(resources) };
    }

    private static void Creature(string name, params string[] drops)
    {
        // Each drop prefab is a new GameObject that keeps the Drop defaults.
        new GameObject(name).AddComponent<CharacterDrop>().m_drops = drops.Select(drop => new CharacterDrop.Drop { m_prefab = new GameObject(drop) }).ToList();
    }

    private static BiomeEnvSetup Biome(string name, params string[] weathers)
    {
        return new BiomeEnvSetup { m_name = name, m_environments = weathers.Select(weather => new EnvEntry { m_environment = weather }).ToList() };
    }

    public static void Main()
    {
        BepInPlugin plugin = Start();
        Console.WriteLine($"{plugin.Name} {plugin.Version}");
        foreach (string name in new[] { "Birch1", "Birch2", "Oak1" })
        {
            DropTable table = Get<TreeBase>(name).m_dropWhenDestroyed;
            Print($"{name}: chance {table.m_dropChance}, drops", table.m_drops.Select(d => $"{d.m_item.name} x{d.m_stackMin}-{d.m_stackMax} w{d.m_weight}"));
        }
        foreach (string name in new[] { "Recipe_Bronze5", "Recipe_Bronze", "Recipe_MeatPlatter" })
        {
            Recipe recipe = Get<Recipe>(name);
            Print($"{name}: makes {recipe.m_amount} from", recipe.m_resources.Select(Resource));
        }
        foreach (string name in new[] { "Seagal", "Crow" })
        {
            DropTable table = Get<DropOnDestroyed>(name).m_dropWhenDestroyed;
            Console.WriteLine($"{name} drops {table.m_dropMin}-{table.m_dropMax}");
        }
        foreach (string name in new[] { "Greydwarf", "Greydwarf_Shaman", "Greydwarf_Elite", "Gjall" })
        {
            Print($"{name}:", Get<CharacterDrop>(name).m_drops.Select(d => $"{d.m_prefab.name} x{d.m_amountMin}-{d.m_amountMax} at {d.m_chance}{(d.m_levelMultiplier ? " per level" : "")}"));
        }
        Print($"Recipe_SharpeningStone enabled: {Get<Recipe>("Recipe_SharpeningStone").m_enabled}; piece_stonecutter:", Get<Piece>("piece_stonecutter").m_resources.Select(Resource));
        foreach (RecipeConfig recipe in ItemManager.Instance.Recipes.Select(r => r.Config))
        {
            Print($"Added recipe for {recipe.Item} at {recipe.CraftingStation} level {recipe.MinStationLevel}:", recipe.Requirements.Select(r => $"{r.Item} {r.Amount} (+{r.AmountPerLevel} a level)"));
        }
        foreach (string name in new[] { "blackforge", "cauldron_ext5_mortarandpestle" })
        {
            // The null-conditional prints an empty name when no crafting station has been set.
            Console.WriteLine($"{name} needs {Get<Piece>(name).m_craftingStation?.name}");
        }
        // StatusEffects[0] throws if the plugin added no status effect.
        Print("Added:", ItemManager.Instance.Items.Select(i => i.ItemPrefab.name).Append(ItemManager.Instance.StatusEffects[0].StatusEffect.name));
        // The indexer throws KeyNotFoundException if no English words were added.
        Print("English:", LocalizationManager.Instance.GetLocalization().Translations["English"].Select(w => $"{w.Key} = {w.Value}"));
        // SetUpBiomes builds new biomes here, so they are not the objects any test looked at.
        foreach (BiomeEnvSetup biome in SetUpBiomes())
        {
            Print($"{biome.m_name}:", biome.m_environments.Select(e => $"{e.m_environment} {e.m_weight}"));
        }
    }

    // A loaded prefab by its name, as the plugin finds it.
    public static T Get<T>(string name) where T : UnityEngine.Object
    {
        // A GameObject and its components share one name, so the type argument picks which one
        // comes back: Get<TreeBase>("Birch1") gives the component, not its GameObject.
        return PrefabManager.Cache.GetPrefab<T>(name);
    }

    private static string Resource(Piece.Requirement resource)
    {
        return $"{resource.m_resItem.name} x{resource.m_amount}";
    }

    private static void Print(string head, IEnumerable<string> parts)
    {
        Console.WriteLine($"{head} {string.Join(", ", parts)}");
    }
}
