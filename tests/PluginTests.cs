// Each job of AG Tweaks, run through the example's part of the game; the plugin is started once for all tests.
using System.Linq;
using BepInEx;
using Jotunn.Configs;
using Jotunn.Managers;
using Xunit;
using static Game;

/// <summary>
/// The static constructor starts the plugin once for the whole class. Object.All and the manager
/// singletons are static, so a second Start would duplicate every prefab and added item.
/// </summary>
public class PluginTests
{
    private static readonly BepInPlugin Plugin;

    static PluginTests()
    {
        Plugin = Start();
    }

    /// <summary>
    /// Single throws when there is no recipe, or more than one, for that item.
    /// </summary>
    private static RecipeConfig Added(string item)
    {
        return ItemManager.Instance.Recipes.Single(r => r.Config.Item == item).Config;
    }

    [Fact]
    public void StartLoadsTheBundleAndTheWords()
    {
        Assert.Equal("AG Tweaks", Plugin.Name);
        // Assert.Equal compares sequences in order, so the items must be added as st_silver and
        // then AG_Hammer.
        Assert.Equal(new[] { "st_silver", "AG_Hammer" }, ItemManager.Instance.Items.Select(i => i.ItemPrefab.name));
        Assert.Equal("AG_Hammer_Stam", ItemManager.Instance.StatusEffects.Single().StatusEffect.name);
        Assert.Equal("AG Prized Hammer", LocalizationManager.Instance.GetLocalization().Translations["English"]["item_ag_hammer"]);
    }

    [Fact]
    public void TreesDropMoreAndGainQueenBee()
    {
        foreach (string name in new[] { "Birch1", "Birch2", "Oak1" })
        {
            var drops = Get<TreeBase>(name).m_dropWhenDestroyed.m_drops;
            // The boosted drop is FineWood at index 1 on the birches and the seed at index 2 on
            // Oak1. For Oak1, drops[2] (Acorn) must be weight 1.5 with stack 2-4, and drops[3 - 2]
            // = drops[1] (FineWood) weight 1.5 only.
            int stacked = name == "Oak1" ? 2 : 1;
            Assert.Equal(0.65f, Get<TreeBase>(name).m_dropWhenDestroyed.m_dropChance);
            Assert.Equal((1.5f, 2, 4), (drops[stacked].m_weight, drops[stacked].m_stackMin, drops[stacked].m_stackMax));
            Assert.Equal(1.5f, drops[3 - stacked].m_weight);
            // Index 3 exists only because QueenBee was appended after the three drops Tree made.
            Assert.Equal(("QueenBee", 0.3f, 1, 1), (drops[3].m_item.name, drops[3].m_weight, drops[3].m_stackMin, drops[3].m_stackMax));
        }
        // Only Oak1's Wood at index 0 is checked as lowered to 0.5. The birches' Wood weight is
        // not asserted.
        Assert.Equal(0.5f, Get<TreeBase>("Oak1").m_dropWhenDestroyed.m_drops[0].m_weight);
    }

    [Fact]
    public void BronzeRecipesChange()
    {
        Recipe five = Get<Recipe>("Recipe_Bronze5");
        Recipe one = Get<Recipe>("Recipe_Bronze");
        // Recipe_Bronze5, set up as 5 from 10 Copper and 5 Tin, must now make 4 from 4 Copper and
        // 2 Tin.
        Assert.Equal((4, 4, 2), (five.m_amount, five.m_resources[0].m_amount, five.m_resources[1].m_amount));
        Assert.Equal((1, 1, 1), (one.m_amount, one.m_resources[0].m_amount, one.m_resources[1].m_amount));
    }

    [Fact]
    public void MeatPlatterTakesWolfMeat()
    {
        // Index 2 was HareMeat when the prefab was made.
        Assert.Equal("WolfMeat", Get<Recipe>("Recipe_MeatPlatter").m_resources[2].m_resItem.name);
    }

    [Fact]
    public void PrizedHammerGetsARecipe()
    {
        RecipeConfig hammer = Added("AG_Hammer");
        Assert.Equal(("piece_workbench", 1), (hammer.CraftingStation, hammer.MinStationLevel));
        // Per level, Stone rises by 1 and Wood by 2, while st_silver stays at 1.
        Assert.Equal(new[] { ("Stone", 1, 1), ("Wood", 2, 2), ("st_silver", 1, 0) }, hammer.Requirements.Select(r => (r.Item, r.Amount, r.AmountPerLevel)));
    }

    [Fact]
    public void BirdsDropOneToTwo()
    {
        foreach (string name in new[] { "Seagal", "Crow" })
        {
            DropTable table = Get<DropOnDestroyed>(name).m_dropWhenDestroyed;
            Assert.Equal((1, 2), (table.m_dropMin, table.m_dropMax));
        }
    }

    [Fact]
    public void GreydwarfsDropLogsAndLessOfTheFifth()
    {
        foreach (string name in new[] { "Greydwarf", "Greydwarf_Shaman", "Greydwarf_Elite" })
        {
            var drops = Get<CharacterDrop>(name).m_drops;
            // RoundLog must be the last drop, at chance 0.2 and 1-1 per level.
            Assert.Equal(("RoundLog", 0.2f, 1, 1, true), (drops.Last().m_prefab.name, drops.Last().m_chance, drops.Last().m_amountMin, drops.Last().m_amountMax, drops.Last().m_levelMultiplier));
            // On Greydwarf, index 4 is the appended RoundLog, which keeps m_levelMultiplier, so it
            // is skipped. On the shaman and the elite, index 4 is the trophy, which must drop to
            // chance 0.2 with no level scaling.
            Assert.True(name == "Greydwarf" || (drops[4].m_chance, drops[4].m_levelMultiplier) == (0.2f, false));
        }
    }

    [Fact]
    public void GjallDropsSofttissue()
    {
        CharacterDrop.Drop tissue = Get<CharacterDrop>("Gjall").m_drops.Last();
        Assert.Equal(("Softtissue", 2, 6, 1f), (tissue.m_prefab.name, tissue.m_amountMin, tissue.m_amountMax, tissue.m_chance));
    }

    [Fact]
    public void StonecutterTakesBronzeAndMakesSharpeningStone()
    {
        RecipeConfig sharp = Added("SharpeningStone");
        // Index 1 was Iron when the stonecutter was made.
        Assert.Equal("Bronze", Get<Piece>("piece_stonecutter").m_resources[1].m_resItem.name);
        Assert.False(Get<Recipe>("Recipe_SharpeningStone").m_enabled);
        Assert.Equal(("AlternateSharpeningStone", "piece_stonecutter", 1), (sharp.Name, sharp.CraftingStation, sharp.MinStationLevel));
        Assert.Equal(new[] { ("Stone", 5), ("IronNails", 2) }, sharp.Requirements.Select(r => (r.Item, r.Amount)));
    }

    [Fact]
    public void MistlandsStationsNeedTheArtisanTable()
    {
        // Assert.Same requires the very station object, not just a station with the same name.
        Assert.Same(Get<CraftingStation>("piece_artisanstation"), Get<Piece>("blackforge").m_craftingStation);
        Assert.Same(Get<CraftingStation>("piece_artisanstation"), Get<Piece>("cauldron_ext5_mortarandpestle").m_craftingStation);
    }

    [Fact]
    public void WeatherHalvesRainStormAndMistButNotOceanStorms()
    {
        // The weights come from one fresh EnvMan pass, so each listed weather is halved once from
        // 1 to 0.5. Meadows is set up but not asserted.
        var biomes = SetUpBiomes().ToDictionary(b => b.m_name, b => b.m_environments.Select(e => (e.m_environment, e.m_weight)));
        Assert.Equal(new[] { ("Clear", 1f), ("Rain", 0.5f), ("ThunderStorm", 0.5f), ("Misty", 0.5f) }, biomes["BlackForest"]);
        // The Ocean keeps ThunderStorm at 1 while its Rain is still halved.
        Assert.Equal(new[] { ("Clear", 1f), ("Rain", 0.5f), ("ThunderStorm", 1f) }, biomes["Ocean"]);
    }
}
