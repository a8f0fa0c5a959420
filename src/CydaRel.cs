/*
 * Customizes a game through a BepInEx plugin built on Jotunn. Awake applies the Harmony patches in
 * this assembly and subscribes several handlers to Jotunn's vanilla-prefabs event. It then loads
 * an embedded asset bundle that registers two items and a status effect, and adds English text for
 * them. When the event fires later, the handlers edit cached vanilla prefabs in place: drop
 * tables, recipe amounts and ingredients, and crafting-station requirements. They also register
 * new recipes. A nested Harmony postfix lowers the weights of some weather environments while
 * biome environment setups are initialized.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System.Linq;
using System.Reflection;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using Logger = Jotunn.Logger;


namespace CydaRel
{
    /// <summary>
    /// Jotunn's compatibility check makes clients and server both carry this mod, with versions
    /// matching down to the minor number.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    [BepInDependency("com.jotunn.jotunn", BepInDependency.DependencyFlags.HardDependency)]

    internal class CydaRel : BaseUnityPlugin
    {
        /// <summary>
        /// Also used as the Harmony instance id in Awake.
        /// </summary>
        public const string PluginGUID = "tweakdev.CydaRel";
        public const string PluginName = "AG Tweaks";
        public const string PluginVersion = "1.0.6";

        /// <summary>
        /// Set by LoadBundle and left null if loading the resource fails.
        /// </summary>
        public AssetBundle AGTAssets;
        /// <summary>
        /// Registered as an item under "st_silver". The prized hammer recipe uses that name as an
        /// ingredient.
        /// </summary>
        private static GameObject AGToken;

        private static GameObject AG_Hammer;
        /// <summary>
        /// Wraps the bundle's stamina status effect so it can be registered with ItemManager.
        /// </summary>
        private CustomStatusEffect HammerStam;



        private CustomLocalization translate;

        private void Awake()
        {
            // PatchAll scans this assembly, so it picks up the nested Weather postfix.
            Harmony harmony = new Harmony(PluginGUID);
            harmony.PatchAll();
            // These handlers run only once vanilla prefabs exist, which is after Awake returns.
            // Because they change the cached prefabs themselves, every object later created from
            // those prefabs gets the changes.
            PrefabManager.OnVanillaPrefabsAvailable += UpdateTrees;
            PrefabManager.OnVanillaPrefabsAvailable += Bronze; 
            PrefabManager.OnVanillaPrefabsAvailable += MeatPlatter; 
            PrefabManager.OnVanillaPrefabsAvailable += Birds;
            PrefabManager.OnVanillaPrefabsAvailable += Greydwarfs;
            PrefabManager.OnVanillaPrefabsAvailable += Mistlands; 
            PrefabManager.OnVanillaPrefabsAvailable += PrizedHammer; 
            PrefabManager.OnVanillaPrefabsAvailable += EditStonecutter;
            PrefabManager.OnVanillaPrefabsAvailable += MistlandsSkipPrevention;
            // Runs synchronously here, so "st_silver" is registered before PrizedHammer adds a
            // recipe that needs it.
            LoadBundle();
            Localization();
        }
        private void LoadBundle()
        {
            try
            {
                // An exception at any step logs a warning and skips every registration after it in
                // this block.
                AGTAssets = AssetUtils.LoadAssetBundleFromResources("cydarel", Assembly.GetExecutingAssembly());
                AGToken = AGTAssets.LoadAsset<GameObject>("st_silver");

                AG_Hammer = AGTAssets.LoadAsset<GameObject>("AG_Hammer");

                // The true argument asks Jotunn to resolve mock references inside the bundled
                // prefab.
                ItemManager.Instance.AddItem(new CustomItem(AGToken, true));
                ItemManager.Instance.AddItem(new CustomItem(AG_Hammer, true));


                SE_Stats ag_hammer_stam = AGTAssets.LoadAsset<SE_Stats>("AG_Hammer_Stam");
                HammerStam = new CustomStatusEffect(ag_hammer_stam, true);
                ItemManager.Instance.AddStatusEffect(HammerStam);
            }
            catch (Exception e)
            {
                Logger.LogWarning($"Exception caught while loading bundle: {e}");
            }
        }

        private void Localization()
        {
            // Keys must match the tokens used by the bundled item and status effect prefabs, or
            // the raw tokens are shown.
            translate = LocalizationManager.Instance.GetLocalization();
            translate.AddTranslation("English", new Dictionary<string, string>()
            {
                {"item_ag_hammer", "AG Prized Hammer" },
                {"item_ag_hammer_description", "You are awarded this hammer for build mastery!" },

                {"se_ag_hammer_stam_name", "Hammer Time!" },
                {"se_ag_hammer_stam_tooltip", "This hammer, when equipped, gives 200% stamina regen" },

                { "st_silver", "AG Silver Token" },

                { "st_silver_description", "A token awarded to players during events to unlock special items from Fjordhall Studio." }

            });
        }

        /// <summary>
        /// Every index below assumes the vanilla order of each tree's drop list. Each entry is
        /// copied out, changed and written back to the same index.
        /// </summary>
        private void UpdateTrees()
        {
            // Changes Birch1 / 2 and Oak1 trees  to include
            // Higher drop rate when chopping (65%)
            // Queen bee as an extra drop (weight 0.3)
            TreeBase treeBirch = PrefabManager.Cache.GetPrefab<TreeBase>("Birch1");
            TreeBase treeBirch2 = PrefabManager.Cache.GetPrefab<TreeBase>("Birch2");
            TreeBase treeOak = PrefabManager.Cache.GetPrefab<TreeBase>("Oak1");

            // Per chop event, this sets the chance that anything drops at all.
            treeBirch.m_dropWhenDestroyed.m_dropChance = 0.65f;
            treeBirch2.m_dropWhenDestroyed.m_dropChance = 0.65f;
            treeOak.m_dropWhenDestroyed.m_dropChance = 0.65f;

            DropTable.DropData drop = treeBirch.m_dropWhenDestroyed.m_drops[2];
            drop.m_weight = 1.5f;
            treeBirch.m_dropWhenDestroyed.m_drops[2] = drop;

            drop = treeBirch2.m_dropWhenDestroyed.m_drops[2];
            drop.m_weight = 1.5f;
            treeBirch2.m_dropWhenDestroyed.m_drops[2] = drop;

            drop = treeOak.m_dropWhenDestroyed.m_drops[1];
            drop.m_weight = 1.5f;
            treeOak.m_dropWhenDestroyed.m_drops[1] = drop;

            // Entry 1 on the birches and entry 2 on the oak also get a larger stack, 2 to 4 items
            // per roll.
            drop = treeBirch.m_dropWhenDestroyed.m_drops[1];
            drop.m_weight = 1.5f;
            drop.m_stackMin = 2;
            drop.m_stackMax = 4;
            treeBirch.m_dropWhenDestroyed.m_drops[1] = drop;
            drop = treeBirch2.m_dropWhenDestroyed.m_drops[1];
            drop.m_weight = 1.5f;
            drop.m_stackMin = 2;
            drop.m_stackMax = 4;
            treeBirch2.m_dropWhenDestroyed.m_drops[1] = drop;
            drop = treeOak.m_dropWhenDestroyed.m_drops[2];
            drop.m_weight = 1.5f;
            drop.m_stackMin = 2;
            drop.m_stackMax = 4;
            treeOak.m_dropWhenDestroyed.m_drops[2] = drop;

            // Oak entry 0 is lowered to weight 0.5, which shifts its share toward the other
            // entries.
            DropTable.DropData oakDrop = treeOak.m_dropWhenDestroyed.m_drops[0];
            oakDrop.m_weight = 0.5f;
            treeOak.m_dropWhenDestroyed.m_drops[0] = oakDrop;

            // Starts from a copy of entry 2, which already holds the edits made above. Weight,
            // stack and item are then overwritten, so only the entry's other settings carry over.
            // Add appends to the end, so the index reads above stay valid.
            DropTable.DropData queenBeeDrop = treeBirch.m_dropWhenDestroyed.m_drops[2];
            queenBeeDrop.m_weight = 0.3f;
            queenBeeDrop.m_stackMax = 1;
            queenBeeDrop.m_stackMin = 1;
            queenBeeDrop.m_item = PrefabManager.Cache.GetPrefab<GameObject>("QueenBee");
            treeBirch.m_dropWhenDestroyed.m_drops.Add(queenBeeDrop);

            queenBeeDrop = treeBirch2.m_dropWhenDestroyed.m_drops[2];
            queenBeeDrop.m_weight = 0.3f;
            queenBeeDrop.m_stackMax = 1;
            queenBeeDrop.m_stackMin = 1;
            queenBeeDrop.m_item = PrefabManager.Cache.GetPrefab<GameObject>("QueenBee");
            treeBirch2.m_dropWhenDestroyed.m_drops.Add(queenBeeDrop);

            queenBeeDrop = treeOak.m_dropWhenDestroyed.m_drops[2];
            queenBeeDrop.m_weight = 0.3f;
            queenBeeDrop.m_stackMax = 1;
            queenBeeDrop.m_stackMin = 1;
            queenBeeDrop.m_item = PrefabManager.Cache.GetPrefab<GameObject>("QueenBee");
            treeOak.m_dropWhenDestroyed.m_drops.Add(queenBeeDrop);
        }

        /// <summary>
        /// Resource indices follow the vanilla order of each recipe's ingredient list.
        /// </summary>
        private void Bronze()
        {
            // Altering Bronze recipe amounts

            Recipe recipe1 = PrefabManager.Cache.GetPrefab<Recipe>("Recipe_Bronze5");
            // After this, Recipe_Bronze5 yields 4 bronze from 4 of its first resource and 2 of its
            // second.
            recipe1.m_amount = 4;
            recipe1.m_resources[0].m_amount = 4;
            recipe1.m_resources[1].m_amount = 2;

            Recipe recipe2 = PrefabManager.Cache.GetPrefab<Recipe>("Recipe_Bronze");
            // Recipe_Bronze becomes a one-to-one recipe: 1 of each resource gives 1 bronze.
            recipe2.m_amount = 1;
            recipe2.m_resources[0].m_amount = 1;
            recipe2.m_resources[1].m_amount = 1;
        }

        private void MeatPlatter()
        {
            // Uses wolf meat as the third ingredient

            Recipe recipe1 = PrefabManager.Cache.GetPrefab<Recipe>("Recipe_MeatPlatter");
            // Only the item is swapped. The amount already set on that requirement stays the same.
            recipe1.m_resources[2].m_resItem = PrefabManager.Cache.GetPrefab<ItemDrop>("WolfMeat");
        }

        private void NewEitr()
        {
            // Needs a cauldron at level 5 and costs 1 Sap and 2 Wisp to make one silver token.
            RecipeConfig ag_token = new RecipeConfig();
            ag_token.CraftingStation = "piece_cauldron";
            ag_token.Item = "st_silver";
            ag_token.MinStationLevel = 5;
            ag_token.AddRequirement(new RequirementConfig("Sap", 1, 0, false));
            ag_token.AddRequirement(new RequirementConfig("Wisp", 2, 0, false));
            ItemManager.Instance.AddRecipe(new CustomRecipe(ag_token));

            Smelter refinery = PrefabManager.Cache.GetPrefab<Smelter>("eitrrefinery");
            // Makes the refinery burn the item named "EnhancedSap_AGT" as fuel in place of its
            // vanilla fuel.
            refinery.m_fuelItem = PrefabManager.Cache.GetPrefab<ItemDrop>("EnhancedSap_AGT");
        }

        private void PrizedHammer()
        {
            // In each RequirementConfig, the arguments are item, base amount, extra amount per
            // upgrade level, and whether the item is recovered. So each upgrade costs 1 more Stone
            // and 2 more Wood, and the token is charged only at first craft.
            RecipeConfig ag_hammer = new RecipeConfig();
            ag_hammer.CraftingStation = "piece_workbench";
            ag_hammer.Item = "AG_Hammer";
            ag_hammer.MinStationLevel = 1;
            ag_hammer.AddRequirement(new RequirementConfig("Stone", 1, 1, false));
            ag_hammer.AddRequirement(new RequirementConfig("Wood", 2, 2, false));
            ag_hammer.AddRequirement(new RequirementConfig("st_silver", 1, 0, false));
            ItemManager.Instance.AddRecipe(new CustomRecipe(ag_hammer));
        }

        /// <summary>
        /// With min 1 and max 2, each bird drops 1 or 2 rolls from its table in place of its
        /// vanilla count.
        /// </summary>
        private void Birds()
        {
            // Seagals and crows drop 1-2 items

            DropOnDestroyed seagal = PrefabManager.Cache.GetPrefab<DropOnDestroyed>("Seagal");
            seagal.m_dropWhenDestroyed.m_dropMax = 2;
            seagal.m_dropWhenDestroyed.m_dropMin = 1;

            DropOnDestroyed crow = PrefabManager.Cache.GetPrefab<DropOnDestroyed>("Crow");
            crow.m_dropWhenDestroyed.m_dropMax = 2;
            crow.m_dropWhenDestroyed.m_dropMin = 1;
        }

        private void Greydwarfs()
        {
            // Adds Log to Greydwarf drops
            // Lowers the chance of the fifth Shaman and Elite drop

            GameObject log = PrefabManager.Cache.GetPrefab<GameObject>("RoundLog");

            CharacterDrop gsham = PrefabManager.Cache.GetPrefab<CharacterDrop>("Greydwarf_Shaman");
            CharacterDrop greydwarf = PrefabManager.Cache.GetPrefab<CharacterDrop>("Greydwarf");
            CharacterDrop gelit = PrefabManager.Cache.GetPrefab<CharacterDrop>("Greydwarf_Elite");

            // Shaman drop 4 falls to a flat 20% chance. With the level multiplier off, the chance
            // no longer rises for higher-level shamans.
            CharacterDrop.Drop shamanDrop = gsham.m_drops[4];
            shamanDrop.m_chance = 0.2f;
            shamanDrop.m_levelMultiplier = false;
            gsham.m_drops[4] = shamanDrop;

            // A 20% chance of one RoundLog. The level multiplier stays on, so higher-level
            // greydwarfs roll it more favourably.
            CharacterDrop.Drop logDrop = new CharacterDrop.Drop();
            logDrop.m_chance = 0.2f;
            logDrop.m_levelMultiplier = true;
            logDrop.m_amountMin = 1;
            logDrop.m_amountMax = 1;
            logDrop.m_prefab = log;
            gsham.m_drops.Add(logDrop);
            greydwarf.m_drops.Add(logDrop);
            gelit.m_drops.Add(logDrop);

            CharacterDrop.Drop eliteDrop = gelit.m_drops[4];
            // Written as a product: 0.5 × 0.4 gives a flat 0.2 chance, again ignoring creature
            // level.
            eliteDrop.m_chance = 0.5f * 0.4f;
            eliteDrop.m_levelMultiplier = false;
            gelit.m_drops[4] = eliteDrop;
        }

        private void Mistlands()
        {
            // Adds Softtissue to Gjall drops

            CharacterDrop gjall = PrefabManager.Cache.GetPrefab<CharacterDrop>("Gjall");
            GameObject softTissue = PrefabManager.Cache.GetPrefab<GameObject>("Softtissue");
            
            // A chance of 1 makes this a guaranteed drop of 2 to 6 Softtissue on every Gjall kill.
            CharacterDrop.Drop softTissueDrop = new CharacterDrop.Drop();
            softTissueDrop.m_prefab = softTissue;
            softTissueDrop.m_amountMax = 6;
            softTissueDrop.m_amountMin = 2;
            softTissueDrop.m_chance = 1f;
            gjall.m_drops.Add(softTissueDrop);
        }

        private void EditStonecutter()
        {
            // Switches the second Stonecutter resource to Bronze
            // Adds an alternate Sharpening Stone recipe to the stonecutter
            // Disables the default Sharpening Stone recipe
            Piece stonecutter = PrefabManager.Cache.GetPrefab<Piece>("piece_stonecutter");
            // Only the ingredient item changes. The amount of the second build resource is kept.
            stonecutter.m_resources[1].m_resItem = PrefabManager.Cache.GetPrefab<ItemDrop>("Bronze");

            var sharpen = PrefabManager.Cache.GetPrefab<Recipe>("Recipe_SharpeningStone");
            // Disabling the vanilla recipe leaves the stonecutter recipe below as the only way to
            // craft sharpening stones.
            sharpen.m_enabled = false;

            RecipeConfig sharp = new RecipeConfig();
            // The explicit name keeps this recipe separate from the disabled vanilla
            // Recipe_SharpeningStone.
            sharp.Name = "AlternateSharpeningStone";
            sharp.CraftingStation = "piece_stonecutter";
            sharp.Item = "SharpeningStone";
            sharp.MinStationLevel = 1;
            sharp.AddRequirement(new RequirementConfig("Stone", 5, 0, false));
            sharp.AddRequirement(new RequirementConfig("IronNails", 2, 0, false));
            ItemManager.Instance.AddRecipe(new CustomRecipe(sharp));

        }

        private void MistlandsSkipPrevention()
        {
            // On a Piece, m_craftingStation is the station that must be nearby to build it. Both
            // pieces now need an artisan station within range.
            Piece blackforge = PrefabManager.Cache.GetPrefab<Piece>("blackforge");
            Piece mortar = PrefabManager.Cache.GetPrefab<Piece>("cauldron_ext5_mortarandpestle");
            CraftingStation artisan = PrefabManager.Cache.GetPrefab<CraftingStation>("piece_artisanstation");

            blackforge.m_craftingStation = artisan;
            mortar.m_craftingStation = artisan;
        }

        /// <summary>
        /// Public static flag that starts true. This class never changes or reads it.
        /// </summary>
        public static bool isModded = true;

        /// <summary>
        /// Harmony matches the postfix parameter "biome" by name to the patched method's argument.
        /// That lets it rescale each biome's environment weights after setup.
        /// </summary>
        [HarmonyPatch(typeof(EnvMan), "InitializeBiomeEnvSetup")]
        private class Weather
        {
            static void Postfix(BiomeEnvSetup biome)
            {
                foreach (var env in biome.m_environments)
                {
                    // Contains is case-sensitive. A name matching both "Rain" and "Storm" is
                    // halved twice: in a non-Ocean biome, weight 1 becomes 0.25. Untouched
                    // environments keep their weights, so their relative share rises.
                    if (env.m_environment.Contains("Rain"))
                    {
                        env.m_weight /= 2f;
                    }
                    if (env.m_environment.Contains("Storm") && biome.m_name != "Ocean")
                    {
                        env.m_weight /= 2f;
                    }
                    // Unlike the other tests, this one is an exact match, so other names
                    // containing "Misty" are not affected.
                    if (env.m_environment == "Misty")
                    {
                        env.m_weight /= 2f;
                    }
                }

            }
        }



    }
}
