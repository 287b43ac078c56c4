/*
 * Registers a cooking, seasoning, banquet and farming content pack when the plugin loads, and
 * patches game code for cooking stations, the build HUD, item tooltips and status effects. Awake
 * binds the config toggles first. It then registers effect prefabs, build pieces, items, recipes,
 * creature drops, crop and tool buffs and regeneration rates. Only after that does it apply every
 * Harmony patch in the assembly and start the config file watcher. All logging passes through
 * IsLogEnabled, which checks a master toggle and then one toggle per category. Several patches
 * share static state: a flag that makes the player look out of place mode, a captured health-bar
 * position, a captured tab font size, and the regen table that the SE_Stats patch reads every
 * tick.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using ItemManager;
using JetBrains.Annotations;
using LocalizationManager;
using PieceManager;
using ServerSync;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Logger = BepInEx.Logging.Logger;

namespace Culinary_Horizons
{
    /// <summary>
    /// BepInEx creates this component and calls Awake once at load. The GUID built from the author
    /// and mod name is used three times: for the Harmony instance, for the ServerSync channel and
    /// for the config file name. Changing it changes all three together.
    /// </summary>
    [BepInPlugin(ModGUID, ModName, ModVersion)]
    public class Culinary_HorizonsPlugin : BaseUnityPlugin
    {
        internal const string ModName = "Culinary_Horizons";
        internal const string ModVersion = "1.1.1";
        internal const string Author = "Hearthsmith";
        private const string ModGUID = Author + "." + ModName;
        /// <summary>
        /// GUID plus ".cfg" is the file name BepInEx gives the plugin's own Config. The watcher
        /// filters on this name, and ReadConfigValues checks that the full path exists before it
        /// reloads.
        /// </summary>
        private static string ConfigFileName = ModGUID + ".cfg";
        private static string ConfigFileFullPath = BepInEx.Paths.ConfigPath + Path.DirectorySeparatorChar + ConfigFileName;

        internal static string ConnectionError = "";
        /// <summary>
        /// Harmony instance keyed by the GUID. Nothing is patched until PatchAll runs at the very
        /// end of Awake, so none of the patches below can fire while content is being registered.
        /// </summary>
        private readonly Harmony _harmony = new Harmony(ModGUID);

        /// <summary>
        /// Single log source named after the mod. The four Log helpers write to it, and only after
        /// IsLogEnabled has let the message through.
        /// </summary>
        public static readonly ManualLogSource Culinary_HorizonsLogger =
            BepInEx.Logging.Logger.CreateLogSource(ModName);

        // Set during Awake() from _enableGeneratedConfigs.
        internal static bool EnableGeneratedConfigs = false;
        
        // DEBUG LOGGING CONFIGURATION
        // Master toggle and individual patch/helper toggles.
        private static ConfigEntry<bool>? _loggingEnabled = null;
        /// <summary>
        /// Per-file log toggles, bound in Awake. While they are still null, IsLogEnabled treats
        /// them as off, so any log call made before binding produces no output.
        /// </summary>
        private static ConfigEntry<bool>? _pluginLoggingEnabled = null;
        private static ConfigEntry<bool>? _cookingStationSlideLoggingEnabled = null;
        private static ConfigEntry<bool>? _cookingStationOriginLoggingEnabled = null;
        private static ConfigEntry<bool>? _vanillaItemReferenceInjectorLoggingEnabled = null;

        /// <summary>
        /// Each value maps to exactly one toggle in IsLogEnabled. A new value needs its own toggle
        /// and its own switch arm; without them it falls to the default arm and is never logged.
        /// </summary>
        internal enum LogCategory
        {
            Plugin,
            CookingStationSlide,
            CookingStationOrigin,
            VanillaItemReferenceInjector
        }

        // ServerSync: add config sync support
        private static readonly ConfigSync ConfigSync = new(ModGUID)
        {
            DisplayName = ModName,
            CurrentVersion = ModVersion,
            MinimumRequiredVersion = ModVersion
        };

        /// <summary>
        /// The lock entry is bound through config() with synchronization on, so the server's lock
        /// value is the one that counts. It is then registered as ServerSync's locking entry.
        /// </summary>
        private static ConfigEntry<Toggle>? _serverConfigLocked = null;
        private static ConfigEntry<Toggle>? _recipeIsActiveConfig = null;

        // Set during Awake() so Harmony.PatchAll sees the correct value.
        private ConfigEntry<Toggle>? _enableGeneratedConfigs = null;

        /// <summary>
        /// Everything done here is registration with ItemManager, PieceManager, PrefabManager and
        /// the mod's own registries. Recipes and pieces given by prefab name are only resolved
        /// later, when the game builds its databases.
        /// </summary>
        public void Awake()
        {
            // Loads the mod's translations through LocalizationManager before any item or piece is
            // declared.
            Localizer.Load();
            
            // Registers the culinary_horizons asset bundle with PrefabManager. The returned bundle
            // is the source for every effect prefab below and is also passed to the example food
            // set. Item and BuildPiece constructors instead name the same bundle by string.
            AssetBundle CHV_assets = PrefabManager.RegisterAssetBundle("culinary_horizons", "assets");

            // Read config toggles before any piece is created so the generated config setting applies.
            _serverConfigLocked = config("General", "Lock Configuration", Toggle.On, "If on, the configuration is locked and can be changed by server admins only.", true);
            // With the lock on, ServerSync lets only server admins change synced values. Entries
            // bound through config() with synchronization off are not affected by the lock.
            ConfigSync.AddLockingConfigEntry(_serverConfigLocked);
            // Bound with plain Config.Bind rather than config(), so it is never synced and each
            // machine decides for itself. It is read once a few statements below, and later edits
            // do not change pieces that have already been created.
            _enableGeneratedConfigs = Config.Bind("General", "Enable Generated Configs", Toggle.Off, "Enables generated configuration entries for items and build pieces. Disabled by default to reduce game startup time and simplify updates. Enable if you want to customize item or build piece settings. Requires game restart.");
            // The logging entries are also plain binds, so they stay local to each machine.
            // IsLogEnabled reads their Value on every call, which means a config reload changes
            // log output at once.
            _loggingEnabled = Config.Bind("Logging", "Enable Log Output", false, "Master switch for log output from this mod's patches and helper files. This does not enable or disable any patches.");
            _pluginLoggingEnabled = Config.Bind("Logging", "Plugin.cs Logs", false, "Show or hide log output from patches and helpers in Plugin.cs.");
            _cookingStationSlideLoggingEnabled = Config.Bind("Logging", "CookingStationSlidePatch.cs Logs", false, "Show or hide log output from CookingStationSlidePatch.cs.");
            _cookingStationOriginLoggingEnabled = Config.Bind("Logging", "CookingStationOriginPatch.cs Logs", false, "Show or hide log output from CookingStationOriginPatch.cs.");
            _vanillaItemReferenceInjectorLoggingEnabled = Config.Bind("Logging", "VanillaItemReferenceInjector.cs Logs", false, "Show or hide log output from VanillaItemReferenceInjector.cs.");

            // Only Toggle.On enables generated configs. Off, and any other stored value, both
            // leave the flag false.
            EnableGeneratedConfigs = _enableGeneratedConfigs.Value == Toggle.On;
            // This is PieceManager's global switch. AddItemAsPiece still marks its food and
            // banquet pieces NoConfig, so those pieces get no generated entries even when the
            // switch is on.
            BuildPiece.ConfigurationEnabled = EnableGeneratedConfigs;
            ConfigVersionManager.Initialize(ModName, ModVersion, Config, ApplyAllConfigValuesAfterReset);
            OldFilesCleanup.Run();
            
            // VFX
            PrefabManager.RegisterPrefab(CHV_assets, "fx_jarlshearth_add_food");
            // Each call registers one bundle prefab by its exact name, so item, piece and station
            // effect lists that refer to that name can spawn it at runtime. The groups of calls do
            // not depend on each other's order.
            PrefabManager.RegisterPrefab(CHV_assets, "fx_jarlshearth_add_wood");
            PrefabManager.RegisterPrefab(CHV_assets, "fx_jarlshearth_produce");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_jarlshearth_cooking_station_transform");
            
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_alloysmelter_addfuel");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_alloysmelter_addore");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_alloysmelter_produce");
            
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_grinderadd");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_grinderproduce");
            
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_fermenter_tap_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_greatfermenter_add");
            
            PrefabManager.RegisterPrefab(CHV_assets, "fx_eitrchamber_add_food");
            PrefabManager.RegisterPrefab(CHV_assets, "fx_eitrchamber_produce");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_eitrchamber_cooking_station_transform");
            
            PrefabManager.RegisterPrefab(CHV_assets, "fx_metalcastingshelves_add_coal");
            PrefabManager.RegisterPrefab(CHV_assets, "fx_metalcastingshelves_add_mould");
            PrefabManager.RegisterPrefab(CHV_assets, "fx_metalcastingshelves_produce");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_metalcastingshelves_cooking_station_transform");

            PrefabManager.RegisterPrefab(CHV_assets, "sfx_gui_craftitem_elderwok");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_bubblyburp");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_mistlands_thunder_znet");
            
            PrefabManager.RegisterPrefab(CHV_assets, "fx_banquet_meadows_feast_eat");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_banquet_meadows_feast_buff");
            
            PrefabManager.RegisterPrefab(CHV_assets, "fx_banquet_blackforest_sap_eat");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_banquet_blackforest_sap_buff");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_banquet_blackforest_sap_buff");
            
            PrefabManager.RegisterPrefab(CHV_assets, "fx_banquet_blackforest_smoked_eat");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_banquet_blackforest_veg_buff");
            
            PrefabManager.RegisterPrefab(CHV_assets, "fx_banquet_swamp_pork_eat");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_banquet_swamp_pork_buff");

            PrefabManager.RegisterPrefab(CHV_assets, "fx_banquet_swamp_roots_eat");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_banquet_swamp_roots_buff");

            PrefabManager.RegisterPrefab(CHV_assets, "fx_banquet_swamp_ale_eat");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_banquet_swamp_ale_buff");

            // SFX
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_Abomination_alerted_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_boar_alerted_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_build_hammer_metal_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_build_hammer_stone_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_build_hammer_wood_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_clay_pot_break_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_dverger_heal_finish_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_eat_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_fallenvalkyrie_alert_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_feast_destroyed_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_fenring_howl_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_gdking_scream_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_gui_craftitem_cauldron_end_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_gui_craftitem_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_gui_craftitem_workbench_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_gui_craftitem_workbench_end_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_gui_craftitem_forge_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_gui_craftitem_forge_end_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_hatchling_idle_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_lox_shout_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_metal_blocked_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_oven_burnt_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_oven_close_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_oven_done_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_oven_open_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_Potion_health_large_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_rock_destroyed_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_rock_hit_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_shieldgenerator_startup_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_smelter_add_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_smelter_produce_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_unarmed_hit_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_weapons_lightning_enable_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_wood_break_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_wood_destroyed_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_wraith_alerted_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_charred_alert_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "sfx_woosh_scythe_CH");

            // IMPACT FX
            PrefabManager.RegisterPrefab(CHV_assets, "fx_Eat_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "fx_FeastSmall_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "fx_FeastTemplate_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_HitSparks_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_Place_cauldron_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_Place_oven_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_Place_smelter_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_Place_spinningwheel_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_Place_wood_pole_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_Place_workbench_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_RockDestroyed_marble_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_SawDust_CH");
            PrefabManager.RegisterPrefab(CHV_assets, "vfx_watersplash_bathtub_CH");

            // BUILD PIECES
            BuildPiece spicetable = new("culinary_horizons", "spicetable");
            // Costs 15 RoundLog, 10 FineWood, 5 Bronze and 10 BronzeNails, and needs a Workbench
            // as its crafting station. Its prefab name is also the station string that the
            // seasoning recipes below pass to Crafting.Add.
            spicetable.RequiredItems.Add("RoundLog", 15);
            spicetable.RequiredItems.Add("FineWood", 10);
            spicetable.RequiredItems.Add("Bronze", 5);
            spicetable.RequiredItems.Add("BronzeNails", 10);
            spicetable.Category.Set("Culinary Horizons");
            spicetable.Crafting.Set(CraftingTable.Workbench);
            MaterialReplacer.RegisterGameObjectForShaderSwap(spicetable.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            // Unlike the base table, the three spicetable extensions set no crafting station. In
            // this file nothing connects them to spicetable except their names.
            BuildPiece spicetable_ext1_rackedvials = new("culinary_horizons", "spicetable_ext1_rackedvials");
            spicetable_ext1_rackedvials.RequiredItems.Add("BlobVial", 8);
            spicetable_ext1_rackedvials.RequiredItems.Add("ElderBark", 10);
            spicetable_ext1_rackedvials.RequiredItems.Add("IronNails", 20);
            spicetable_ext1_rackedvials.Category.Set("Culinary Horizons");
            MaterialReplacer.RegisterGameObjectForShaderSwap(spicetable_ext1_rackedvials.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            BuildPiece spicetable_ext2_roastingbasin = new("culinary_horizons", "spicetable_ext2_roastingbasin");
            spicetable_ext2_roastingbasin.RequiredItems.Add("TrophySkeletonHildir", 1);
            spicetable_ext2_roastingbasin.RequiredItems.Add("dokkborn", 4);
            spicetable_ext2_roastingbasin.RequiredItems.Add("glaesfir", 2);
            spicetable_ext2_roastingbasin.Category.Set("Culinary Horizons");
            MaterialReplacer.RegisterGameObjectForShaderSwap(spicetable_ext2_roastingbasin.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            BuildPiece spicetable_ext3_reinforcedsealbreaker = new("culinary_horizons", "spicetable_ext3_reinforcedsealbreaker");
            spicetable_ext3_reinforcedsealbreaker.RequiredItems.Add("FlametalNew", 8);
            spicetable_ext3_reinforcedsealbreaker.RequiredItems.Add("Grausten", 4);
            spicetable_ext3_reinforcedsealbreaker.RequiredItems.Add("DvergrKey", 1);
            spicetable_ext3_reinforcedsealbreaker.Category.Set("Culinary Horizons");
            MaterialReplacer.RegisterGameObjectForShaderSwap(spicetable_ext3_reinforcedsealbreaker.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            // Sets no crafting station. It is the station named by the scythe recipes at level 2
            // and by the glaesfir and dokkborn scrap recipes at level 1.
            BuildPiece theworkshop = new("culinary_horizons", "theworkshop");
            theworkshop.RequiredItems.Add("Stone", 30);
            theworkshop.RequiredItems.Add("Coal", 25);
            theworkshop.RequiredItems.Add("RoundLog", 20);
            theworkshop.RequiredItems.Add("Bronze", 10);
            theworkshop.Category.Set("Culinary Horizons");
            MaterialReplacer.RegisterGameObjectForShaderSwap(theworkshop.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            BuildPiece metalcastingshelves = new("culinary_horizons", "metalcastingshelves");
            metalcastingshelves.RequiredItems.Add("Stone", 40);
            metalcastingshelves.RequiredItems.Add("dokkborn", 10);
            metalcastingshelves.RequiredItems.Add("ElderBark", 10);
            metalcastingshelves.RequiredItems.Add("Chain", 8);
            metalcastingshelves.Category.Set("Culinary Horizons");
            MaterialReplacer.RegisterGameObjectForShaderSwap(metalcastingshelves.Prefab, MaterialReplacer.ShaderType.UseUnityShader);           
            
            BuildPiece reinforcedfermenter = new("culinary_horizons", "reinforcedfermenter");
            reinforcedfermenter.RequiredItems.Add("FineWood", 25);
            reinforcedfermenter.RequiredItems.Add("glaesfir", 10);
            reinforcedfermenter.RequiredItems.Add("smokingectoplasm", 4);
            reinforcedfermenter.Category.Set("Culinary Horizons");
            MaterialReplacer.RegisterGameObjectForShaderSwap(reinforcedfermenter.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            BuildPiece eitrchamber = new("culinary_horizons", "eitrchamber");
            eitrchamber.RequiredItems.Add("BlackMarble", 20);
            eitrchamber.RequiredItems.Add("Carapace", 15);
            eitrchamber.RequiredItems.Add("forestheart", 15);
            eitrchamber.RequiredItems.Add("BlackCore", 5);
            eitrchamber.RequiredItems.Add("DvergrKeyFragment", 2);
            eitrchamber.Category.Set("Culinary Horizons");
            MaterialReplacer.RegisterGameObjectForShaderSwap(eitrchamber.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            // Needs a Forge. elderwok is also the station for forestheart, smokingectoplasm and
            // the Forgotten Recipes tier, with the required levels rising from 1 to 5 down the
            // list.
            BuildPiece elderwok = new("culinary_horizons", "elderwok");
            elderwok.RequiredItems.Add("ElderBark", 15);
            elderwok.RequiredItems.Add("dokkborn", 8);
            elderwok.Category.Set("Culinary Horizons");
            elderwok.Crafting.Set(CraftingTable.Forge);
            MaterialReplacer.RegisterGameObjectForShaderSwap(elderwok.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            BuildPiece elderwok_ext1_obsidianequipment = new("culinary_horizons", "elderwok_ext1_obsidianequipment");
            elderwok_ext1_obsidianequipment.RequiredItems.Add("Obsidian", 20);
            elderwok_ext1_obsidianequipment.RequiredItems.Add("FineWood", 10);
            elderwok_ext1_obsidianequipment.RequiredItems.Add("Silver", 5);
            elderwok_ext1_obsidianequipment.RequiredItems.Add("Bronze", 5);
            elderwok_ext1_obsidianequipment.Category.Set("Culinary Horizons");
            MaterialReplacer.RegisterGameObjectForShaderSwap(elderwok_ext1_obsidianequipment.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            BuildPiece elderwok_ext2_shamanspots = new("culinary_horizons", "elderwok_ext2_shamanspots");
            elderwok_ext2_shamanspots.RequiredItems.Add("LinenThread", 20);
            elderwok_ext2_shamanspots.RequiredItems.Add("BlackMetal", 15);
            elderwok_ext2_shamanspots.RequiredItems.Add("FineWood", 10);
            elderwok_ext2_shamanspots.RequiredItems.Add("JuteRed", 5);
            elderwok_ext2_shamanspots.Category.Set("Culinary Horizons");
            MaterialReplacer.RegisterGameObjectForShaderSwap(elderwok_ext2_shamanspots.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            BuildPiece elderwok_ext3_carapacerazors = new("culinary_horizons", "elderwok_ext3_carapacerazors");
            elderwok_ext3_carapacerazors.RequiredItems.Add("Carapace", 20);
            elderwok_ext3_carapacerazors.RequiredItems.Add("YggdrasilWood", 10);
            elderwok_ext3_carapacerazors.RequiredItems.Add("Eitr", 5);
            elderwok_ext3_carapacerazors.RequiredItems.Add("Iron", 5);
            elderwok_ext3_carapacerazors.Category.Set("Culinary Horizons");
            MaterialReplacer.RegisterGameObjectForShaderSwap(elderwok_ext3_carapacerazors.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            BuildPiece elderwok_ext4_forgottencookbooks = new("culinary_horizons", "elderwok_ext4_forgottencookbooks");
            elderwok_ext4_forgottencookbooks.RequiredItems.Add("AskHide", 10);
            elderwok_ext4_forgottencookbooks.RequiredItems.Add("CharredBone", 10);
            elderwok_ext4_forgottencookbooks.RequiredItems.Add("CharredCogwheel", 2);
            elderwok_ext4_forgottencookbooks.Category.Set("Culinary Horizons");
            MaterialReplacer.RegisterGameObjectForShaderSwap(elderwok_ext4_forgottencookbooks.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            // Needs a Forge. The three swamp banquet materials below are crafted at this bench at
            // level 1.
            BuildPiece bronzewoodbanquetbench = new("culinary_horizons", "bronzewoodbanquetbench");
            bronzewoodbanquetbench.RequiredItems.Add("dokkborn", 10);
            bronzewoodbanquetbench.RequiredItems.Add("FineWood", 20);
            bronzewoodbanquetbench.RequiredItems.Add("IronNails", 20);
            bronzewoodbanquetbench.RequiredItems.Add("Stone", 20);
            bronzewoodbanquetbench.Category.Set("Culinary Horizons");
            bronzewoodbanquetbench.Crafting.Set(CraftingTable.Forge);
            MaterialReplacer.RegisterGameObjectForShaderSwap(bronzewoodbanquetbench.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            BuildPiece spicegrinder = new("culinary_horizons", "spicegrinder");
            spicegrinder.RequiredItems.Add("FineWood", 20);
            spicegrinder.RequiredItems.Add("BronzeNails", 10);
            spicegrinder.RequiredItems.Add("forestheart", 8);
            spicegrinder.RequiredItems.Add("Bronze", 5);
            spicegrinder.Category.Set("Culinary Horizons");
            spicegrinder.Crafting.Set(CraftingTable.Workbench);
            MaterialReplacer.RegisterGameObjectForShaderSwap(spicegrinder.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            BuildPiece alloyfurnace = new("culinary_horizons", "alloyfurnace");
            alloyfurnace.RequiredItems.Add("ElderBark", 20);
            alloyfurnace.RequiredItems.Add("Stone", 20);
            alloyfurnace.RequiredItems.Add("Iron", 10);
            alloyfurnace.RequiredItems.Add("smokingectoplasm", 5);
            alloyfurnace.Category.Set("Culinary Horizons");
            alloyfurnace.Crafting.Set(CraftingTable.Workbench);
            MaterialReplacer.RegisterGameObjectForShaderSwap(alloyfurnace.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            // The only piece here that needs the ArtisanTable as its crafting station.
            BuildPiece thejarlshearth = new("culinary_horizons", "thejarlshearth");
            thejarlshearth.RequiredItems.Add("Stone", 30);
            thejarlshearth.RequiredItems.Add("FineWood", 25);
            thejarlshearth.RequiredItems.Add("dokkborn", 10);
            thejarlshearth.RequiredItems.Add("glaesfir", 5);
            thejarlshearth.RequiredItems.Add("smokingectoplasm", 5);
            thejarlshearth.Category.Set("Culinary Horizons");
            thejarlshearth.Crafting.Set(CraftingTable.ArtisanTable);
            MaterialReplacer.RegisterGameObjectForShaderSwap(thejarlshearth.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            // FARMING PIECES
            BuildPiece watertrough = new("culinary_horizons", "watertrough");
            // Farming pieces use their own category string, so they are listed apart from the
            // Culinary Horizons stations.
            watertrough.RequiredItems.Add("FineWood", 20);
            watertrough.RequiredItems.Add("Tin", 12);
            watertrough.RequiredItems.Add("Resin", 10);
            watertrough.Category.Set("Culinary Horizons - Farming");
            watertrough.Crafting.Set(CraftingTable.Workbench);
            MaterialReplacer.RegisterGameObjectForShaderSwap(watertrough.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            // Links a crop buff list to the watertrough prefab name, with 40f as the third
            // argument and a single GrowthSpeed buff of 0.20f. toolrack repeats the same values;
            // spinningmill passes two buffs.
            CropBuffRegistry.Register("watertrough", "watertrough", 40f, new[] {
                new CropBuff(CropBuffType.GrowthSpeed, 0.20f)
            });
            
            BuildPiece toolrack = new("culinary_horizons", "toolrack");
            toolrack.RequiredItems.Add("RoundLog", 15);
            toolrack.RequiredItems.Add("Silver", 5);
            toolrack.RequiredItems.Add("dokkborn", 4);
            toolrack.RequiredItems.Add("WolfPelt", 4);
            toolrack.Category.Set("Culinary Horizons - Farming");
            toolrack.Crafting.Set(CraftingTable.Workbench);
            MaterialReplacer.RegisterGameObjectForShaderSwap(toolrack.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            CropBuffRegistry.Register("toolrack", "toolrack", 40f, new[] {
                new CropBuff(CropBuffType.GrowthSpeed, 0.20f)
            });
            
            BuildPiece spinningmill = new("culinary_horizons", "spinningmill");
            spinningmill.RequiredItems.Add("YggdrasilWood", 15);
            spinningmill.RequiredItems.Add("BlackMarble", 10);
            spinningmill.RequiredItems.Add("dokkborn", 5);
            spinningmill.Category.Set("Culinary Horizons - Farming");
            spinningmill.Crafting.Set(CraftingTable.Workbench);
            MaterialReplacer.RegisterGameObjectForShaderSwap(spinningmill.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            CropBuffRegistry.Register("spinningmill", "spinningmill", 40f, new[] {
                new CropBuff(CropBuffType.BonusDropChance, 0.10f),
                new CropBuff(CropBuffType.GrowthSpeed, 0.15f)
            });
            
            // GLAESFIR SCYTHE
            Item glaesfirscytheuncooked = new("culinary_horizons", "glaesfirscytheuncooked");
            // The scythe takes three items. The uncooked head is crafted at theworkshop level 2
            // from 6 glaesfir, 4 Stone and 2 LeatherScraps. The cooked head has no recipe in this
            // file. The finished scythe combines one cooked head with one ScytheHandle.
            glaesfirscytheuncooked.Crafting.Add("theworkshop", 2);
            glaesfirscytheuncooked.RequiredItems.Add("glaesfir", 6);
            glaesfirscytheuncooked.RequiredItems.Add("Stone", 4);
            glaesfirscytheuncooked.RequiredItems.Add("LeatherScraps", 2);
            glaesfirscytheuncooked.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(glaesfirscytheuncooked.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item glaesfirscythecooked = new("culinary_horizons", "glaesfirscythecooked");
            MaterialReplacer.RegisterGameObjectForShaderSwap(glaesfirscythecooked.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item glaesfirscythe = new("culinary_horizons", "glaesfirscythe");
            glaesfirscythe.Crafting.Add("theworkshop", 2);
            glaesfirscythe.RequiredItems.Add("glaesfirscythecooked", 1);
            glaesfirscythe.RequiredItems.Add("ScytheHandle", 1);
            // Each upgrade level of the scythe costs one glaesfir.
            glaesfirscythe.RequiredUpgradeItems.Add("glaesfir", 1);
            glaesfirscythe.CraftAmount = 1;
            // Keyed by the string "glaesfirscythe", which has to match the item's prefab name
            // exactly. The single BonusDropChance buff carries 0.10f.
            CropToolRegistry.Register("glaesfirscythe", new[] {
                new CropBuff(CropBuffType.BonusDropChance, 0.10f)
            });
            MaterialReplacer.RegisterGameObjectForShaderSwap(glaesfirscythe.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            
            // PLANTS, FOOD, and DISHEZZ
            // PLANTS
            Item forestheart = new("culinary_horizons", "forestheart");
            // forestheart is both a Greydwarf_Shaman drop and a level 1 elderwok recipe. One craft
            // turns 2 Blueberries, 2 Pukeberries and 1 GreydwarfEye into 2 forestheart.
            forestheart.DropsFrom.Add("Greydwarf_Shaman", 0.2f, 2, 3);  // 20% chance to drop up to 3
            forestheart.Crafting.Add("elderwok", 1);
            forestheart.RequiredItems.Add("Blueberries", 2);
            forestheart.RequiredItems.Add("Pukeberries", 2);
            forestheart.RequiredItems.Add("GreydwarfEye", 1);
            forestheart.CraftAmount = 2;
            MaterialReplacer.RegisterGameObjectForShaderSwap(forestheart.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

            Item giantspouch = new("culinary_horizons", "giantspouch");
            // Drop-only item with no recipe. Each Troll has a 0.5 chance to drop 1 to 2.
            giantspouch.DropsFrom.Add("Troll", 0.5f, 1, 2);
            MaterialReplacer.RegisterGameObjectForShaderSwap(giantspouch.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

            Item smokingectoplasm = new("culinary_horizons", "smokingectoplasm");
            // A chance of 1f means every Wraith drops 1 to 2. The same item can also be crafted at
            // elderwok level 2 from 3 Ectoplasm and 1 SurtlingCore.
            smokingectoplasm.DropsFrom.Add("Wraith", 1f, 1, 2);
            smokingectoplasm.Crafting.Add("elderwok", 2);
            smokingectoplasm.RequiredItems.Add("Ectoplasm", 3);
            smokingectoplasm.RequiredItems.Add("SurtlingCore", 1);
            smokingectoplasm.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(smokingectoplasm.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

            Item berzerkerbag = new("culinary_horizons", "berzerkerbag");
            berzerkerbag.DropsFrom.Add("GoblinBrute", 0.75f, 2, 3);
            MaterialReplacer.RegisterGameObjectForShaderSwap(berzerkerbag.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

            Item krigensstash = new("culinary_horizons", "krigensstash");
            // Both Jotun variants are registered separately, each with its own 0.5 chance and 1 to
            // 2 amount.
            krigensstash.DropsFrom.Add("JotunWarrior", 0.5f, 1, 2);
            krigensstash.DropsFrom.Add("JotunWarriorDualWield", 0.5f, 1, 2);
            MaterialReplacer.RegisterGameObjectForShaderSwap(krigensstash.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            // INGREDIENTS
            Item unprocessedgiantsseasoning = new("culinary_horizons", "unprocessedgiantsseasoning");
            // First spice tier. Each unprocessed seasoning is crafted at spicetable and yields 5.
            // The required level follows the order of the list: 1 for giants, 2 for surtling and
            // frosted, 3 for crackling and shrouded, 4 for sorrowful and jotunn.
            unprocessedgiantsseasoning.Crafting.Add("spicetable", 1);
            unprocessedgiantsseasoning.RequiredItems.Add("Dandelion", 3);
            unprocessedgiantsseasoning.RequiredItems.Add("Thistle", 1);
            unprocessedgiantsseasoning.CraftAmount = 5;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedgiantsseasoning.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item unprocessedsurtlingcinders = new("culinary_horizons", "unprocessedsurtlingcinders");
            unprocessedsurtlingcinders.Crafting.Add("spicetable", 2);
            unprocessedsurtlingcinders.RequiredItems.Add("BoneFragments", 2);
            unprocessedsurtlingcinders.RequiredItems.Add("Ooze", 1);
            unprocessedsurtlingcinders.RequiredItems.Add("Coal", 1);
            unprocessedsurtlingcinders.CraftAmount = 5;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedsurtlingcinders.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item unprocessedfrostedpowder = new("culinary_horizons", "unprocessedfrostedpowder");
            unprocessedfrostedpowder.Crafting.Add("spicetable", 2);
            unprocessedfrostedpowder.RequiredItems.Add("WolfFang", 4);
            unprocessedfrostedpowder.RequiredItems.Add("FreezeGland", 1);
            unprocessedfrostedpowder.CraftAmount = 5;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedfrostedpowder.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item unprocessedcracklingflakes = new("culinary_horizons", "unprocessedcracklingflakes");
            unprocessedcracklingflakes.Crafting.Add("spicetable", 3);
            unprocessedcracklingflakes.RequiredItems.Add("Flax", 3);
            unprocessedcracklingflakes.RequiredItems.Add("Cloudberry", 2);
            unprocessedcracklingflakes.CraftAmount = 5;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedcracklingflakes.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item unprocessedshroudedseasonings = new("culinary_horizons", "unprocessedshroudedseasonings");
            unprocessedshroudedseasonings.Crafting.Add("spicetable", 3);
            unprocessedshroudedseasonings.RequiredItems.Add("MushroomMagecap", 3);
            unprocessedshroudedseasonings.RequiredItems.Add("MushroomJotunPuffs", 2);
            unprocessedshroudedseasonings.CraftAmount = 5;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedshroudedseasonings.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item unprocessedsorrowfulcinders = new("culinary_horizons", "unprocessedsorrowfulcinders");
            unprocessedsorrowfulcinders.Crafting.Add("spicetable", 4);
            unprocessedsorrowfulcinders.RequiredItems.Add("MushroomSmokePuff", 2);
            unprocessedsorrowfulcinders.RequiredItems.Add("Vineberry", 1);
            unprocessedsorrowfulcinders.CraftAmount = 5;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedsorrowfulcinders.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item unprocessedjotunnsseasoning = new("culinary_horizons", "unprocessedjotunnsseasoning");
            unprocessedjotunnsseasoning.Crafting.Add("spicetable", 4);
            unprocessedjotunnsseasoning.RequiredItems.Add("KaleSeeds", 3);
            unprocessedjotunnsseasoning.RequiredItems.Add("Ice", 2);
            unprocessedjotunnsseasoning.CraftAmount = 5;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedjotunnsseasoning.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            // The processed seasonings are declared without any recipe in this file; they are the
            // items the cauldron recipes below consume.
            Item giantsseasoning = new("culinary_horizons", "giantsseasoning");
            MaterialReplacer.RegisterGameObjectForShaderSwap(giantsseasoning.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item surtlingcinders = new("culinary_horizons", "surtlingcinders");
            MaterialReplacer.RegisterGameObjectForShaderSwap(surtlingcinders.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item frostedpowder = new("culinary_horizons", "frostedpowder");
            MaterialReplacer.RegisterGameObjectForShaderSwap(frostedpowder.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item cracklingflakes = new("culinary_horizons", "cracklingflakes");
            MaterialReplacer.RegisterGameObjectForShaderSwap(cracklingflakes.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item shroudedseasonings = new("culinary_horizons", "shroudedseasonings");
            MaterialReplacer.RegisterGameObjectForShaderSwap(shroudedseasonings.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item sorrowfulcinders = new("culinary_horizons", "sorrowfulcinders");
            MaterialReplacer.RegisterGameObjectForShaderSwap(sorrowfulcinders.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item jotunnsseasoning = new("culinary_horizons", "jotunnsseasoning");
            MaterialReplacer.RegisterGameObjectForShaderSwap(jotunnsseasoning.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            // Second spice tier. Each recipe uses 5 of a first-tier unprocessed seasoning plus two
            // crop items and one regional spice, and yields 5. The first-tier seasoning is
            // therefore exchanged one for one: 5 unprocessedgiantsseasoning in, 5
            // unprocessedeldakras out.
            Item unprocessedeldakras = new("culinary_horizons", "unprocessedeldakras");
            unprocessedeldakras.Crafting.Add("spicetable", 1);
            unprocessedeldakras.RequiredItems.Add("unprocessedgiantsseasoning", 5);
            unprocessedeldakras.RequiredItems.Add("CarrotSeeds", 2);
            unprocessedeldakras.RequiredItems.Add("AncientSeed", 1);
            unprocessedeldakras.CraftAmount = 5;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedeldakras.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item unprocessedmarshmas = new("culinary_horizons", "unprocessedmarshmas");
            unprocessedmarshmas.Crafting.Add("spicetable", 2);
            unprocessedmarshmas.RequiredItems.Add("unprocessedsurtlingcinders", 5);
            unprocessedmarshmas.RequiredItems.Add("TurnipSeeds", 2);
            unprocessedmarshmas.RequiredItems.Add("SpiceForests", 1);
            unprocessedmarshmas.CraftAmount = 5;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedmarshmas.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item unprocessedvindfros = new("culinary_horizons", "unprocessedvindfros");
            unprocessedvindfros.Crafting.Add("spicetable", 2);
            unprocessedvindfros.RequiredItems.Add("unprocessedfrostedpowder", 5);
            unprocessedvindfros.RequiredItems.Add("OnionSeeds", 2);
            unprocessedvindfros.RequiredItems.Add("SpiceForests", 1);
            unprocessedvindfros.CraftAmount = 5;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedvindfros.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item unprocessedsolakras = new("culinary_horizons", "unprocessedsolakras");
            unprocessedsolakras.Crafting.Add("spicetable", 3);
            unprocessedsolakras.RequiredItems.Add("unprocessedcracklingflakes", 5);
            unprocessedsolakras.RequiredItems.Add("Barley", 2);
            unprocessedsolakras.RequiredItems.Add("SpiceMountains", 1);
            unprocessedsolakras.CraftAmount = 5;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedsolakras.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item unprocessedmistilteig = new("culinary_horizons", "unprocessedmistilteig");
            unprocessedmistilteig.Crafting.Add("spicetable", 3);
            unprocessedmistilteig.RequiredItems.Add("unprocessedshroudedseasonings", 5);
            unprocessedmistilteig.RequiredItems.Add("Sap", 2);
            unprocessedmistilteig.RequiredItems.Add("SpicePlains", 1);
            unprocessedmistilteig.CraftAmount = 5;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedmistilteig.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item unprocessedalvmas = new("culinary_horizons", "unprocessedalvmas");
            unprocessedalvmas.Crafting.Add("spicetable", 3);
            unprocessedalvmas.RequiredItems.Add("unprocessedsorrowfulcinders", 5);
            unprocessedalvmas.RequiredItems.Add("Fiddleheadfern", 1);
            unprocessedalvmas.RequiredItems.Add("SpiceMistlands", 1);
            unprocessedalvmas.CraftAmount = 5;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedalvmas.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item unprocessednordrkras = new("culinary_horizons", "unprocessednordrkras");
            unprocessednordrkras.Crafting.Add("spicetable", 3);
            unprocessednordrkras.RequiredItems.Add("unprocessedjotunnsseasoning", 5);
            unprocessednordrkras.RequiredItems.Add("Lingonberry", 1);
            unprocessednordrkras.RequiredItems.Add("SpiceAshlands", 1);
            unprocessednordrkras.CraftAmount = 5;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessednordrkras.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

            // Processed second-tier seasonings, with no recipe here. eldakras and marshmas are
            // consumed by the banquet material recipes further down.
            Item eldakras = new("culinary_horizons", "eldakras");
            MaterialReplacer.RegisterGameObjectForShaderSwap(eldakras.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

            Item marshmas = new("culinary_horizons", "marshmas");
            MaterialReplacer.RegisterGameObjectForShaderSwap(marshmas.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

            Item vindfros = new("culinary_horizons", "vindfros");
            MaterialReplacer.RegisterGameObjectForShaderSwap(vindfros.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

            Item solakras = new("culinary_horizons", "solakras");
            MaterialReplacer.RegisterGameObjectForShaderSwap(solakras.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

            Item mistilteig = new("culinary_horizons", "mistilteig");
            MaterialReplacer.RegisterGameObjectForShaderSwap(mistilteig.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

            Item alvmas = new("culinary_horizons", "alvmas");
            MaterialReplacer.RegisterGameObjectForShaderSwap(alvmas.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

            Item nordrkras = new("culinary_horizons", "nordrkras");
            MaterialReplacer.RegisterGameObjectForShaderSwap(nordrkras.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            // STAPLES / INGREDIENTS
            Item seasonedcookedboarmeat = new("culinary_horizons", "seasonedcookedboarmeat");
            // Enhanced foods are crafted at the game's piece_cauldron. The level follows the
            // seasoning used: giants 1, surtling 2, frosted 3, crackling and the tar-soaked lox 4,
            // shrouded 5, sorrowful 6, jotunn 7.
            seasonedcookedboarmeat.Crafting.Add("piece_cauldron", 1);
            seasonedcookedboarmeat.RequiredItems.Add("CookedMeat", 1);
            seasonedcookedboarmeat.RequiredItems.Add("giantsseasoning", 1);
            seasonedcookedboarmeat.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedcookedboarmeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            // Also makes the food placeable with the Feaster. The placed piece costs one of the
            // same item and returns it when removed, so placing and picking up only moves one item
            // in and out of the inventory.
            AddItemAsPiece(item: seasonedcookedboarmeat, category: "Enhanced Foods", tool: "Feaster", requirementItem: "seasonedcookedboarmeat", requirementAmount: 1, recover: true);
            
            Item seasonedcookeddeermeat = new("culinary_horizons", "seasonedcookeddeermeat");
            seasonedcookeddeermeat.Crafting.Add("piece_cauldron", 1);
            seasonedcookeddeermeat.RequiredItems.Add("CookedDeerMeat", 1);
            seasonedcookeddeermeat.RequiredItems.Add("giantsseasoning", 1);
            seasonedcookeddeermeat.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedcookeddeermeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: seasonedcookeddeermeat, category: "Enhanced Foods", tool: "Feaster", requirementItem: "seasonedcookeddeermeat", requirementAmount: 1, recover: true);
            
            Item seasonedmushroom = new("culinary_horizons", "seasonedmushroom");
            seasonedmushroom.Crafting.Add("piece_cauldron", 1);
            seasonedmushroom.RequiredItems.Add("Mushroom", 1);
            seasonedmushroom.RequiredItems.Add("giantsseasoning", 1);
            // CraftAmount 2: one Mushroom and one giantsseasoning give two seasoned mushrooms.
            seasonedmushroom.CraftAmount = 2;
            MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedmushroom.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: seasonedmushroom, category: "Enhanced Foods", tool: "Feaster", requirementItem: "seasonedmushroom", requirementAmount: 1, recover: true);
            
            Item seasonedcarrot = new("culinary_horizons", "seasonedcarrot");
            seasonedcarrot.Crafting.Add("piece_cauldron", 1);
            seasonedcarrot.RequiredItems.Add("Carrot", 1);
            seasonedcarrot.RequiredItems.Add("giantsseasoning", 1);
            seasonedcarrot.CraftAmount = 2;
            MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedcarrot.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: seasonedcarrot, category: "Enhanced Foods", tool: "Feaster", requirementItem: "seasonedcarrot", requirementAmount: 1, recover: true);
            
            Item seasonedsausages = new("culinary_horizons", "seasonedsausages");
            seasonedsausages.Crafting.Add("piece_cauldron", 2);
            seasonedsausages.RequiredItems.Add("Sausages", 4);
            seasonedsausages.RequiredItems.Add("surtlingcinders", 1);
            // Four Sausages and one surtlingcinders give four, so a single seasoning covers the
            // whole batch.
            seasonedsausages.CraftAmount = 4;
            MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedsausages.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: seasonedsausages, category: "Enhanced Foods", tool: "Feaster", requirementItem: "seasonedsausages", requirementAmount: 1, recover: true);
            
            Item seasonedturnip = new("culinary_horizons", "seasonedturnip");
            seasonedturnip.Crafting.Add("piece_cauldron", 2);
            seasonedturnip.RequiredItems.Add("Turnip", 1);
            seasonedturnip.RequiredItems.Add("surtlingcinders", 1);
            seasonedturnip.CraftAmount = 2;
            MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedturnip.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: seasonedturnip, category: "Enhanced Foods", tool: "Feaster", requirementItem: "seasonedturnip", requirementAmount: 1, recover: true);
            
            Item sparklingmuckshake = new("culinary_horizons", "sparklingmuckshake");
            sparklingmuckshake.Crafting.Add("piece_cauldron", 2);
            sparklingmuckshake.RequiredItems.Add("ShocklateSmoothie", 1);
            sparklingmuckshake.RequiredItems.Add("surtlingcinders", 1);
            sparklingmuckshake.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(sparklingmuckshake.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: sparklingmuckshake, category: "Enhanced Foods", tool: "Feaster", requirementItem: "sparklingmuckshake", requirementAmount: 1, recover: true);
            
            // SECONDS
            Item seasonedcookedwolfmeat = new("culinary_horizons", "seasonedcookedwolfmeat");
            seasonedcookedwolfmeat.Crafting.Add("piece_cauldron", 3);
            seasonedcookedwolfmeat.RequiredItems.Add("CookedWolfMeat", 1);
            seasonedcookedwolfmeat.RequiredItems.Add("frostedpowder", 1);
            seasonedcookedwolfmeat.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedcookedwolfmeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: seasonedcookedwolfmeat, category: "Enhanced Foods", tool: "Feaster", requirementItem: "seasonedcookedwolfmeat", requirementAmount: 1, recover: true);
            
            Item seasonedvegetableskewer = new("culinary_horizons", "seasonedvegetableskewer");
            seasonedvegetableskewer.Crafting.Add("piece_cauldron", 3);
            // Requirements are given as prefab name strings, and seasonedonion is declared a few
            // statements after this recipe names it. The banquet pieces below likewise name their
            // _material items before those items are declared.
            seasonedvegetableskewer.RequiredItems.Add("seasonedonion", 1);
            seasonedvegetableskewer.RequiredItems.Add("seasonedcarrot", 1);
            seasonedvegetableskewer.RequiredItems.Add("seasonedmushroom", 1);
            seasonedvegetableskewer.RequiredItems.Add("frostedpowder", 1);
            seasonedvegetableskewer.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedvegetableskewer.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: seasonedvegetableskewer, category: "Enhanced Foods", tool: "Feaster", requirementItem: "seasonedvegetableskewer", requirementAmount: 1, recover: true);
            
            Item seasonedonion = new("culinary_horizons", "seasonedonion");
            seasonedonion.Crafting.Add("piece_cauldron", 3);
            seasonedonion.RequiredItems.Add("Onion", 1);
            seasonedonion.RequiredItems.Add("frostedpowder", 1);
            seasonedonion.CraftAmount = 2;
            MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedonion.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: seasonedonion, category: "Enhanced Foods", tool: "Feaster", requirementItem: "seasonedonion", requirementAmount: 1, recover: true);
            
            Item sprinkledeyescream = new("culinary_horizons", "sprinkledeyescream");
            sprinkledeyescream.Crafting.Add("piece_cauldron", 3);
            sprinkledeyescream.RequiredItems.Add("Eyescream", 1);
            sprinkledeyescream.RequiredItems.Add("frostedpowder", 1);
            sprinkledeyescream.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(sprinkledeyescream.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: sprinkledeyescream, category: "Enhanced Foods", tool: "Feaster", requirementItem: "sprinkledeyescream", requirementAmount: 1, recover: true);
            
            // The dough is crafted but has no placeable piece. Its baked form, seededbread, has no
            // recipe here and is placeable. The same split between a crafted raw item and an
            // uncrafted finished item repeats for the lox meat, platters, pies, bounty, supreme
            // and exotic meats.
            Item seededbreaddough = new("culinary_horizons", "seededbreaddough");
            seededbreaddough.Crafting.Add("piece_cauldron", 4);
            seededbreaddough.RequiredItems.Add("BreadDough", 1);
            seededbreaddough.RequiredItems.Add("cracklingflakes", 1);
            seededbreaddough.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(seededbreaddough.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item seededbread = new("culinary_horizons", "seededbread");
            MaterialReplacer.RegisterGameObjectForShaderSwap(seededbread.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: seededbread, category: "Enhanced Foods", tool: "Feaster", requirementItem: "seededbread", requirementAmount: 1, recover: true);
            
            // One LoxMeat soaked in 2 Tar at cauldron level 4. Neither roastedloxmeat nor
            // charredloxmeat has a recipe in this file.
            Item soakedloxmeat = new("culinary_horizons", "soakedloxmeat");
            soakedloxmeat.Crafting.Add("piece_cauldron", 4);
            soakedloxmeat.RequiredItems.Add("LoxMeat", 1);
            soakedloxmeat.RequiredItems.Add("Tar", 2);
            soakedloxmeat.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(soakedloxmeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item roastedloxmeat = new("culinary_horizons", "roastedloxmeat");
            MaterialReplacer.RegisterGameObjectForShaderSwap(roastedloxmeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: roastedloxmeat, category: "Enhanced Foods", tool: "Feaster", requirementItem: "roastedloxmeat", requirementAmount: 1, recover: true);
            
            Item charredloxmeat = new("culinary_horizons", "charredloxmeat");
            MaterialReplacer.RegisterGameObjectForShaderSwap(charredloxmeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            // Pairs roastedloxmeat with charredloxmeat in CookOvercookRegistry by name. The call
            // comes after both items have been declared.
            CookOvercookRegistry.Register("roastedloxmeat", "charredloxmeat");
            AddItemAsPiece(item: charredloxmeat, category: "Enhanced Foods", tool: "Feaster", requirementItem: "charredloxmeat", requirementAmount: 1, recover: true);
            
            Item fishskewer = new("culinary_horizons", "fishskewer");
            fishskewer.Crafting.Add("piece_cauldron", 4);
            fishskewer.RequiredItems.Add("Cloudberry", 2);
            fishskewer.RequiredItems.Add("FishRaw", 2);
            fishskewer.RequiredItems.Add("seasonedmushroom", 2);
            fishskewer.RequiredItems.Add("cracklingflakes", 1);
            fishskewer.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(fishskewer.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: fishskewer, category: "Enhanced Foods", tool: "Feaster", requirementItem: "fishskewer", requirementAmount: 1, recover: true);
            
            // Shrouded tier at cauldron level 5: two raw mushrooms, or one cooked meat, plus one
            // shroudedseasonings per craft, each yielding one.
            Item infusedmagecaps = new("culinary_horizons", "infusedmagecaps");
            infusedmagecaps.Crafting.Add("piece_cauldron", 5);
            infusedmagecaps.RequiredItems.Add("MushroomMagecap", 2);
            infusedmagecaps.RequiredItems.Add("shroudedseasonings", 1);
            infusedmagecaps.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(infusedmagecaps.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: infusedmagecaps, category: "Enhanced Foods", tool: "Feaster", requirementItem: "infusedmagecaps", requirementAmount: 1, recover: true);
            
            Item infusedjotunnpuffs = new("culinary_horizons", "infusedjotunnpuffs");
            infusedjotunnpuffs.Crafting.Add("piece_cauldron", 5);
            infusedjotunnpuffs.RequiredItems.Add("MushroomJotunPuffs", 2);
            infusedjotunnpuffs.RequiredItems.Add("shroudedseasonings", 1);
            infusedjotunnpuffs.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(infusedjotunnpuffs.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: infusedjotunnpuffs, category: "Enhanced Foods", tool: "Feaster", requirementItem: "infusedjotunnpuffs", requirementAmount: 1, recover: true);
            
            Item infusedcookedseekermeat = new("culinary_horizons", "infusedcookedseekermeat");
            infusedcookedseekermeat.Crafting.Add("piece_cauldron", 5);
            infusedcookedseekermeat.RequiredItems.Add("CookedBugMeat", 1);
            infusedcookedseekermeat.RequiredItems.Add("shroudedseasonings", 1);
            infusedcookedseekermeat.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(infusedcookedseekermeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: infusedcookedseekermeat, category: "Enhanced Foods", tool: "Feaster", requirementItem: "infusedcookedseekermeat", requirementAmount: 1, recover: true);
            
            Item infusedcookedharemeat = new("culinary_horizons", "infusedcookedharemeat");
            infusedcookedharemeat.Crafting.Add("piece_cauldron", 5);
            infusedcookedharemeat.RequiredItems.Add("CookedHareMeat", 1);
            infusedcookedharemeat.RequiredItems.Add("shroudedseasonings", 1);
            infusedcookedharemeat.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(infusedcookedharemeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: infusedcookedharemeat, category: "Enhanced Foods", tool: "Feaster", requirementItem: "infusedcookedharemeat", requirementAmount: 1, recover: true);
            
            // Sorrowful tier at cauldron level 6: one raw or meat item plus one sorrowfulcinders
            // each.
            Item charredsmokepuff = new("culinary_horizons", "charredsmokepuff");
            charredsmokepuff.Crafting.Add("piece_cauldron", 6);
            charredsmokepuff.RequiredItems.Add("MushroomSmokePuff", 1);
            charredsmokepuff.RequiredItems.Add("sorrowfulcinders", 1);
            charredsmokepuff.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(charredsmokepuff.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: charredsmokepuff, category: "Enhanced Foods", tool: "Feaster", requirementItem: "charredsmokepuff", requirementAmount: 1, recover: true);
            
            Item scorchedasksvintail = new("culinary_horizons", "scorchedasksvintail");
            scorchedasksvintail.Crafting.Add("piece_cauldron", 6);
            scorchedasksvintail.RequiredItems.Add("AsksvinMeat", 1);
            scorchedasksvintail.RequiredItems.Add("sorrowfulcinders", 1);
            scorchedasksvintail.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(scorchedasksvintail.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: scorchedasksvintail, category: "Enhanced Foods", tool: "Feaster", requirementItem: "scorchedasksvintail", requirementAmount: 1, recover: true);
            
            Item scorchedmorgenheart = new("culinary_horizons", "scorchedmorgenheart");
            scorchedmorgenheart.Crafting.Add("piece_cauldron", 6);
            scorchedmorgenheart.RequiredItems.Add("MorgenHeart", 1);
            scorchedmorgenheart.RequiredItems.Add("sorrowfulcinders", 1);
            scorchedmorgenheart.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(scorchedmorgenheart.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: scorchedmorgenheart, category: "Enhanced Foods", tool: "Feaster", requirementItem: "scorchedmorgenheart", requirementAmount: 1, recover: true);
            
            Item scorchedvolturemeat = new("culinary_horizons", "scorchedvolturemeat");
            scorchedvolturemeat.Crafting.Add("piece_cauldron", 6);
            scorchedvolturemeat.RequiredItems.Add("VoltureMeat", 1);
            scorchedvolturemeat.RequiredItems.Add("sorrowfulcinders", 1);
            scorchedvolturemeat.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(scorchedvolturemeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: scorchedvolturemeat, category: "Enhanced Foods", tool: "Feaster", requirementItem: "scorchedvolturemeat", requirementAmount: 1, recover: true);
            
            // Jotunn tier at cauldron level 7. Kale, Poteitr and the frozen branch yield 2 per
            // craft; the moose meat yields 1.
            Item seasonedcookedmoosemeat = new("culinary_horizons", "seasonedcookedmoosemeat");
            seasonedcookedmoosemeat.Crafting.Add("piece_cauldron", 7);
            seasonedcookedmoosemeat.RequiredItems.Add("CookedMooseMeat", 1);
            seasonedcookedmoosemeat.RequiredItems.Add("jotunnsseasoning", 1);
            seasonedcookedmoosemeat.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedcookedmoosemeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: seasonedcookedmoosemeat, category: "Enhanced Foods", tool: "Feaster", requirementItem: "seasonedcookedmoosemeat", requirementAmount: 1, recover: true);
            
            Item seasonedkale = new("culinary_horizons", "seasonedkale");
            seasonedkale.Crafting.Add("piece_cauldron", 7);
            seasonedkale.RequiredItems.Add("Kale", 1);
            seasonedkale.RequiredItems.Add("jotunnsseasoning", 1);
            seasonedkale.CraftAmount = 2;
            MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedkale.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: seasonedkale, category: "Enhanced Foods", tool: "Feaster", requirementItem: "seasonedkale", requirementAmount: 1, recover: true);
            
            Item seasonedpoteitr = new("culinary_horizons", "seasonedpoteitr");
            seasonedpoteitr.Crafting.Add("piece_cauldron", 7);
            seasonedpoteitr.RequiredItems.Add("Poteitr", 1);
            seasonedpoteitr.RequiredItems.Add("jotunnsseasoning", 1);
            seasonedpoteitr.CraftAmount = 2;
            MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedpoteitr.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: seasonedpoteitr, category: "Enhanced Foods", tool: "Feaster", requirementItem: "seasonedpoteitr", requirementAmount: 1, recover: true);
            
            Item sprinkledfrozenbranch = new("culinary_horizons", "sprinkledfrozenbranch");
            sprinkledfrozenbranch.Crafting.Add("piece_cauldron", 7);
            sprinkledfrozenbranch.RequiredItems.Add("BarkaBranch", 1);
            sprinkledfrozenbranch.RequiredItems.Add("jotunnsseasoning", 1);
            sprinkledfrozenbranch.CraftAmount = 2;
            MaterialReplacer.RegisterGameObjectForShaderSwap(sprinkledfrozenbranch.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: sprinkledfrozenbranch, category: "Enhanced Foods", tool: "Feaster", requirementItem: "sprinkledfrozenbranch", requirementAmount: 1, recover: true);

            // EXAMPLES (session-driven)
            FoodSetExample.RegisterExampleSet(CHV_assets);

            // FORGOTTEN RECIPES
            Item marbledmixedmeats = new("culinary_horizons", "marbledmixedmeats");
            // Forgotten Recipes combine enhanced foods. The first three are made at piece_cauldron
            // level 1, the rest at elderwok levels 1 to 5. The category string "Forgotten Recipes"
            // is one that PieceCategoryTabTextFix matches to resize its tab text.
            marbledmixedmeats.Crafting.Add("piece_cauldron", 1);
            marbledmixedmeats.RequiredItems.Add("seasonedcookedboarmeat", 2);
            marbledmixedmeats.RequiredItems.Add("seasonedcookeddeermeat", 2);
            marbledmixedmeats.RequiredItems.Add("NeckTail", 2);
            marbledmixedmeats.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(marbledmixedmeats.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: marbledmixedmeats, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "marbledmixedmeats", requirementAmount: 1, recover: true);

            Item honeycoatedvegetables = new("culinary_horizons", "honeycoatedvegetables");
            honeycoatedvegetables.Crafting.Add("piece_cauldron", 1);
            honeycoatedvegetables.RequiredItems.Add("seasonedcarrot", 4);
            honeycoatedvegetables.RequiredItems.Add("seasonedmushroom", 3);
            honeycoatedvegetables.RequiredItems.Add("Honey", 2);
            honeycoatedvegetables.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(honeycoatedvegetables.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: honeycoatedvegetables, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "honeycoatedvegetables", requirementAmount: 1, recover: true);
            
            Item berrybraisedboar = new("culinary_horizons", "berrybraisedboar");
            berrybraisedboar.Crafting.Add("piece_cauldron", 1);
            berrybraisedboar.RequiredItems.Add("QueensJam", 2);
            berrybraisedboar.RequiredItems.Add("seasonedcookedboarmeat", 2);
            berrybraisedboar.RequiredItems.Add("Honey", 2);
            berrybraisedboar.RequiredItems.Add("GreydwarfEye", 2);
            berrybraisedboar.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(berrybraisedboar.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: berrybraisedboar, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "berrybraisedboar", requirementAmount: 1, recover: true);
            
            Item agedcuredmeats = new("culinary_horizons", "agedcuredmeats");
            agedcuredmeats.Crafting.Add("elderwok", 1);
            agedcuredmeats.RequiredItems.Add("seasonedsausages", 3);
            agedcuredmeats.RequiredItems.Add("seasonedcookedboarmeat", 1);
            agedcuredmeats.RequiredItems.Add("seasonedcookeddeermeat", 1);
            agedcuredmeats.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(agedcuredmeats.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: agedcuredmeats, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "agedcuredmeats", requirementAmount: 1, recover: true);

            Item sweetenedvegetablebowl = new("culinary_horizons", "sweetenedvegetablebowl");
            sweetenedvegetablebowl.Crafting.Add("elderwok", 1);
            sweetenedvegetablebowl.RequiredItems.Add("Honey", 4);
            sweetenedvegetablebowl.RequiredItems.Add("seasonedmushroom", 4);
            sweetenedvegetablebowl.RequiredItems.Add("seasonedcarrot", 3);
            sweetenedvegetablebowl.RequiredItems.Add("seasonedturnip", 2);
            sweetenedvegetablebowl.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(sweetenedvegetablebowl.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: sweetenedvegetablebowl, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "sweetenedvegetablebowl", requirementAmount: 1, recover: true);
            
            Item swampystew = new("culinary_horizons", "swampystew");
            swampystew.Crafting.Add("elderwok", 1);
            swampystew.RequiredItems.Add("seasonedturnip", 3);
            swampystew.RequiredItems.Add("Ooze", 3);
            swampystew.RequiredItems.Add("Guck", 2);
            swampystew.RequiredItems.Add("seasonedcookedboarmeat", 1);
            swampystew.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(swampystew.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: swampystew, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "swampystew", requirementAmount: 1, recover: true);
            
            Item fenringmeatboard = new("culinary_horizons", "fenringmeatboard");
            fenringmeatboard.Crafting.Add("elderwok", 2);
            fenringmeatboard.RequiredItems.Add("seasonedcookedwolfmeat", 4);
            fenringmeatboard.RequiredItems.Add("CookedBjornMeat", 2);
            fenringmeatboard.RequiredItems.Add("seasonedcookeddeermeat", 1);
            fenringmeatboard.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(fenringmeatboard.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: fenringmeatboard, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "fenringmeatboard", requirementAmount: 1, recover: true);
            
            Item highlandssoup = new("culinary_horizons", "highlandssoup");
            highlandssoup.Crafting.Add("elderwok", 2);
            highlandssoup.RequiredItems.Add("seasonedonion", 4);
            highlandssoup.RequiredItems.Add("Mushroom", 4);
            highlandssoup.RequiredItems.Add("seasonedcarrot", 2);
            highlandssoup.RequiredItems.Add("seasonedturnip", 2);
            highlandssoup.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(highlandssoup.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: highlandssoup, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "highlandssoup", requirementAmount: 1, recover: true);
            
            Item poacheddrakescales = new("culinary_horizons", "poacheddrakescales");
            poacheddrakescales.Crafting.Add("elderwok", 2);
            poacheddrakescales.RequiredItems.Add("sprinkledeyescream", 2);
            poacheddrakescales.RequiredItems.Add("seasonedonion", 2);
            poacheddrakescales.RequiredItems.Add("seasonedcookedwolfmeat", 2);
            poacheddrakescales.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(poacheddrakescales.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: poacheddrakescales, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "poacheddrakescales", requirementAmount: 1, recover: true);
            
            // The platter is crafted unbaked at elderwok level 3 from 8 Cloudberry and 3
            // seededbreaddough. Only the baked mixeddoughplatter is placeable.
            Item unbakedmixeddoughplatter = new("culinary_horizons", "unbakedmixeddoughplatter");
            unbakedmixeddoughplatter.Crafting.Add("elderwok", 3);
            unbakedmixeddoughplatter.RequiredItems.Add("Cloudberry", 8);
            unbakedmixeddoughplatter.RequiredItems.Add("seededbreaddough", 3);
            unbakedmixeddoughplatter.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unbakedmixeddoughplatter.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item mixeddoughplatter = new("culinary_horizons", "mixeddoughplatter");
            MaterialReplacer.RegisterGameObjectForShaderSwap(mixeddoughplatter.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: mixeddoughplatter, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "mixeddoughplatter", requirementAmount: 1, recover: true);
            
            Item unbakedtarredplainspies = new("culinary_horizons", "unbakedtarredplainspies");
            unbakedtarredplainspies.Crafting.Add("elderwok", 3);
            unbakedtarredplainspies.RequiredItems.Add("BarleyFlour", 6);
            unbakedtarredplainspies.RequiredItems.Add("soakedloxmeat", 3);
            unbakedtarredplainspies.RequiredItems.Add("BjornMeat", 3);
            unbakedtarredplainspies.RequiredItems.Add("cracklingflakes", 2);
            unbakedtarredplainspies.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(unbakedtarredplainspies.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item tarredplainspies = new("culinary_horizons", "tarredplainspies");
            MaterialReplacer.RegisterGameObjectForShaderSwap(tarredplainspies.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: tarredplainspies, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "tarredplainspies", requirementAmount: 1, recover: true);
            
            Item charredtarredplainspies = new("culinary_horizons", "charredtarredplainspies");
            MaterialReplacer.RegisterGameObjectForShaderSwap(charredtarredplainspies.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            // Pairs tarredplainspies with its charred form in CookOvercookRegistry, the same way
            // as the lox meat pair.
            CookOvercookRegistry.Register("tarredplainspies", "charredtarredplainspies");
            AddItemAsPiece(item: charredtarredplainspies, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "charredtarredplainspies", requirementAmount: 1, recover: true);
            
            Item uncookedjotunnsbounty = new("culinary_horizons", "uncookedjotunnsbounty");
            uncookedjotunnsbounty.Crafting.Add("elderwok", 4);
            uncookedjotunnsbounty.RequiredItems.Add("infusedjotunnpuffs", 4);
            uncookedjotunnsbounty.RequiredItems.Add("infusedcookedseekermeat", 3);
            uncookedjotunnsbounty.RequiredItems.Add("infusedcookedharemeat", 2);
            uncookedjotunnsbounty.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(uncookedjotunnsbounty.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item jotunnsbounty = new("culinary_horizons", "jotunnsbounty");
            MaterialReplacer.RegisterGameObjectForShaderSwap(jotunnsbounty.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: jotunnsbounty, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "jotunnsbounty", requirementAmount: 1, recover: true);
            
            Item uncookedseekersupreme = new("culinary_horizons", "uncookedseekersupreme");
            uncookedseekersupreme.Crafting.Add("elderwok", 4);
            uncookedseekersupreme.RequiredItems.Add("infusedmagecaps", 4);
            uncookedseekersupreme.RequiredItems.Add("RoyalJelly", 4);
            uncookedseekersupreme.RequiredItems.Add("seasonedonion", 3);
            uncookedseekersupreme.RequiredItems.Add("infusedcookedseekermeat", 2);
            uncookedseekersupreme.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(uncookedseekersupreme.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item seekersupreme = new("culinary_horizons", "seekersupreme");
            MaterialReplacer.RegisterGameObjectForShaderSwap(seekersupreme.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: seekersupreme, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "seekersupreme", requirementAmount: 1, recover: true);

            Item gjallsfireybroth = new("culinary_horizons", "gjallsfireybroth");
            gjallsfireybroth.Crafting.Add("elderwok", 4);
            gjallsfireybroth.RequiredItems.Add("RoyalJelly", 5);
            gjallsfireybroth.RequiredItems.Add("Sap", 3);
            gjallsfireybroth.RequiredItems.Add("Bilebag", 1);
            gjallsfireybroth.RequiredItems.Add("shroudedseasonings", 1);
            gjallsfireybroth.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(gjallsfireybroth.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: gjallsfireybroth, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "gjallsfireybroth", requirementAmount: 1, recover: true);
            
            // Made from the sorrowful-tier scorched meats at elderwok level 5. Only the finished
            // exoticmeats gets a piece.
            Item uncookedexoticmeats = new("culinary_horizons", "uncookedexoticmeats");
            uncookedexoticmeats.Crafting.Add("elderwok", 5);
            uncookedexoticmeats.RequiredItems.Add("scorchedvolturemeat", 4);
            uncookedexoticmeats.RequiredItems.Add("scorchedasksvintail", 2);
            uncookedexoticmeats.RequiredItems.Add("Vineberry", 1);
            uncookedexoticmeats.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(uncookedexoticmeats.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item exoticmeats = new("culinary_horizons", "exoticmeats");
            MaterialReplacer.RegisterGameObjectForShaderSwap(exoticmeats.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: exoticmeats, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "exoticmeats", requirementAmount: 1, recover: true);
            
            Item smokedsalad = new("culinary_horizons", "smokedsalad");
            smokedsalad.Crafting.Add("elderwok", 5);
            smokedsalad.RequiredItems.Add("Fiddleheadfern", 5);
            smokedsalad.RequiredItems.Add("charredsmokepuff", 2);
            smokedsalad.RequiredItems.Add("infusedjotunnpuffs", 2);
            smokedsalad.RequiredItems.Add("infusedmagecaps", 2);
            smokedsalad.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(smokedsalad.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: smokedsalad, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "smokedsalad", requirementAmount: 1, recover: true);
            
            Item distilledvalkyrieessence = new("culinary_horizons", "distilledvalkyrieessence");
            distilledvalkyrieessence.Crafting.Add("elderwok", 5);
            distilledvalkyrieessence.RequiredItems.Add("Honey", 4);
            distilledvalkyrieessence.RequiredItems.Add("ProustitePowder", 3);
            distilledvalkyrieessence.RequiredItems.Add("CelestialFeather", 2);
            distilledvalkyrieessence.RequiredItems.Add("VoltureEgg", 2);
            distilledvalkyrieessence.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(distilledvalkyrieessence.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: distilledvalkyrieessence, category: "Forgotten Recipes", tool: "Feaster", requirementItem: "distilledvalkyrieessence", requirementAmount: 1, recover: true);

            // BANQUETS
            Item firstlandsfeast = new("culinary_horizons", "firstlandsfeast");
            // A banquet uses two items. The banquet prefab is only a placeable piece, and its
            // build cost is one _material item, which is the craftable one. For example,
            // firstlandsfeast is placed with the Feaster for one firstlandsfeast_material. That
            // material is crafted at piece_cauldron level 1 from 3 CookedBjornMeat, 2
            // marbledmixedmeats, 1 berrybraisedboar and 1 eldakras, and it is returned when the
            // piece is removed.
            MaterialReplacer.RegisterGameObjectForShaderSwap(firstlandsfeast.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: firstlandsfeast, category: "Banquets", tool: "Feaster", requirementItem: "firstlandsfeast_material", requirementAmount: 1, recover: true);

            Item firstlandsfeast_material = new("culinary_horizons", "firstlandsfeast_material");
            firstlandsfeast_material.Crafting.Add("piece_cauldron", 1);
            firstlandsfeast_material.RequiredItems.Add("CookedBjornMeat", 3);
            firstlandsfeast_material.RequiredItems.Add("marbledmixedmeats", 2);
            firstlandsfeast_material.RequiredItems.Add("berrybraisedboar", 1);
            firstlandsfeast_material.RequiredItems.Add("eldakras", 1);
            firstlandsfeast_material.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(firstlandsfeast_material.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item pinesmokedvegetables = new("culinary_horizons", "pinesmokedvegetables");
            MaterialReplacer.RegisterGameObjectForShaderSwap(pinesmokedvegetables.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: pinesmokedvegetables, category: "Banquets", tool: "Feaster", requirementItem: "pinesmokedvegetables_material", requirementAmount: 1, recover: true);

            Item pinesmokedvegetables_material = new("culinary_horizons", "pinesmokedvegetables_material");
            pinesmokedvegetables_material.Crafting.Add("piece_cauldron", 1);
            pinesmokedvegetables_material.RequiredItems.Add("MushroomYellow", 8);
            pinesmokedvegetables_material.RequiredItems.Add("honeycoatedvegetables", 2);
            pinesmokedvegetables_material.RequiredItems.Add("PineCone", 1);
            pinesmokedvegetables_material.RequiredItems.Add("eldakras", 1);
            pinesmokedvegetables_material.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(pinesmokedvegetables_material.Prefab, MaterialReplacer.ShaderType.UseUnityShader); 
            
            Item eldersinfusedsap = new("culinary_horizons", "eldersinfusedsap");
            MaterialReplacer.RegisterGameObjectForShaderSwap(eldersinfusedsap.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: eldersinfusedsap, category: "Banquets", tool: "Feaster", requirementItem: "eldersinfusedsap_material", requirementAmount: 1, recover: true);
            
            Item eldersinfusedsap_material = new("culinary_horizons", "eldersinfusedsap_material");
            eldersinfusedsap_material.Crafting.Add("piece_cauldron", 1);
            eldersinfusedsap_material.RequiredItems.Add("Resin", 30);
            eldersinfusedsap_material.RequiredItems.Add("seasonedmushroom", 6);
            eldersinfusedsap_material.RequiredItems.Add("forestheart", 3);
            eldersinfusedsap_material.RequiredItems.Add("eldakras", 3);
            eldersinfusedsap_material.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(eldersinfusedsap_material.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item drippingporktrimmings = new("culinary_horizons", "drippingporktrimmings");
            MaterialReplacer.RegisterGameObjectForShaderSwap(drippingporktrimmings.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: drippingporktrimmings, category: "Banquets", tool: "Feaster", requirementItem: "drippingporktrimmings_material", requirementAmount: 1, recover: true);
            
            Item drippingporktrimmings_material = new("culinary_horizons", "drippingporktrimmings_material");
            // The three swamp banquet materials are crafted at bronzewoodbanquetbench level 1, and
            // each needs one marshmas.
            drippingporktrimmings_material.Crafting.Add("bronzewoodbanquetbench", 1);
            drippingporktrimmings_material.RequiredItems.Add("Ooze", 12);
            drippingporktrimmings_material.RequiredItems.Add("seasonedturnip", 6);
            drippingporktrimmings_material.RequiredItems.Add("agedcuredmeats", 3);
            drippingporktrimmings_material.RequiredItems.Add("marshmas", 1);
            drippingporktrimmings_material.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(drippingporktrimmings_material.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item rootsandshootsplatter = new("culinary_horizons", "rootsandshootsplatter");
            MaterialReplacer.RegisterGameObjectForShaderSwap(rootsandshootsplatter.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: rootsandshootsplatter, category: "Banquets", tool: "Feaster", requirementItem: "rootsandshootsplatter_material", requirementAmount: 1, recover: true);
            
            Item rootsandshootsplatter_material = new("culinary_horizons", "rootsandshootsplatter_material");
            rootsandshootsplatter_material.Crafting.Add("bronzewoodbanquetbench", 1);
            rootsandshootsplatter_material.RequiredItems.Add("Root", 5);
            rootsandshootsplatter_material.RequiredItems.Add("Guck", 4);
            rootsandshootsplatter_material.RequiredItems.Add("sweetenedvegetablebowl", 2);
            rootsandshootsplatter_material.RequiredItems.Add("marshmas", 1);
            rootsandshootsplatter_material.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(rootsandshootsplatter_material.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item leachersale = new("culinary_horizons", "leachersale");
            MaterialReplacer.RegisterGameObjectForShaderSwap(leachersale.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            AddItemAsPiece(item: leachersale, category: "Banquets", tool: "Feaster", requirementItem: "leachersale_material", requirementAmount: 1, recover: true);
            
            Item leachersale_material = new("culinary_horizons", "leachersale_material");
            leachersale_material.Crafting.Add("bronzewoodbanquetbench", 1);
            leachersale_material.RequiredItems.Add("Bloodbag", 8);
            leachersale_material.RequiredItems.Add("MeadTasty", 3);
            leachersale_material.RequiredItems.Add("swampystew", 2);
            leachersale_material.RequiredItems.Add("marshmas", 1);
            leachersale_material.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(leachersale_material.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            
            // SLOT VISUALS
            Item glaesfir = new("culinary_horizons", "glaesfir");
            // glaesfir and dokkborn have no recipe in this file, yet they are build costs for
            // several pieces and items above.
            MaterialReplacer.RegisterGameObjectForShaderSwap(glaesfir.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            Item dokkborn = new("culinary_horizons", "dokkborn");
            MaterialReplacer.RegisterGameObjectForShaderSwap(dokkborn.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
            
            // One glaesfirscrap from 2 BlackMetal and 1 SilverOre at theworkshop level 1.
            // dokkbornscrap uses 2 IronScrap and 1 Bronze at the same station and level.
            Item glaesfirscrap = new("culinary_horizons", "glaesfirscrap");
            glaesfirscrap.RequiredItems.Add("BlackMetal", 2);
            glaesfirscrap.RequiredItems.Add("SilverOre", 1);
            glaesfirscrap.Crafting.Add("theworkshop", 1);
            glaesfirscrap.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(glaesfirscrap.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

            Item dokkbornscrap = new("culinary_horizons", "dokkbornscrap");
            dokkbornscrap.RequiredItems.Add("IronScrap", 2);
            dokkbornscrap.RequiredItems.Add("Bronze", 1);
            dokkbornscrap.Crafting.Add("theworkshop", 1);
            dokkbornscrap.CraftAmount = 1;
            MaterialReplacer.RegisterGameObjectForShaderSwap(dokkbornscrap.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

            // Keys are status effect names, which the SE_Stats patch compares without regard to
            // case. The rates are per second and get scaled by each tick's delta time. For
            // example, 4 stamina per second over a 0.5 s tick adds 2 stamina.
            ContinuousRegenManager.Register("foodcombo_plains_doughydelight",   healthPerSecond: 0.0f, staminaPerSecond: 4.0f, eitrPerSecond: 0.0f);
            ContinuousRegenManager.Register("foodcombo_mistlands_overflowingenergy", healthPerSecond: 0.0f, staminaPerSecond: 0.0f, eitrPerSecond: 2.0f);
            ContinuousRegenManager.Register("foodcombo_ashlands_overchargedheart", healthPerSecond: 10.0f, staminaPerSecond: 0.0f, eitrPerSecond: 0.0f);

            // Applied last, so every patch runs only after all the config entries it reads have
            // been bound.
            Assembly assembly = Assembly.GetExecutingAssembly();
            _harmony.PatchAll(assembly);
            // The watcher is started after patching and runs for the rest of the session.
            SetupWatcher();
        }

        // Master logging switch (this toggle is independent of Harmony patch registration).
        internal static bool IsLogEnabled(LogCategory category)
        {
            // The master toggle overrides everything. If it is off, or not yet bound, no category
            // logs. With the master on, Plugin off and CookingStationSlide on, only slide messages
            // get through.
            if (_loggingEnabled == null || !_loggingEnabled.Value)
                return false;

            return category switch
            {
                LogCategory.Plugin => _pluginLoggingEnabled != null && _pluginLoggingEnabled.Value,
                LogCategory.CookingStationSlide => _cookingStationSlideLoggingEnabled != null && _cookingStationSlideLoggingEnabled.Value,
                LogCategory.CookingStationOrigin => _cookingStationOriginLoggingEnabled != null && _cookingStationOriginLoggingEnabled.Value,
                LogCategory.VanillaItemReferenceInjector => _vanillaItemReferenceInjectorLoggingEnabled != null && _vanillaItemReferenceInjectorLoggingEnabled.Value,
                _ => false
            };
        }

        /// <summary>
        /// The four helpers share one gate and differ only in the BepInEx log level they write at.
        /// </summary>
        internal static void LogInfo(LogCategory category, string message)
        {
            if (IsLogEnabled(category))
                Culinary_HorizonsLogger.LogInfo(message);
        }

        internal static void LogWarning(LogCategory category, string message)
        {
            if (IsLogEnabled(category))
                Culinary_HorizonsLogger.LogWarning(message);
        }

        internal static void LogError(LogCategory category, string message)
        {
            if (IsLogEnabled(category))
                Culinary_HorizonsLogger.LogError(message);
        }

        internal static void LogDebug(LogCategory category, string message)
        {
            if (IsLogEnabled(category))
                Culinary_HorizonsLogger.LogDebug(message);
        }

        /// <summary>
        /// Turns an already declared item prefab into a Feaster build piece. The prefab from the
        /// bundle must already carry both ItemDrop and Piece components.
        /// </summary>
        private static void AddItemAsPiece(Item item, string category, string tool, string requirementItem,
            int requirementAmount, bool recover)
        {
            GameObject prefab = item.Prefab;
            // A missing component is reported under the Plugin category, so the error appears only
            // when both the master and Plugin toggles are on. The item itself stays registered but
            // cannot be placed.
            if (prefab.GetComponent<ItemDrop>() == null)
            {
                LogError(LogCategory.Plugin, $"[ItemAsPiece] {prefab.name} is missing ItemDrop.");
                return;
            }

            if (prefab.GetComponent<Piece>() == null)
            {
                LogError(LogCategory.Plugin, $"[ItemAsPiece] {prefab.name} is missing Piece.");
                return;
            }

            // Builds the piece from the item's own prefab instead of looking up a bundle name, so
            // one GameObject serves as both the item and the piece.
            BuildPiece piece = new(prefab, true);
            piece.Category.Set(category);
            // Names the tool whose build menu lists this piece. Every call in Awake passes
            // "Feaster".
            piece.Tool.Add(tool);
            // recover is passed through to PieceManager as the requirement's recover flag. Every
            // call in Awake passes true, so the single cost item comes back when the piece is
            // removed.
            piece.RequiredItems.Add(requirementItem, requirementAmount, recover);
            // NoConfig keeps PieceManager from generating config entries for these pieces,
            // whatever the ConfigurationEnabled switch says.
            piece.SpecialProperties = new PieceManager.SpecialProperties { NoConfig = true };
            MaterialReplacer.RegisterGameObjectForShaderSwap(prefab, MaterialReplacer.ShaderType.UseUnityShader);
        }
        
        /// <summary>
        /// Writes the current values back to the .cfg file when the plugin object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            Config.Save();
        }
        
        private FileSystemWatcher? _configWatcher;

        private void SetupWatcher()
        {
            // Watches the BepInEx config folder, filtered to this mod's file name only.
            // Held in a field so the watcher is not collected while the plug-in lives.
            FileSystemWatcher watcher = _configWatcher = new(BepInEx.Paths.ConfigPath, ConfigFileName);
            // Changed, Created and Renamed all trigger a reload. Deletion is not subscribed. A
            // single save can raise more than one Changed event, and each one reloads.
            watcher.Changed += ReadConfigValues;
            watcher.Created += ReadConfigValues;
            watcher.Renamed += ReadConfigValues;
            watcher.IncludeSubdirectories = true;
            // ThreadingHelper's synchronizing object marshals the watcher events onto the main
            // thread, so Config.Reload does not run on the watcher's thread.
            watcher.SynchronizingObject = ThreadingHelper.SynchronizingObject;
            watcher.EnableRaisingEvents = true;
        }

        private void ReadConfigValues(object sender, FileSystemEventArgs e)
        {
            // Skips the reload when the file is not at the expected path, for example right after
            // a rename away from it.
            if (!File.Exists(ConfigFileFullPath)) return;
            try
            {
                LogDebug(LogCategory.Plugin, "ReadConfigValues called");
                Config.Reload();
            }
            catch
            {
                // These messages go through the gated LogError, so with the default logging
                // settings a failed reload writes nothing.
                LogError(LogCategory.Plugin, $"There was an issue loading your {ConfigFileName}");
                LogError(LogCategory.Plugin, "Please check your config entries for spelling and format!");
            }
        }

        private void ApplyAllConfigValuesAfterReset()
        {
            // Intentionally leave gameplay runtime values untouched on config reset.
            LogInfo(LogCategory.Plugin, "[ConfigVersionManager] Config reset applied.");
        }

        #region ConfigOptions

        /// <summary>
        /// Explicit values make Off equal to default(Toggle), that is 0.
        /// </summary>
        public enum Toggle
        {
            On = 1,
            Off = 0
        }

        /// <summary>
        /// Adds a sync marker to the description and keeps its acceptable values and tags. It then
        /// binds the entry and registers it with ServerSync. For example, "Foo" bound as synced
        /// becomes "Foo [Synced with Server]".
        /// </summary>
        private ConfigEntry<T> config<T>(string group, string name, T value, ConfigDescription description,
                                         bool synchronizedSetting = true)
        {
            ConfigDescription extendedDescription = new(
                $"{description.Description}" +
                (synchronizedSetting ? " [Synced with Server]" : " [Not Synced with Server]"),
                description.AcceptableValues, description.Tags);
            ConfigEntry<T> configEntry = Config.Bind(group, name, value, extendedDescription);

            SyncedConfigEntry<T> syncedConfigEntry = ConfigSync.AddConfigEntry(configEntry);
            // Even an unsynced entry is still registered with ServerSync; this flag alone decides
            // whether the server's value overrides the local one.
            syncedConfigEntry.SynchronizedConfig = synchronizedSetting;

            return configEntry;
        }

        /// <summary>
        /// Convenience overload that wraps a plain string in a ConfigDescription with no acceptable
        /// values or tags.
        /// </summary>
        private ConfigEntry<T> config<T>(string group, string name, T value, string description,
                                         bool synchronizedSetting = true)
        {
            return config(group, name, value, new ConfigDescription(description), synchronizedSetting);
        }

        private class ConfigurationManagerAttributes
        {
            // ReSharper disable once InconsistentNaming
            [UsedImplicitly] public int? Order = null;
            [UsedImplicitly] public bool? Browsable = null;
            [UsedImplicitly] public string? Category = null;
            [UsedImplicitly] public Action<ConfigEntryBase>? CustomDrawer = null;
        }

        #endregion
        
        // -----------------------------------------------------------------
        // FEASTER RECIPE
        // -----------------------------------------------------------------
        // Waits for ObjectDB to be ready, then adds a workbench recipe for the Feaster.
        [HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake)), UsedImplicitly]
        public static class FeasterRecipePatch
        {
            /// <summary>
            /// Used both as the recipe's name and as the key of the duplicate check, so changing it
            /// in one place changes both.
            /// </summary>
            private const string RecipeName = "Recipe_Feaster_CulinaryHorizons";

            [HarmonyPostfix]
            public static void Postfix(ZNetScene __instance)
            {
                // The coroutine runs on the ZNetScene instance, so Unity stops it if that object
                // is destroyed or disabled before the recipe has been added.
                __instance.StartCoroutine(WaitAndAddRecipe(__instance));
            }

            private static IEnumerator WaitAndAddRecipe(ZNetScene zNetScene)
            {
                int attempts = 0;
                // Waits one frame per loop, for at most 300 frames. If ObjectDB already exists,
                // the loop is skipped and attempts stays 0.
                while (ObjectDB.instance == null && attempts < 300)
                {
                    attempts++;
                    yield return null;
                }

                if (ObjectDB.instance == null)
                {
                    LogWarning(LogCategory.Plugin, "[FeasterRecipe] ObjectDB never became ready — giving up.");
                    yield break;
                }

                // A new ZNetScene runs Awake again on every scene load. This check keeps the
                // recipe list of one ObjectDB from getting the recipe twice.
                if (ObjectDB.instance.m_recipes.Any(r => r.name == RecipeName))
                    yield break;

                // The Feaster item and the two materials come from ObjectDB, while the workbench
                // is a piece and so is looked up in ZNetScene.
                GameObject servingTray = ObjectDB.instance.GetItemPrefab("Feaster");
                GameObject workbench   = zNetScene.GetPrefab("piece_workbench");
                GameObject finewood    = ObjectDB.instance.GetItemPrefab("FineWood");
                GameObject bronze      = ObjectDB.instance.GetItemPrefab("Bronze");

                // All four prefabs must exist. The warning shows which ones were found, for
                // example "Feaster:True Workbench:True Finewood:True Bronze:False".
                if (servingTray == null || workbench == null || finewood == null || bronze == null)
                {
                    LogWarning(LogCategory.Plugin,
                        $"[FeasterRecipe] Missing prefab(s) — Feaster:{servingTray != null} Workbench:{workbench != null} Finewood:{finewood != null} Bronze:{bronze != null}");
                    yield break;
                }

                // The recipe is made at runtime as a ScriptableObject: one Feaster at the
                // workbench for 15 FineWood and 5 Bronze.
                Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
                recipe.name            = RecipeName;
                recipe.m_item          = servingTray.GetComponent<ItemDrop>();
                recipe.m_amount        = 1;
                recipe.m_enabled       = true;
                recipe.m_craftingStation = workbench.GetComponent<CraftingStation>();
                recipe.m_resources     = new Piece.Requirement[]
                {
                    new Piece.Requirement { m_resItem = finewood.GetComponent<ItemDrop>(), m_amount = 15 },
                    new Piece.Requirement { m_resItem = bronze.GetComponent<ItemDrop>(),   m_amount = 5  }
                };

                // Appended straight to ObjectDB.m_recipes rather than going through ItemManager,
                // so no ItemManager config is generated for it.
                ObjectDB.instance.m_recipes.Add(recipe);
                LogInfo(LogCategory.Plugin,
                    $"[FeasterRecipe] Recipe added successfully after {attempts} frame(s) wait. Total recipes now: {ObjectDB.instance.m_recipes.Count}");
            }
        }

        // =========================================================================
        // TMP tab category text
        //
        // Vanilla applies enableAutoSizing=false and a fixed fontSize to all
        // pieceCategoryTabs texts. When ours is the active tool we enable auto-
        // sizing (min 8, max original) so the long names fit. On any tool switch
        // we restore the vanilla values.
        // =========================================================================
        [HarmonyPatch]
        public static class PieceCategoryTabTextFix
        {
            // Lib.Harmony merges several class-level HarmonyPatch attributes into one target, so
            // both Hud methods are named here.
            static IEnumerable<MethodBase> TargetMethods() => new[] { AccessTools.Method(typeof(Hud), nameof(Hud.UpdatePieceList)), AccessTools.Method(typeof(Hud), nameof(Hud.OnLeftClickCategory)) };

            /// <summary>
            /// Matched with Contains on each tab text. "Forgotten Recipes" matches both of the
            /// first two strings, "Enhanced Foods" matches the third, and the Banquets and Farming
            /// tab names match none.
            /// </summary>
            private static readonly string[] longCategories = { "Forgotten", "Recipes", "Enhanced Foods" };
            /// <summary>
            /// -1 means not yet captured. The value is static, so the first size seen while the
            /// Feaster is held is reused for every tab and every later call.
            /// </summary>
            private static float _originalFontSize = -1f;

            [HarmonyPostfix]
            public static void Postfix(Hud __instance)
            {
                // Outside a game there is no local player and nothing is changed.
                Player? player = Player.m_localPlayer;
                if (player == null) return;
                ItemDrop.ItemData? rt = player.GetRightItem();
                // The Feaster is recognized by the drop prefab name of the right-hand item. With
                // no item, or no prefab, the result is false and the tabs take the restore branch.
                bool isFeaster = rt?.m_dropPrefab?.name == "Feaster";
                // The coroutine is started on the Hud, so the deferred fix ends with the Hud's
                // lifetime.
                __instance.StartCoroutine(ApplyFixNextFrame(__instance, isFeaster));
            }

            private static IEnumerator ApplyFixNextFrame(Hud hud, bool isFeaster)
            {
                // Two null yields mean the fix is applied two frames after the patched Hud call.
                yield return null;
                yield return null;
                ApplyFix(hud, isFeaster);
            }

            public static void ApplyFix(Hud hud, bool isFeaster)
            {
                if (hud == null || hud.m_pieceCategoryTabs == null) return;

                foreach (GameObject tabGo in hud.m_pieceCategoryTabs)
                {
                    if (tabGo == null)
                    {
                        continue;
                    }

                    TextMeshProUGUI[] texts = tabGo.GetComponentsInChildren<TextMeshProUGUI>(true);
                    foreach (TextMeshProUGUI tmp in texts)
                    {
                        // A text that contains none of the substrings is left exactly as the game
                        // set it.
                        bool isLongCategory = longCategories.Any(c => tmp.text.Contains(c));
                        if (!isLongCategory)
                        {
                            continue;
                        }

                        if (isFeaster)
                        {
                            // Captured only once, and only from a positive size. With a vanilla
                            // size of 18, autosizing then runs from 8 up to 18.
                            if (_originalFontSize < 0f && tmp.fontSize > 0f)
                                _originalFontSize = tmp.fontSize;
                            tmp.enableAutoSizing = true;
                            tmp.fontSizeMin      = 8f;
                            // If no positive size was ever captured, the auto-size ceiling falls
                            // back to 16.
                            tmp.fontSizeMax      = _originalFontSize > 0f ? _originalFontSize : 16f;
                            // Overflow lets an auto-sized label that still does not fit draw past
                            // its box instead of being cut off.
                            tmp.overflowMode     = TextOverflowModes.Overflow;
                        }
                        else
                        {
                            tmp.enableAutoSizing = false;
                            // If the Feaster was never held, no size was captured and fontSize is
                            // left alone; only autosizing and the overflow mode are reset.
                            if (_originalFontSize > 0f) tmp.fontSize = _originalFontSize;
                            tmp.overflowMode     = TextOverflowModes.Truncate;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// A static flag shared by the three Player patches below. While it is true, every
        /// InPlaceMode call returns false, including calls from any code that runs inside the
        /// patched methods.
        /// </summary>
        internal static class BuildModeInteractOverride
        {
            public static bool Suppress;
        }
        
        // While the probe flag is set, Player.InPlaceMode reports false. This
        // lets Player.UpdateHover take the interactable branch, so
        // Interactable.CanInteract is checked instead of Piece.CanInteract.
        [HarmonyPatch(typeof(Player), nameof(Player.InPlaceMode))]
        public static class Player_InPlaceMode_Patch
        {
            [HarmonyPostfix]
            public static void Postfix(ref bool __result)
            {
                // The patch can only force false. When the flag is clear, the game's own result
                // passes through unchanged.
                if (BuildModeInteractOverride.Suppress)
                    __result = false;
            }
        }
        
        // Sets the probe flag for the duration of Player.UpdateHover.
        [HarmonyPatch(typeof(Player), nameof(Player.UpdateHover))]
        public static class Player_UpdateHover_Patch
        {
            /// <summary>
            /// Raised just before UpdateHover runs and lowered by the postfix, so the override
            /// covers only that call.
            /// </summary>
            [HarmonyPrefix]
            public static void Prefix() => BuildModeInteractOverride.Suppress = true;

            [HarmonyPostfix]
            public static void Postfix() => BuildModeInteractOverride.Suppress = false;
        }
        
        // Sets the probe flag for the duration of Player.Interact, so interacts
        // work while build mode is active without touching the player's actual
        // build-mode state.
        [HarmonyPatch(typeof(Player), nameof(Player.Interact))]
        public static class Player_Interact_Patch
        {
            /// <summary>
            /// The same raise and lower pattern as the hover patch, but around Interact.
            /// </summary>
            [HarmonyPrefix]
            public static void Prefix() => BuildModeInteractOverride.Suppress = true;

            [HarmonyPostfix]
            public static void Postfix() => BuildModeInteractOverride.Suppress = false;
        }
        
        // Piece requirement icons are drawn where the piece health bar would normally be.
        // This patch moves the health bar up from its originally captured position while it is shown.
        [HarmonyPatch(typeof(Hud), nameof(Hud.Update))]
        public static class Hud_PieceHealthBarOffset_Patch
        {
            // Up = positive Y away from resting position.
            private const float YOffset = 20f;

            // Captured from the first player Hud.Update.
            private static bool    _captured;
            /// <summary>
            /// Captured once and static, so every Hud for the rest of the session uses the position
            /// taken from the first one.
            /// </summary>
            private static Vector2 _originalPos;

            [HarmonyPostfix]
            public static void Postfix(Hud __instance)
            {
                // A Hud without a piece health root is skipped before anything is captured.
                if (__instance.m_pieceHealthRoot == null) return;

                // Captured before the active check, so the resting position is recorded even while
                // the bar is hidden.
                if (!_captured)
                {
                    _originalPos = __instance.m_pieceHealthRoot.anchoredPosition;
                    _captured    = true;
                }

                if (!__instance.m_pieceHealthRoot.gameObject.activeSelf) return;

                // Assigned from the stored base every frame, so the offset never builds up. A base
                // of (0, -100) is set to (0, -80) each frame, never to -60 and then -40. While the
                // bar is hidden, its position is left where it was.
                __instance.m_pieceHealthRoot.anchoredPosition = _originalPos + new Vector2(0f, YOffset);
            }
        }

        // =========================================================================
        // Item tooltip food set info
        //
        // Appends set membership and effect info to the vanilla tooltip of any item
        // that belongs to a registered food set.
        // =========================================================================
        [HarmonyPatch(typeof(ItemDrop.ItemData), nameof(ItemDrop.ItemData.GetTooltip),
            new[] { typeof(ItemDrop.ItemData), typeof(int), typeof(bool), typeof(float), typeof(int), typeof(bool) })]
        public static class ItemData_GetTooltip_FoodSetInfo_Patch
        {
            // __0 is the ItemData argument of the static GetTooltip overload chosen by the
            // explicit parameter type list.
            static void Postfix(ItemDrop.ItemData __0, ref string __result)
            {
                string prefabName = __0?.m_dropPrefab?.name;
                // Returns at once for items with no drop prefab, or when no food sets are
                // registered.
                if (string.IsNullOrEmpty(prefabName) || FoodSetManager.Sets.Count == 0) return;

                // Resolved once for the full eaten-check below.
                HashSet<string> eatenNames = Player.m_localPlayer != null
                    ? new HashSet<string>(Player.m_localPlayer.GetFoods().Select(f => f.m_name), StringComparer.OrdinalIgnoreCase)
                    : new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                // Foods have no shared name without a prefab lookup.
                // Darkened color = not eaten.
                string GetDisplayName(string n)
                {
                    // Resolves the item's shared name token and localizes it. A name with no
                    // prefab in ObjectDB is shown as the raw prefab name.
                    GameObject prefab = ObjectDB.instance?.GetItemPrefab(n);
                    string? localizedName = prefab?.GetComponent<ItemDrop>()?.m_itemData?.m_shared?.m_name;
                    if (localizedName != null)
                        return Localization.instance.Localize(localizedName);
                    else return n;
                }

                foreach (FoodSetDefinition set in FoodSetManager.Sets)
                {
                    // An item that belongs to several sets gets one combo block per set, in the
                    // order of FoodSetManager.Sets.
                    if (!set.FoodNames.Contains(prefabName)) continue;

                    // Counts the set's foods that appear among the player's current foods, without
                    // regard to case. With three foods of which two have been eaten, the header
                    // shows "(2/3)" and the third name is greyed. With no local player, every food
                    // is grey and the count is 0.
                    int eatenCount = set.FoodNames.Count(eatenNames.Contains);
                    string foodList = string.Join("\n", set.FoodNames.Select(
                        n => eatenNames.Contains(n)
                            ? GetDisplayName(n)
                            : $"<color=#999999>{GetDisplayName(n)}</color>"));

                    __result += $"\n\n<color=orange>Food Combo: {set.SetName} ({eatenCount}/{set.FoodNames.Count}):</color>\n{foodList}";
                    // The effect text is appended only when the set has an effect and that effect
                    // returns a non-empty string.
                    if (set.Effect != null)
                    {
                        string effectStr = set.Effect.GetTooltipString();
                        if (!string.IsNullOrEmpty(effectStr))
                        {
                            __result += "\n\n" + effectStr;
                        }
                    }
                }
            }
        }

        // =========================================================================
        // Continuous regen manager
        // Applies flat health, stamina and eitr per second while a food set effect is active.
        // Intercepts SE_Stats.UpdateStatusEffect since that is the only place
        // base SE_Stats gives us a per-tick hook.
        // =========================================================================
        public class ContinuousRegenDefinition
        {
            /// <summary>
            /// Rates per second for one status effect. A zero rate is skipped entirely by the tick
            /// patch.
            /// </summary>
            public float HealthPerSecond;
            public float StaminaPerSecond;
            public float EitrPerSecond;
        }

        public static class ContinuousRegenManager
        {
            /// <summary>
            /// Lookups ignore case, so "FoodCombo_X" and "foodcombo_x" find the same entry.
            /// </summary>
            private static readonly Dictionary<string, ContinuousRegenDefinition> _effects
                = new Dictionary<string, ContinuousRegenDefinition>(StringComparer.OrdinalIgnoreCase);

            public static void Register(
                string effectName,
                float healthPerSecond  = 0f,
                float staminaPerSecond = 0f,
                float eitrPerSecond    = 0f)
            {
                // Assigning through the indexer means that registering the same name again
                // replaces the earlier rates without an error.
                _effects[effectName] = new ContinuousRegenDefinition
                {
                    HealthPerSecond  = healthPerSecond,
                    StaminaPerSecond = staminaPerSecond,
                    EitrPerSecond    = eitrPerSecond
                };
            }

            public static bool TryGet(string effectName, out ContinuousRegenDefinition def)
                => _effects.TryGetValue(effectName, out def);
        }

        [HarmonyPatch(typeof(SE_Stats), nameof(SE_Stats.UpdateStatusEffect)),UsedImplicitly]
        public static class SE_Stats_UpdateStatusEffect_ContinuousRegen_Patch
        {
            [HarmonyPostfix]
            private static void Postfix(SE_Stats __instance, float __0)
            {
                // Keyed by the status effect's object name. Any SE_Stats whose name is not
                // registered runs exactly as the game defines it.
                if (!ContinuousRegenManager.TryGet(__instance.name, out ContinuousRegenDefinition? def))
                    return;

                // Status effects that are not attached to a character are skipped.
                Character? character = __instance.m_character;
                if (character == null)
                    return;

                if (def.HealthPerSecond != 0f)
                {
                    // __0 is the tick's delta time. At 10 health per second and a 0.02 s tick this
                    // adds 0.2, and at 99.9 of 100 health the result is capped at 100.
                    float healAmount = def.HealthPerSecond * __0;
                    float newHealth  = Mathf.Min(character.GetHealth() + healAmount, character.GetMaxHealth());
                    character.SetHealth(newHealth);
                }

                // Stamina and eitr go through AddStamina and AddEitr; this code applies no cap of
                // its own to them.
                if (def.StaminaPerSecond != 0f)
                    character.AddStamina(def.StaminaPerSecond * __0);

                if (def.EitrPerSecond != 0f)
                    character.AddEitr(def.EitrPerSecond * __0);
            }
        }
        
        // Give a slot item's prefab a guaranteed 'attach_cook' child before the slot visual
        // is instantiated. Items that are not in ObjectDB skip their slot visual.
        [HarmonyPatch(typeof(CookingStation), nameof(CookingStation.SetSlotVisual)), UsedImplicitly]
        static class CookingStation_SetSlotVisual_AttachGuard
        {
            /// <summary>
            /// Warnings are deduplicated on the item name plus the message, so each item and
            /// problem is reported at most once per session.
            /// </summary>
            private static readonly HashSet<string> Reported = new HashSet<string>();

            static bool Prefix(CookingStation __instance, int i, string item)
            {
                // An empty item means the slot is being cleared, and the original runs untouched.
                if (string.IsNullOrEmpty(item)) return true;

                Transform parent = __instance.m_slots[i];
                // When the slot's first child already has the item's name, the original runs
                // without any ObjectDB lookup.
                if (parent.childCount > 0 && parent.GetChild(0).name == item) return true;

                ObjectDB odb = ObjectDB.instance;
                // When ObjectDB does not exist yet, the item is treated the same as one missing
                // from it.
                GameObject prefab = (odb != null) ? odb.GetItemPrefab(item) : null;
                if (prefab == null)
                {
                    Report(item, "is not in ObjectDB (GetItemPrefab returned null), skipping its slot visual");
                    // Returning false skips the game's SetSlotVisual. Harmony still runs the
                    // postfixes, including the processor effects patch further down.
                    return false;
                }

                Transform attachRoot = prefab.transform;
                // Either child name is accepted, and an existing one is never replaced.
                if (attachRoot.Find("attach_cook") != null || attachRoot.Find("attach") != null) return true;

                // The empty child is added to the prefab itself, not to an instance, so it stays
                // for every later use of that prefab. Passing false to SetParent keeps its
                // identity local transform.
                GameObject generated = new GameObject("attach_cook");
                generated.transform.SetParent(attachRoot, false);
                Report(item, "had neither an attach_cook nor an attach child, added an empty attach_cook");
                return true;
            }

            private static void Report(string item, string message)
            {
                if (Reported.Add(item + message))
                    LogWarning(LogCategory.Plugin, "[CookingStationAttachGuard] '" + item + "' " + message);
            }
        }

        // Make a fireless station usable: a station that uses fuel but has no fuel item
        // is treated as a processor station, and its fuel always reads as its max.
        [HarmonyPatch(typeof(CookingStation), nameof(CookingStation.GetFuel)), UsedImplicitly]
        static class CookingStation_GetFuel_FuellessProcessor
        {
            /// <summary>
            /// A station that uses fuel but names no fuel item always reports its maximum. With
            /// m_maxFuel of 10, GetFuel returns 10 whatever is stored.
            /// </summary>
            static void Postfix(CookingStation __instance, ref float __result)
            {
                if (__instance.m_useFuel && __instance.m_fuelItem == null)
                    __result = __instance.m_maxFuel; // processors have no fire so infinite fuel
            }
        }

        // Skip UpdateFuel (which depletes fuel) for processor stations.
        [HarmonyPatch(typeof(CookingStation), nameof(CookingStation.UpdateFuel)), UsedImplicitly]
        static class CookingStation_UpdateFuel_FuellessProcessor
        {
            static bool Prefix(CookingStation __instance)
            {
                // Returning false skips the game's fuel update, so processors never burn fuel.
                // Stations with a fuel item, or without fuel use, run normally.
                return !__instance.m_useFuel || __instance.m_fuelItem != null;
            }
        }

        static class ProcessorStation
        {
            /// <summary>
            /// The same test is written out inline in the two fuel patches above, so any change to
            /// what counts as a processor has to be made in all three places.
            /// </summary>
            internal static bool Is(CookingStation s) => s.m_useFuel && s.m_fuelItem == null;
        }

        // Drive the looping cook particles and sizzle audio directly from the slot state.
        [HarmonyPatch(typeof(CookingStation), nameof(CookingStation.SetSlotVisual)), UsedImplicitly]
        static class CookingStation_SetSlotVisual_ProcessorEffects
        {
            /// <summary>
            /// Field references to the station's private particle and audio arrays, built once when
            /// the class is first used.
            /// </summary>
            static readonly AccessTools.FieldRef<CookingStation, ParticleSystem[]> PsRef =
                AccessTools.FieldRefAccess<CookingStation, ParticleSystem[]>("m_ps");
            static readonly AccessTools.FieldRef<CookingStation, AudioSource[]> AsRef =
                AccessTools.FieldRefAccess<CookingStation, AudioSource[]>("m_as");

            /// <summary>
            /// The fourth argument is read through __args because it is not among the named
            /// parameters.
            /// </summary>
            static void Postfix(CookingStation __instance, int i, string item, object[] __args)
            {
                if (string.IsNullOrEmpty(item) || !ProcessorStation.Is(__instance)) return;
                var status = (CookingStation.Status)__args[3];
                if (status == CookingStation.Status.Burnt) return; // Burnt has its own burnt VFX, leave ours off/as-is
                // Only NotDone counts as cooking. Done turns the loop emission off, mutes the
                // audio and enables the burst.
                bool cooking = status == CookingStation.Status.NotDone;

                var emission = PsRef(__instance)[i].emission;  // m_ps[i] = the conveyor item's cook fx
                emission.enabled = cooking;

                // Mute silences the slot's source without stopping it.
                AsRef(__instance)[i].mute = !cooking;

                var done = __instance.m_donePS;                // the new burst ps ("cooked" emitter)
                // Stations without a done-particle array skip the burst step.
                if (done != null && done.Length > 0)
                {
                    var burst = done[i].emission;
                    burst.enabled = status == CookingStation.Status.Done;
                }
            }
        }

        // For processors, m_cookingObject is the animated working object. Hide it from
        // UpdateVisual, then restore it and show it only while the fire is lit.
        [HarmonyPatch(typeof(CookingStation), nameof(CookingStation.UpdateVisual)), UsedImplicitly]
        static class CookingStation_UpdateVisual_ProcessorWorkingObject
        {
            /// <summary>
            /// The hidden reference is handed from Prefix to Finalizer through __state.
            /// </summary>
            static void Prefix(CookingStation __instance, out GameObject __state)
            {
                // For stations that are not processors, __state stays null and the finalizer does
                // nothing.
                __state = null;
                if (!ProcessorStation.Is(__instance)) return;
                __state = __instance.m_cookingObject;          // animated working object
                __instance.m_cookingObject = null;             // hide from game animation/sound
            }

            /// <summary>
            /// A Finalizer runs even when UpdateVisual throws, so the reference is always put back.
            /// fireLit is the original method's own argument; when it is false, the working object
            /// is switched off.
            /// </summary>
            static void Finalizer(CookingStation __instance, GameObject __state, bool fireLit)
            {
                if (__state == null) return;
                __instance.m_cookingObject = __state;          // restore the normal reference
                // SetActive is called only when the active state actually has to change.
                if (__state.activeSelf != fireLit)
                    __state.SetActive(fireLit);
            }
        }
        
        // A fermenter without a roof check point skips the vanilla cover check and is
        // treated as roofed and not exposed.
        [HarmonyPatch(typeof(Fermenter), nameof(Fermenter.UpdateCover))]
        static class Fermenter_UpdateCover_NoRoofPoint
        {
            [HarmonyPrefix]
            static bool Prefix(Fermenter __instance, ref bool ___m_exposed, ref bool ___m_hasRoof)
            {
                // Fermenters that have a roof check point run the game's cover check unchanged.
                if (__instance.m_roofCheckPoint != null)
                    return true;

                // Harmony's triple-underscore parameters write the private fields directly before
                // the game's method is skipped.
                ___m_exposed = false;
                ___m_hasRoof = true;
                return false;
            }
        }
    }
}
