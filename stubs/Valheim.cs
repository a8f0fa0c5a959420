// Stand-in for Valheim's own classes: only the fields that AG Tweaks reads and sets, and the EnvMan call that its Weather patch meets.
using System.Collections.Generic;
using UnityEngine;

public class DropTable
{
    public List<DropData> m_drops = new List<DropData>();
    public int m_dropMin = 1;
    public int m_dropMax = 1;
    public float m_dropChance = 1f;

    public struct DropData
    {
        public GameObject m_item;
        public int m_stackMin;
        public int m_stackMax;
        public float m_weight;
    }
}

public class TreeBase : MonoBehaviour
{
    public DropTable m_dropWhenDestroyed = new DropTable();
}

public class DropOnDestroyed : MonoBehaviour
{
    public DropTable m_dropWhenDestroyed = new DropTable();
}

public class CharacterDrop : MonoBehaviour
{
    public List<Drop> m_drops = new List<Drop>();

    public class Drop
    {
        public GameObject m_prefab;
        public int m_amountMin = 1;
        public int m_amountMax = 1;
        public float m_chance = 1f;
        public bool m_levelMultiplier = true;
    }
}

public class Recipe : ScriptableObject
{
    public int m_amount = 1;
    public bool m_enabled = true;
    public Piece.Requirement[] m_resources;
}

public class Piece : MonoBehaviour
{
    public Requirement[] m_resources;
    public CraftingStation m_craftingStation;

    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
    }
}

public class CraftingStation : MonoBehaviour
{
}

public class Smelter : MonoBehaviour
{
    public ItemDrop m_fuelItem;
}

public class ItemDrop : MonoBehaviour
{
}

public class StatusEffect : ScriptableObject
{
}

public class SE_Stats : StatusEffect
{
}

public class BiomeEnvSetup
{
    public string m_name;
    public List<EnvEntry> m_environments = new List<EnvEntry>();
}

public class EnvEntry
{
    public string m_environment;
    public float m_weight = 1f;
}

public class EnvMan
{
    // Sets up a biome's weathers, as the game does for each biome it loads.
    public void AppendBiomeSetup(BiomeEnvSetup biome)
    {
        InitializeBiomeEnvSetup(biome);
    }

    /// <summary>
    /// The body is empty in this stub. In the game this method links each EnvEntry to its
    /// environment by name.
    /// </summary>
    private void InitializeBiomeEnvSetup(BiomeEnvSetup biome)
    {
    }
}
