// Small working replacements, written from the plug-in's calls, for the item, piece, localization
// and config-sync managers, which are not served here. They are compiled into the plug-in as the
// real ones are. Items, recipes, drops and pieces are handed to the game when ObjectDB and
// ZNetScene wake.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace ItemManager
{
    public static class PrefabManager
    {
        private static readonly Dictionary<string, AssetBundle> Bundles = new Dictionary<string, AssetBundle>();
        internal static readonly List<GameObject> ScenePrefabs = new List<GameObject>();
        internal static readonly List<GameObject> ItemPrefabs = new List<GameObject>();
        internal static readonly List<string> Missing = new List<string>();

        static PrefabManager()
        {
            Harmony harmony = new Harmony("ItemManager");
            harmony.Patch(AccessTools.Method(typeof(ZNetScene), nameof(ZNetScene.Awake)), postfix: new HarmonyMethod(typeof(PrefabManager), nameof(OnZNetSceneAwake)));
            harmony.Patch(AccessTools.Method(typeof(ObjectDB), nameof(ObjectDB.Awake)), postfix: new HarmonyMethod(typeof(PrefabManager), nameof(OnObjectDBAwake)));
        }

        /// <summary>Loads a bundle from the plug-in's embedded resources, folder "assets".</summary>
        public static AssetBundle RegisterAssetBundle(string assetBundleFileName, string folderName = "assets")
        {
            if (Bundles.TryGetValue(assetBundleFileName, out AssetBundle loaded)) return loaded;
            Assembly assembly = typeof(PrefabManager).Assembly;
            string resource = assembly.GetManifestResourceNames().Single(n => n.EndsWith(folderName + "." + assetBundleFileName));
            return Bundles[assetBundleFileName] = AssetBundle.LoadFromStream(assembly.GetManifestResourceStream(resource));
        }

        public static GameObject RegisterPrefab(AssetBundle assets, string prefabName, bool addToObjectDb = false)
        {
            GameObject prefab = assets.LoadAsset<GameObject>(prefabName) ?? throw new ArgumentException($"Prefab {prefabName} is not in the asset bundle.");
            if (!ScenePrefabs.Contains(prefab)) ScenePrefabs.Add(prefab);
            if (addToObjectDb && !ItemPrefabs.Contains(prefab)) ItemPrefabs.Add(prefab);
            return prefab;
        }

        internal static GameObject Find(string name, bool item)
        {
            GameObject found = item ? ObjectDB.instance?.GetItemPrefab(name) : ZNetScene.instance?.GetPrefab(name);
            if (found == null && !Missing.Contains(name)) Missing.Add(name);
            return found;
        }

        private static void OnZNetSceneAwake(ZNetScene __instance)
        {
            foreach (GameObject prefab in ScenePrefabs.Where(p => !__instance.m_prefabs.Contains(p)))
            {
                __instance.m_prefabs.Add(prefab);
                __instance.m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
            }
            Item.AddDrops();
        }

        private static void OnObjectDBAwake(ObjectDB __instance)
        {
            foreach (GameObject prefab in ItemPrefabs.Where(p => !__instance.m_items.Contains(p)))
            {
                prefab.GetComponent<ItemDrop>().m_itemData.m_dropPrefab = prefab;
                __instance.m_items.Add(prefab);
            }
            Item.AddRecipes(__instance);
            PieceManager.BuildPiece.AddPieces();
            if (Missing.Count > 0)
                Debug.LogWarning($"[ItemManager] Not in the game, left out: {string.Join(", ", Missing.Distinct())}");
            Missing.Clear();
        }

        internal static Piece.Requirement[] Requirements(IEnumerable<(string item, int amount, int upgrade, bool recover)> items) =>
            items.Select(r => (r, drop: Find(r.item, true)?.GetComponent<ItemDrop>())).Where(x => x.drop != null)
                .Select(x => new Piece.Requirement { m_resItem = x.drop, m_amount = x.r.amount, m_amountPerLevel = x.r.upgrade, m_recover = x.r.recover }).ToArray();
    }

    public class RequiredResourceList
    {
        internal readonly List<(string item, int amount, int upgrade, bool recover)> Requirements = new List<(string, int, int, bool)>();
        private readonly bool _upgrade;
        internal RequiredResourceList(bool upgrade) { _upgrade = upgrade; }
        public void Add(string itemName, int amount) => Requirements.Add(_upgrade ? (itemName, 0, amount, true) : (itemName, amount, 0, true));
    }

    public class CraftingStationList
    {
        internal readonly List<(string station, int level)> Stations = new List<(string, int)>();
        public void Add(string customStationName, int level) => Stations.Add((customStationName, level));
    }

    public class DropTargets
    {
        internal readonly List<(string creature, float chance, int min, int max)> Drops = new List<(string, float, int, int)>();
        public void Add(string creatureName, float chance, int min = 1, int? max = null) => Drops.Add((creatureName, chance, min, max ?? min));
    }

    public class Item
    {
        private static readonly List<Item> Registered = new List<Item>();
        public GameObject Prefab { get; }
        public readonly CraftingStationList Crafting = new CraftingStationList();
        public readonly RequiredResourceList RequiredItems = new RequiredResourceList(false);
        public readonly RequiredResourceList RequiredUpgradeItems = new RequiredResourceList(true);
        public readonly DropTargets DropsFrom = new DropTargets();
        public int CraftAmount = 1;

        public Item(string assetBundleFileName, string prefabName, string folderName = "assets")
        {
            Prefab = PrefabManager.RegisterPrefab(PrefabManager.RegisterAssetBundle(assetBundleFileName, folderName), prefabName, true);
            Registered.Add(this);
        }

        internal static void AddRecipes(ObjectDB db)
        {
            foreach (Item item in Registered)
            {
                List<(string station, int level)> stations = item.Crafting.Stations;
                if (stations.Count == 0 && item.RequiredItems.Requirements.Count == 0) continue;
                foreach ((string station, int level) in stations.Count > 0 ? stations : new List<(string, int)> { (null, 1) })
                {
                    Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
                    recipe.name = $"Recipe_{item.Prefab.name}" + (station == null ? "" : "_" + station);
                    recipe.m_item = item.Prefab.GetComponent<ItemDrop>();
                    recipe.m_amount = item.CraftAmount;
                    recipe.m_craftingStation = station == null ? null : PrefabManager.Find(station, false)?.GetComponent<CraftingStation>();
                    recipe.m_minStationLevel = level;
                    recipe.m_resources = PrefabManager.Requirements(item.RequiredItems.Requirements.Concat(item.RequiredUpgradeItems.Requirements));
                    db.m_recipes.RemoveAll(r => r.name == recipe.name);
                    db.m_recipes.Add(recipe);
                }
            }
        }

        internal static void AddDrops()
        {
            foreach (Item item in Registered)
                foreach ((string creature, float chance, int min, int max) in item.DropsFrom.Drops)
                {
                    GameObject target = PrefabManager.Find(creature, false);
                    if (target == null) continue;
                    CharacterDrop drops = target.GetComponent<CharacterDrop>() ?? target.AddComponent<CharacterDrop>();
                    drops.m_drops.RemoveAll(d => d.m_prefab == item.Prefab);
                    drops.m_drops.Add(new CharacterDrop.Drop { m_prefab = item.Prefab, m_chance = chance, m_amountMin = min, m_amountMax = max });
                }
        }
    }
}

namespace PieceManager
{
    public enum CraftingTable { None, Workbench, Forge, ArtisanTable }

    public class SpecialProperties
    {
        public bool NoConfig;
    }

    public class RequiredResourcesList
    {
        internal readonly List<(string item, int amount, int upgrade, bool recover)> Requirements = new List<(string, int, int, bool)>();
        public void Add(string itemName, int amount, bool recover = true) => Requirements.Add((itemName, amount, 0, recover));
    }

    public class BuildPieceCategory
    {
        internal string Category = "Misc";
        public void Set(string category) => Category = category;
    }

    public class CraftingStationSetter
    {
        internal CraftingTable Table;
        public void Set(CraftingTable table) => Table = table;
    }

    public class BuildingToolsList
    {
        internal readonly List<string> Tools = new List<string>();
        public void Add(string tool) => Tools.Add(tool);
    }

    public class BuildPiece
    {
        private static readonly List<BuildPiece> Registered = new List<BuildPiece>();
        private static readonly Dictionary<CraftingTable, string> StationPrefabs = new Dictionary<CraftingTable, string>
        {
            { CraftingTable.Workbench, "piece_workbench" }, { CraftingTable.Forge, "forge" }, { CraftingTable.ArtisanTable, "piece_artisanstation" }
        };

        public static bool ConfigurationEnabled = true;
        public GameObject Prefab { get; }
        public readonly RequiredResourcesList RequiredItems = new RequiredResourcesList();
        public readonly BuildPieceCategory Category = new BuildPieceCategory();
        public readonly CraftingStationSetter Crafting = new CraftingStationSetter();
        public readonly BuildingToolsList Tool = new BuildingToolsList();
        public SpecialProperties SpecialProperties = new SpecialProperties();

        public BuildPiece(string assetBundleFileName, string prefabName, string folderName = "assets")
            : this(ItemManager.PrefabManager.RegisterPrefab(ItemManager.PrefabManager.RegisterAssetBundle(assetBundleFileName, folderName), prefabName), true) { }

        /// <summary>A piece from a prefab that is already registered with the game.</summary>
        public BuildPiece(GameObject prefab, bool alreadyRegistered)
        {
            Prefab = prefab;
            if (!alreadyRegistered) ItemManager.PrefabManager.ScenePrefabs.Add(prefab);
            Registered.Add(this);
        }

        internal static void AddPieces()
        {
            BepInEx.BaseUnityPlugin plugin = BepInEx.Bootstrap.Chainloader.PluginInfos.Values.Select(p => p.Instance)
                .FirstOrDefault(p => p.GetType().Assembly == typeof(BuildPiece).Assembly);
            foreach (BuildPiece buildPiece in Registered)
            {
                Piece piece = buildPiece.Prefab.GetComponent<Piece>();
                var requirements = buildPiece.RequiredItems.Requirements;
                if (ConfigurationEnabled && !buildPiece.SpecialProperties.NoConfig && plugin != null)
                {
                    ConfigEntry<string> costs = plugin.Config.Bind(buildPiece.Prefab.name, "Crafting Costs",
                        string.Join(",", requirements.Select(r => $"{r.item}:{r.amount}:{r.recover}")), "Item:amount:recover, comma separated.");
                    requirements = costs.Value.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split(':'))
                        .Select(p => (p[0], int.Parse(p[1]), 0, p.Length < 3 || bool.Parse(p[2]))).ToList();
                }
                piece.m_category = buildPiece.Category.Category;
                piece.m_resources = ItemManager.PrefabManager.Requirements(requirements);
                if (StationPrefabs.TryGetValue(buildPiece.Crafting.Table, out string station))
                    piece.m_craftingStation = ItemManager.PrefabManager.Find(station, false)?.GetComponent<CraftingStation>();
                foreach (string tool in buildPiece.Tool.Tools.DefaultIfEmpty("Hammer"))
                {
                    PieceTable table = ItemManager.PrefabManager.Find(tool, true)?.GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
                    if (table != null && !table.m_pieces.Contains(buildPiece.Prefab)) table.m_pieces.Add(buildPiece.Prefab);
                }
            }
        }
    }

    public static class MaterialReplacer
    {
        public enum ShaderType { PieceShader, VegetationShader, RockShader, CustomCreature, UseUnityShader }

        /// <summary>Kept for the renderer, which this stand-in game has none of.</summary>
        internal static readonly Dictionary<GameObject, ShaderType> ObjectsForShaderReplace = new Dictionary<GameObject, ShaderType>();

        /// <summary>
        /// Only records the pair; PieceManager's MaterialReplacer swaps the materials' shaders for
        /// the game's own at runtime.
        /// </summary>
        public static void RegisterGameObjectForShaderSwap(GameObject go, ShaderType type) => ObjectsForShaderReplace[go] = type;
    }
}

namespace LocalizationManager
{
    public static class Localizer
    {
        /// <summary>Adds the plug-in's "key: text" translations, English first, then the selected language.</summary>
        public static void Load()
        {
            Assembly assembly = typeof(Localizer).Assembly;
            foreach (string language in new[] { "English", Localization.instance.GetSelectedLanguage() }.Distinct())
            {
                string resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith($"translations.{language}.yml"));
                if (resource == null) continue;
                using StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(resource));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Each line is split at its first colon, while LocalizationManager reads these
                    // files as YAML, so quoted or multi-line values come out differently here.
                    int colon = line.IndexOf(':');
                    if (colon > 0 && !line.StartsWith("#"))
                        Localization.instance.AddWord(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
                }
            }
        }
    }
}

namespace ServerSync
{
    public class SyncedConfigEntry<T>
    {
        public readonly ConfigEntry<T> SourceConfig;
        public bool SynchronizedConfig = true;
        internal SyncedConfigEntry(ConfigEntry<T> sourceConfig) { SourceConfig = sourceConfig; }
    }

    /// <summary>
    /// Nothing here goes over a network: server values arrive only through ApplyServerValues,
    /// whereas ServerSync receives them from the server when a client connects.
    /// </summary>
    public class ConfigSync
    {
        public readonly string Name;
        public string DisplayName;
        public string CurrentVersion;
        public string MinimumRequiredVersion;
        private ConfigEntryBase _lockingEntry;
        private readonly Dictionary<ConfigEntryBase, Func<bool>> _synced = new Dictionary<ConfigEntryBase, Func<bool>>();
        private readonly Dictionary<ConfigEntryBase, object> _serverValues = new Dictionary<ConfigEntryBase, object>();
        private bool _applying;

        public ConfigSync(string name) { Name = name; }

        /// <summary>False once a server's values have been applied: this machine is then a client.</summary>
        public bool IsSourceOfTruth { get; private set; } = true;
        /// <summary>On a client the server's lock value counts, not a local edit of it.</summary>
        public bool IsLocked => _lockingEntry != null &&
            Convert.ToInt32(_serverValues.TryGetValue(_lockingEntry, out object server) ? server : _lockingEntry.BoxedValue) != 0;

        public void AddLockingConfigEntry<T>(ConfigEntry<T> lockingConfig) where T : IConvertible => _lockingEntry = lockingConfig;

        public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry)
        {
            SyncedConfigEntry<T> synced = new SyncedConfigEntry<T>(configEntry);
            _synced[configEntry] = () => synced.SynchronizedConfig;
            configEntry.SettingChanged += (_, _) =>
            {
                if (_applying || IsSourceOfTruth || !IsLocked || !synced.SynchronizedConfig) return;
                if (_serverValues.TryGetValue(configEntry, out object serverValue)) Apply(configEntry, serverValue);
            };
            return synced;
        }

        /// <summary>Takes the values that a server sends, by "section/key"; synced entries adopt them.</summary>
        public void ApplyServerValues(IDictionary<string, string> values)
        {
            IsSourceOfTruth = false;
            foreach (KeyValuePair<ConfigEntryBase, Func<bool>> entry in _synced.Where(e => e.Value()))
                if (values.TryGetValue(entry.Key.Definition.Section + "/" + entry.Key.Definition.Key, out string value))
                {
                    _applying = true;
                    entry.Key.SetSerializedValue(value);
                    _applying = false;
                    _serverValues[entry.Key] = entry.Key.BoxedValue;
                }
        }

        private void Apply(ConfigEntryBase entry, object value)
        {
            _applying = true;
            entry.BoxedValue = value;
            _applying = false;
        }
    }
}
