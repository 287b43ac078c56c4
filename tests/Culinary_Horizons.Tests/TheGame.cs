/*
 * Builds the shared game in a static constructor: a fresh temporary BepInEx config folder seeded
 * with leftover translations, then the plug-in, then a _GameMain with FejdStartup, ZNetScene and
 * ObjectDB stocked with stations, a Troll and vanilla items. After that it wakes scene and
 * database, initialises the terminal and runs one frame. Tests call Start to trigger the
 * constructor, and since all of them share this static state, parallel test runs are disabled.
 */
using BepInEx;
using Culinary_Horizons;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Culinary_Horizons.Tests;

/// <summary>
/// Loads the plug-in once, as BepInEx does, then wakes the game with a few of its own items,
/// tools, stations and creatures that the plug-in's registrations name.
/// </summary>
public static class TheGame
{
    public static Culinary_HorizonsPlugin Plugin { get; private set; }
    public static GameObject Main { get; private set; }
    public static string ConfigPath { get; private set; }
    /// <summary>
    /// Author plus "." plus ModName, the owner PluginLoadTests looks for on the Harmony patch and
    /// the base name of ConfigFile.
    /// </summary>
    public const string ModGUID = Culinary_HorizonsPlugin.Author + "." + Culinary_HorizonsPlugin.ModName;
    public static string LeftoverTranslations => Path.Combine(ConfigPath, "DistantOrigins", "Translations");
    public static string ConfigFile => Path.Combine(ConfigPath, ModGUID + ".cfg");

    private static readonly string[] VanillaItems = { "Bronze", "FineWood", "RoundLog", "BronzeNails", "Resin", "Tin", "CookedMeat", "Coal", "IronScrap", "RawMeat", "DeerMeat", "BjornMeat" };

    static TheGame()
    {
        // A new GUID folder per run keeps each run's config separate, and Paths.ConfigPath is set
        // before the plug-in is added so it works inside this folder.
        ConfigPath = Path.Combine(Path.GetTempPath(), "culinary_horizons_tests_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(ConfigPath);
        Paths.ConfigPath = ConfigPath;
        // An older install's leftover translations, which the plug-in removes when it loads.
        Directory.CreateDirectory(LeftoverTranslations);
        File.WriteAllText(Path.Combine(LeftoverTranslations, "English.yml"), "old: text");
        // Added before any game object exists, so the plug-in starts ahead of the scene and the
        // database.
        Plugin = new GameObject("BepInEx_Manager").AddComponent<Culinary_HorizonsPlugin>();

        Main = new GameObject("_GameMain");
        Main.AddComponent<UnifiedPopup>();
        Main.AddComponent<FejdStartup>();
        ZNetScene scene = Main.AddComponent<ZNetScene>();
        // Each station gets CraftingStation and Piece so it looks like a build piece.
        foreach (string name in new[] { "piece_workbench", "forge", "piece_artisanstation" })
        {
            GameObject station = new GameObject(name);
            station.AddComponent<CraftingStation>();
            station.AddComponent<Piece>();
            scene.m_prefabs.Add(station);
        }
        GameObject troll = new GameObject("Troll");
        troll.AddComponent<CharacterDrop>();
        scene.m_prefabs.Add(troll);
        ObjectDB db = new GameObject("_ObjectDB").AddComponent<ObjectDB>();
        foreach (string name in VanillaItems.Concat(new[] { "Hammer", "Feaster" }))
        {
            GameObject item = new GameObject(name);
            ItemDrop drop = item.AddComponent<ItemDrop>();
            // The token is "$item_" plus the lowercase name, so Coal becomes "$item_coal"; each
            // item drops itself and stacks to 50.
            drop.m_itemData.m_shared.m_name = "$item_" + name.ToLower();
            drop.m_itemData.m_dropPrefab = item;
            drop.m_itemData.m_shared.m_maxStackSize = 50;
            // Only Hammer and Feaster get a PieceTable, as their build-piece table.
            if (name is "Hammer" or "Feaster") drop.m_itemData.m_shared.m_buildPieces = item.AddComponent<PieceTable>();
            db.m_items.Add(item);
        }
        // Awake runs only after the prefab and item lists are filled.
        scene.Awake();
        db.Awake();
        Terminal.InitTerminal();
        MonoBehaviour.RunFrame();
    }

    /// <summary>Runs the static start once; every test calls it first.</summary>
    public static void Start() { }

    /// <summary>
    /// Goes through ObjectDB.instance, so it needs Start to have run; Data returns that prefab's
    /// item data.
    /// </summary>
    public static GameObject Item(string name) => ObjectDB.instance.GetItemPrefab(name);
    public static ItemDrop.ItemData Data(string name) => Item(name).GetComponent<ItemDrop>().m_itemData;

    /// <summary>A new local player, as the game spawns one.</summary>
    public static Player NewPlayer()
    {
        // Destroys any previous local player, so each call starts from a single fresh one, with
        // ZNetView and ZSyncAnimation added before Player.
        if (Player.m_localPlayer != null) Object.Destroy(Player.m_localPlayer.gameObject);
        GameObject go = new GameObject("Player");
        go.AddComponent<ZNetView>();
        go.AddComponent<ZSyncAnimation>();
        return Player.m_localPlayer = go.AddComponent<Player>();
    }
}
