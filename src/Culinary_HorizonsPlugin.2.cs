/*
 * Sets up the plugin at startup. It loads localization and one asset bundle, binds server-synced
 * config entries, and registers effect prefabs, build pieces, items and their recipes, crop buffs,
 * overcook pairs and regen definitions. It then applies every Harmony patch in the assembly and
 * starts watching the config file so edits are reloaded. At runtime the nested patch classes
 * change game behavior: after ZNetScene.Awake they add a serving-tray recipe to ObjectDB, resize
 * long build-category tab labels while that tool is held, and force InPlaceMode to false during
 * UpdateHover and Interact through a shared static flag. They also raise the piece health bar,
 * append food-combo progress to item tooltips, and add health, stamina or eitr every update for
 * status effects registered in ContinuousRegenManager.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Collections;
using BepInEx;
using HarmonyLib;
using BepInEx.Configuration;
using System.Collections.Generic;
using ItemManager;
using PieceManager;
using ServerSync;
using UnityEngine;
using BepInEx.Logging;
using JetBrains.Annotations;
using LocalizationManager;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using TMPro;
using MaterialReplacer = PieceManager.MaterialReplacer;
using CraftingTable = PieceManager.CraftingTable;
using PrefabManager = ItemManager.PrefabManager;

namespace Culinary_Horizons;

/// <summary>
/// BepInEx identifies this component by ModGUID. The same GUID also names the Harmony instance and
/// the ConfigSync channel, so changing it changes all three identities at once.
/// </summary>
[BepInPlugin(ModGUID, ModName, ModVersion)]
public class Culinary_HorizonsPlugin : BaseUnityPlugin
{
	internal const string ModName = "Culinary_Horizons";
	internal const string ModVersion = "1.0.42";
	internal const string Author = "ExampleAuthor";
	/// <summary>
	/// The GUID is the author and the mod name joined by a dot. It also sets the config file name
	/// on the next line, so renaming either part moves the config file.
	/// </summary>
	private const string ModGUID = Author + "." + ModName;
	private static string ConfigFileName = ModGUID + ".cfg";
	/// <summary>
	/// Full path of the watched config file. ReadConfigValues checks that it still exists before
	/// reloading, because watcher events can fire when the file is renamed away.
	/// </summary>
	private static string ConfigFileFullPath = BepInEx.Paths.ConfigPath + Path.DirectorySeparatorChar + ConfigFileName;
	internal static string ConnectionError = "";
	/// <summary>
	/// Static so the nested patch classes can log through
	/// Culinary_HorizonsPlugin.Culinary_HorizonsLogger without holding a plugin instance.
	/// </summary>
	public static readonly ManualLogSource Culinary_HorizonsLogger = BepInEx.Logging.Logger.CreateLogSource(ModName);

	/// <summary>
	/// Harmony instance keyed by the GUID. PatchAll is called on it only at the end of Awake, after
	/// all items and pieces are registered.
	/// </summary>
	private readonly Harmony _harmony = new(ModGUID);
	/// <summary>
	/// Static copy of the generated-configs toggle, read once in Awake. Changing the entry later
	/// does not update it, which is why its description asks for a restart.
	/// </summary>
	internal static bool EnableGeneratedConfigs;
	private ConfigEntry<Toggle> _enableGeneratedConfigs = null!;

	/// <summary>
	/// The minimum required version is set to the current version, so ServerSync expects peers that
	/// connect to run at least this same version string.
	/// </summary>
	private static readonly ConfigSync ConfigSync = new(ModGUID)
		{ DisplayName = ModName, CurrentVersion = ModVersion, MinimumRequiredVersion = ModVersion };

	/// <summary>
	/// Locking entry: while it is On, ServerSync lets only server admins change the synced entries.
	/// </summary>
	private static ConfigEntry<Toggle> _serverConfigLocked = null!;
	private static ConfigEntry<Toggle> _recipeIsActiveConfig = null!;

	/// <summary>
	/// Explicit 1 and 0 values keep On and Off stable if members are reordered, and the config file
	/// shows On/Off instead of true/false.
	/// </summary>
	public enum Toggle
	{
		On = 1,
		Off = 0
	}

	/// <summary>
	/// Order inside Awake matters. Localization and the bundle load first, the config entries are
	/// bound before any item or piece is created, and Harmony patches plus the file watcher come
	/// last, once every registration call has run.
	/// </summary>
	public void Awake()
	{
		Localizer.Load();
		// The bundle handle is kept because the bare effect prefabs below and FoodSetExample take
		// it directly. Item and BuildPiece constructors name the same bundle by string instead.
		AssetBundle bundle = PrefabManager.RegisterAssetBundle("culinary_horizons", "assets");

		// Goes through the config helper, so the description gets the server-sync suffix and the
		// entry is registered with ConfigSync as a synced setting.
		_serverConfigLocked = config("General", "Lock Configuration", Toggle.On, "If on, the configuration is locked and can be changed by server admins only.");
		ConfigSync.AddLockingConfigEntry(_serverConfigLocked);

		// Bound with Config.Bind directly rather than through config(), so this entry is not
		// registered with ConfigSync and each client keeps its own value.
		_enableGeneratedConfigs = Config.Bind("General", "Enable Generated Configs", Toggle.Off,
			"Enables generated configuration entries for items and build pieces. Disabled by default to reduce game startup time and simplify updates. Enable if you want to customize item or build piece settings. Requires game restart.");
		EnableGeneratedConfigs = _enableGeneratedConfigs.Value == Toggle.On;
		// Assigned before any BuildPiece in this method is constructed, so every piece created
		// below sees the chosen generated-config setting.
		BuildPiece.ConfigurationEnabled = EnableGeneratedConfigs;

		// Hands the plugin's ConfigFile and ApplyAllConfigValuesAfterReset to ConfigVersionManager
		// as a callback. In this file that callback only writes an info log line.
		ConfigVersionManager.Initialize(ModName, ModVersion, Config, ApplyAllConfigValuesAfterReset);

		// ─────────────────────────────────────────────
		// Effects and sounds
		// ─────────────────────────────────────────────
		PrefabManager.RegisterPrefab(bundle, "fx_jarlshearth_add_food", false);
		// These effect and sound prefabs are registered straight from the loaded bundle with no
		// Item or BuildPiece wrapper, so they get no recipe, no build entry and no generated
		// config. Every call passes the same false flag.
		PrefabManager.RegisterPrefab(bundle, "fx_jarlshearth_add_wood", false);
		PrefabManager.RegisterPrefab(bundle, "fx_jarlshearth_produce", false);
		PrefabManager.RegisterPrefab(bundle, "vfx_jarlshearth_cooking_station_transform", false);
		PrefabManager.RegisterPrefab(bundle, "vfx_alloysmelter_addfuel", false);
		PrefabManager.RegisterPrefab(bundle, "vfx_alloysmelter_addore", false);
		PrefabManager.RegisterPrefab(bundle, "vfx_alloysmelter_produce", false);
		PrefabManager.RegisterPrefab(bundle, "vfx_grinderadd", false);
		PrefabManager.RegisterPrefab(bundle, "vfx_grinderproduce", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_gui_craftitem_elderwok", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_bubblyburp", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_mistlands_thunder_znet", false);
		PrefabManager.RegisterPrefab(bundle, "fx_banquet_meadows_feast_eat", false);
		PrefabManager.RegisterPrefab(bundle, "vfx_banquet_meadows_feast_buff", false);
		PrefabManager.RegisterPrefab(bundle, "fx_banquet_blackforest_sap_eat", false);
		PrefabManager.RegisterPrefab(bundle, "vfx_banquet_blackforest_sap_buff", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_banquet_blackforest_sap_buff", false);
		PrefabManager.RegisterPrefab(bundle, "fx_banquet_blackforest_smoked_eat", false);
		PrefabManager.RegisterPrefab(bundle, "vfx_banquet_blackforest_veg_buff", false);
		PrefabManager.RegisterPrefab(bundle, "fx_banquet_swamp_pork_eat", false);
		PrefabManager.RegisterPrefab(bundle, "vfx_banquet_swamp_pork_buff", false);
		PrefabManager.RegisterPrefab(bundle, "fx_banquet_swamp_roots_eat", false);
		PrefabManager.RegisterPrefab(bundle, "vfx_banquet_swamp_roots_buff", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_Abomination_alerted_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_boar_alerted_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_build_hammer_metal_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_build_hammer_stone_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_build_hammer_wood_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_clay_pot_break_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_dverger_heal_finish_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_eat_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_fallenvalkyrie_alert_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_feast_destroyed_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_fenring_howl_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_gdking_scream_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_gui_craftitem_cauldron_end_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_gui_craftitem_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_gui_craftitem_workbench_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_gui_craftitem_workbench_end_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_hatchling_idle_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_lox_shout_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_metal_blocked_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_oven_burnt_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_oven_close_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_oven_done_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_oven_open_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_Potion_health_large_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_rock_destroyed_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_rock_hit_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_shieldgenerator_startup_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_smelter_add_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_smelter_produce_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_unarmed_hit_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_weapons_lightning_enable_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_wood_break_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_wood_destroyed_CH", false);
		PrefabManager.RegisterPrefab(bundle, "sfx_wraith_alerted_CH", false);

		// ─────────────────────────────────────────────
		// Build pieces
		// ─────────────────────────────────────────────
		BuildPiece spiceTable = new("culinary_horizons", "spicetable", "assets");
		// In each RequiredItems.Add call on a piece, the numbers are item name, amount, and the
		// same recover flag that AddItemAsPiece forwards. Here every station cost passes true.
		spiceTable.RequiredItems.Add("RoundLog", 15, true);
		spiceTable.RequiredItems.Add("FineWood", 10, true);
		spiceTable.RequiredItems.Add("Bronze", 5, true);
		spiceTable.RequiredItems.Add("BronzeNails", 10, true);
		// Every piece in this block uses the "Culinary Horizons" build category. The placeable
		// foods made by AddItemAsPiece use their own categories instead.
		spiceTable.Category.Set("Culinary Horizons");
		// The base stations (spice table, spice grinder, alloy furnace, water trough, tool rack,
		// spinning mill) need the workbench. The elder wok and banquet bench need the forge, and
		// the Jarl's hearth needs the artisan table.
		spiceTable.Crafting.Set(CraftingTable.Workbench);
		// Each prefab is registered for the UseUnityShader swap right after it is created. The
		// same call follows every BuildPiece and Item in this method.
		MaterialReplacer.RegisterGameObjectForShaderSwap(spiceTable.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		// The numbered spicetable_ext and elderwok_ext pieces set no crafting station in this
		// method, unlike the base stations they are named after.
		BuildPiece rackedVials = new("culinary_horizons", "spicetable_ext1_rackedvials", "assets");
		rackedVials.RequiredItems.Add("BlobVial", 8, true);
		rackedVials.RequiredItems.Add("ElderBark", 10, true);
		rackedVials.RequiredItems.Add("IronNails", 20, true);
		rackedVials.Category.Set("Culinary Horizons");
		MaterialReplacer.RegisterGameObjectForShaderSwap(rackedVials.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		BuildPiece roastingBasin = new("culinary_horizons", "spicetable_ext2_roastingbasin", "assets");
		// The roasting basin and the later stations consume the mod's own alloys dokkborn and
		// glaesfir by prefab name. Those alloy items are registered further down in this method.
		roastingBasin.RequiredItems.Add("TrophySkeletonHildir", 1, true);
		roastingBasin.RequiredItems.Add("dokkborn", 4, true);
		roastingBasin.RequiredItems.Add("glaesfir", 2, true);
		roastingBasin.Category.Set("Culinary Horizons");
		MaterialReplacer.RegisterGameObjectForShaderSwap(roastingBasin.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		BuildPiece sealBreaker = new("culinary_horizons", "spicetable_ext3_reinforcedsealbreaker", "assets");
		sealBreaker.RequiredItems.Add("FlametalNew", 8, true);
		sealBreaker.RequiredItems.Add("Grausten", 4, true);
		sealBreaker.RequiredItems.Add("DvergrKey", 1, true);
		sealBreaker.Category.Set("Culinary Horizons");
		MaterialReplacer.RegisterGameObjectForShaderSwap(sealBreaker.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		// The elder wok is the station named by "elderwok" in the Crafting.Add calls for forest
		// heart, smoking ectoplasm and the forgotten recipes.
		BuildPiece elderWok = new("culinary_horizons", "elderwok", "assets");
		elderWok.RequiredItems.Add("ElderBark", 15, true);
		elderWok.RequiredItems.Add("dokkborn", 8, true);
		elderWok.Category.Set("Culinary Horizons");
		elderWok.Crafting.Set(CraftingTable.Forge);
		MaterialReplacer.RegisterGameObjectForShaderSwap(elderWok.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		BuildPiece obsidianEquipment = new("culinary_horizons", "elderwok_ext1_obsidianequipment", "assets");
		obsidianEquipment.RequiredItems.Add("Obsidian", 20, true);
		obsidianEquipment.RequiredItems.Add("FineWood", 10, true);
		obsidianEquipment.RequiredItems.Add("Silver", 5, true);
		obsidianEquipment.RequiredItems.Add("Bronze", 5, true);
		obsidianEquipment.Category.Set("Culinary Horizons");
		MaterialReplacer.RegisterGameObjectForShaderSwap(obsidianEquipment.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		BuildPiece shamansPots = new("culinary_horizons", "elderwok_ext2_shamanspots", "assets");
		shamansPots.RequiredItems.Add("LinenThread", 20, true);
		shamansPots.RequiredItems.Add("BlackMetal", 15, true);
		shamansPots.RequiredItems.Add("FineWood", 10, true);
		shamansPots.RequiredItems.Add("JuteRed", 5, true);
		shamansPots.Category.Set("Culinary Horizons");
		MaterialReplacer.RegisterGameObjectForShaderSwap(shamansPots.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		BuildPiece carapaceRazors = new("culinary_horizons", "elderwok_ext3_carapacerazors", "assets");
		carapaceRazors.RequiredItems.Add("Carapace", 20, true);
		carapaceRazors.RequiredItems.Add("YggdrasilWood", 10, true);
		carapaceRazors.RequiredItems.Add("Eitr", 5, true);
		carapaceRazors.RequiredItems.Add("Iron", 5, true);
		carapaceRazors.Category.Set("Culinary Horizons");
		MaterialReplacer.RegisterGameObjectForShaderSwap(carapaceRazors.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		BuildPiece forgottenCookbooks = new("culinary_horizons", "elderwok_ext4_forgottencookbooks", "assets");
		forgottenCookbooks.RequiredItems.Add("AskHide", 10, true);
		forgottenCookbooks.RequiredItems.Add("CharredBone", 10, true);
		forgottenCookbooks.RequiredItems.Add("CharredCogwheel", 2, true);
		forgottenCookbooks.Category.Set("Culinary Horizons");
		MaterialReplacer.RegisterGameObjectForShaderSwap(forgottenCookbooks.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		// The banquet bench prefab name "bronzewoodbanquetbench" is the station used by the swamp
		// banquet materials near the end of Awake.
		BuildPiece banquetBench = new("culinary_horizons", "bronzewoodbanquetbench", "assets");
		banquetBench.RequiredItems.Add("dokkborn", 10, true);
		banquetBench.RequiredItems.Add("FineWood", 20, true);
		banquetBench.RequiredItems.Add("IronNails", 20, true);
		banquetBench.RequiredItems.Add("Stone", 20, true);
		banquetBench.Category.Set("Culinary Horizons");
		banquetBench.Crafting.Set(CraftingTable.Forge);
		MaterialReplacer.RegisterGameObjectForShaderSwap(banquetBench.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		BuildPiece spiceGrinder = new("culinary_horizons", "spicegrinder", "assets");
		spiceGrinder.RequiredItems.Add("FineWood", 20, true);
		spiceGrinder.RequiredItems.Add("BronzeNails", 10, true);
		spiceGrinder.RequiredItems.Add("forestheart", 8, true);
		spiceGrinder.RequiredItems.Add("Bronze", 5, true);
		spiceGrinder.Category.Set("Culinary Horizons");
		spiceGrinder.Crafting.Set(CraftingTable.Workbench);
		MaterialReplacer.RegisterGameObjectForShaderSwap(spiceGrinder.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		BuildPiece alloyFurnace = new("culinary_horizons", "alloyfurnace", "assets");
		alloyFurnace.RequiredItems.Add("ElderBark", 20, true);
		alloyFurnace.RequiredItems.Add("Stone", 20, true);
		alloyFurnace.RequiredItems.Add("Iron", 10, true);
		alloyFurnace.RequiredItems.Add("smokingectoplasm", 5, true);
		alloyFurnace.Category.Set("Culinary Horizons");
		alloyFurnace.Crafting.Set(CraftingTable.Workbench);
		MaterialReplacer.RegisterGameObjectForShaderSwap(alloyFurnace.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		BuildPiece jarlsHearth = new("culinary_horizons", "thejarlshearth", "assets");
		jarlsHearth.RequiredItems.Add("Stone", 30, true);
		jarlsHearth.RequiredItems.Add("FineWood", 25, true);
		jarlsHearth.RequiredItems.Add("dokkborn", 10, true);
		jarlsHearth.RequiredItems.Add("glaesfir", 5, true);
		jarlsHearth.RequiredItems.Add("smokingectoplasm", 5, true);
		jarlsHearth.Category.Set("Culinary Horizons");
		jarlsHearth.Crafting.Set(CraftingTable.ArtisanTable);
		MaterialReplacer.RegisterGameObjectForShaderSwap(jarlsHearth.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		BuildPiece waterTrough = new("culinary_horizons", "watertrough", "assets");
		waterTrough.RequiredItems.Add("FineWood", 20, true);
		waterTrough.RequiredItems.Add("Tin", 12, true);
		waterTrough.RequiredItems.Add("Resin", 10, true);
		waterTrough.Category.Set("Culinary Horizons");
		waterTrough.Crafting.Set(CraftingTable.Workbench);
		MaterialReplacer.RegisterGameObjectForShaderSwap(waterTrough.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		// Registers the trough with CropBuffRegistry under its prefab name, with the value 40 and
		// one GrowthSpeed buff of 0.2. The tool rack uses the same numbers.
		CropBuffRegistry.Register("watertrough", "watertrough", 40f, new[] { new CropBuff(CropBuffType.GrowthSpeed, 0.2f) });

		BuildPiece toolRack = new("culinary_horizons", "toolrack", "assets");
		toolRack.RequiredItems.Add("RoundLog", 15, true);
		toolRack.RequiredItems.Add("Silver", 5, true);
		toolRack.RequiredItems.Add("dokkborn", 4, true);
		toolRack.RequiredItems.Add("WolfPelt", 4, true);
		toolRack.Category.Set("Culinary Horizons");
		toolRack.Crafting.Set(CraftingTable.Workbench);
		MaterialReplacer.RegisterGameObjectForShaderSwap(toolRack.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		CropBuffRegistry.Register("toolrack", "toolrack", 40f, new[] { new CropBuff(CropBuffType.GrowthSpeed, 0.2f) });

		BuildPiece spinningMill = new("culinary_horizons", "spinningmill", "assets");
		spinningMill.RequiredItems.Add("YggdrasilWood", 15, true);
		spinningMill.RequiredItems.Add("BlackMarble", 10, true);
		spinningMill.RequiredItems.Add("dokkborn", 5, true);
		spinningMill.Category.Set("Culinary Horizons");
		spinningMill.Crafting.Set(CraftingTable.Workbench);
		MaterialReplacer.RegisterGameObjectForShaderSwap(spinningMill.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		// The spinning mill carries two buffs in one registration, a 0.1 BonusDropChance and a
		// 0.15 GrowthSpeed, with the same value 40 as the other crop pieces.
		CropBuffRegistry.Register("spinningmill", "spinningmill", 40f, new[]
		{
			new CropBuff(CropBuffType.BonusDropChance, 0.1f),
			new CropBuff(CropBuffType.GrowthSpeed, 0.15f)
		});

		// ─────────────────────────────────────────────
		// Materials
		// ─────────────────────────────────────────────
		Item forestHeart = new("culinary_horizons", "forestheart", "assets");
		// Drops from Greydwarf_Shaman with a 0.2 chance, for 2 to 3 items. It can also be crafted
		// at elder wok level 1, where 2 blueberries, 2 pukeberries and 1 greydwarf eye yield two
		// forest hearts.
		forestHeart.DropsFrom.Add("Greydwarf_Shaman", 0.2f, 2, 3, true);
		forestHeart.Crafting.Add("elderwok", 1);
		forestHeart.RequiredItems.Add("Blueberries", 2);
		forestHeart.RequiredItems.Add("Pukeberries", 2);
		forestHeart.RequiredItems.Add("GreydwarfEye", 1);
		forestHeart.CraftAmount = 2;
		MaterialReplacer.RegisterGameObjectForShaderSwap(forestHeart.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item giantsPouch = new("culinary_horizons", "giantspouch", "assets");
		// Giant's pouch and berzerker bag get a creature drop only, with no crafting recipe in
		// this method.
		giantsPouch.DropsFrom.Add("Troll", 0.5f, 1, 2, true);
		MaterialReplacer.RegisterGameObjectForShaderSwap(giantsPouch.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item smokingEctoplasm = new("culinary_horizons", "smokingectoplasm", "assets");
		// A chance of 1 makes the drop certain on every Wraith kill, for 1 to 2 items. The elder
		// wok level 2 recipe turns 3 ectoplasm and 1 surtling core into one.
		smokingEctoplasm.DropsFrom.Add("Wraith", 1f, 1, 2, true);
		smokingEctoplasm.Crafting.Add("elderwok", 2);
		smokingEctoplasm.RequiredItems.Add("Ectoplasm", 3);
		smokingEctoplasm.RequiredItems.Add("SurtlingCore", 1);
		smokingEctoplasm.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(smokingEctoplasm.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item berzerkerBag = new("culinary_horizons", "berzerkerbag", "assets");
		berzerkerBag.DropsFrom.Add("GoblinBrute", 0.75f, 2, 3, true);
		MaterialReplacer.RegisterGameObjectForShaderSwap(berzerkerBag.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		// ─────────────────────────────────────────────
		// Seasonings
		// ─────────────────────────────────────────────
		Item unprocessedGiantsSeasoning = new("culinary_horizons", "unprocessedgiantsseasoning", "assets");
		// First-tier seasonings are made at the spice table and each craft yields five. The
		// station level rises per biome: giants seasoning needs level 1, cinders and frosted
		// powder level 2, crackling flakes and shrouded seasonings level 3, sorrowful cinders
		// level 4.
		unprocessedGiantsSeasoning.Crafting.Add("spicetable", 1);
		unprocessedGiantsSeasoning.RequiredItems.Add("Dandelion", 3);
		unprocessedGiantsSeasoning.RequiredItems.Add("Thistle", 1);
		unprocessedGiantsSeasoning.CraftAmount = 5;
		MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedGiantsSeasoning.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item unprocessedSurtlingCinders = new("culinary_horizons", "unprocessedsurtlingcinders", "assets");
		unprocessedSurtlingCinders.Crafting.Add("spicetable", 2);
		unprocessedSurtlingCinders.RequiredItems.Add("BoneFragments", 2);
		unprocessedSurtlingCinders.RequiredItems.Add("Ooze", 2);
		unprocessedSurtlingCinders.RequiredItems.Add("Coal", 1);
		unprocessedSurtlingCinders.CraftAmount = 5;
		MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedSurtlingCinders.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item unprocessedFrostedPowder = new("culinary_horizons", "unprocessedfrostedpowder", "assets");
		unprocessedFrostedPowder.Crafting.Add("spicetable", 2);
		unprocessedFrostedPowder.RequiredItems.Add("WolfFang", 4);
		unprocessedFrostedPowder.RequiredItems.Add("FreezeGland", 1);
		unprocessedFrostedPowder.CraftAmount = 5;
		MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedFrostedPowder.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item unprocessedCracklingFlakes = new("culinary_horizons", "unprocessedcracklingflakes", "assets");
		unprocessedCracklingFlakes.Crafting.Add("spicetable", 3);
		unprocessedCracklingFlakes.RequiredItems.Add("Flax", 3);
		unprocessedCracklingFlakes.RequiredItems.Add("Cloudberry", 2);
		unprocessedCracklingFlakes.CraftAmount = 5;
		MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedCracklingFlakes.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item unprocessedShroudedSeasonings = new("culinary_horizons", "unprocessedshroudedseasonings", "assets");
		unprocessedShroudedSeasonings.Crafting.Add("spicetable", 3);
		unprocessedShroudedSeasonings.RequiredItems.Add("MushroomMagecap", 3);
		unprocessedShroudedSeasonings.RequiredItems.Add("MushroomJotunPuffs", 2);
		unprocessedShroudedSeasonings.CraftAmount = 5;
		MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedShroudedSeasonings.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item unprocessedSorrowfulCinders = new("culinary_horizons", "unprocessedsorrowfulcinders", "assets");
		unprocessedSorrowfulCinders.Crafting.Add("spicetable", 4);
		unprocessedSorrowfulCinders.RequiredItems.Add("MushroomSmokePuff", 2);
		unprocessedSorrowfulCinders.RequiredItems.Add("Vineberry", 1);
		unprocessedSorrowfulCinders.CraftAmount = 5;
		MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedSorrowfulCinders.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		// The processed seasonings are registered as items only; no recipe for them is defined in
		// this method. Their prefab names are what the cauldron foods below consume.
		Item giantsSeasoning = new("culinary_horizons", "giantsseasoning", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(giantsSeasoning.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		Item surtlingCinders = new("culinary_horizons", "surtlingcinders", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(surtlingCinders.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		Item frostedPowder = new("culinary_horizons", "frostedpowder", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(frostedPowder.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		Item cracklingFlakes = new("culinary_horizons", "cracklingflakes", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(cracklingFlakes.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		Item shroudedSeasonings = new("culinary_horizons", "shroudedseasonings", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(shroudedSeasonings.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		Item sorrowfulCinders = new("culinary_horizons", "sorrowfulcinders", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(sorrowfulCinders.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item unprocessedEldakras = new("culinary_horizons", "unprocessedeldakras", "assets");
		unprocessedEldakras.Crafting.Add("spicetable", 1);
		// Second-tier spices use five of the matching first-tier unprocessed seasoning plus seeds
		// and a spice, and again yield five. For example, unprocessed eldakras costs 5 unprocessed
		// giants seasoning, 2 carrot seeds and 1 ancient seed per batch of five.
		unprocessedEldakras.RequiredItems.Add("unprocessedgiantsseasoning", 5);
		unprocessedEldakras.RequiredItems.Add("CarrotSeeds", 2);
		unprocessedEldakras.RequiredItems.Add("AncientSeed", 1);
		unprocessedEldakras.CraftAmount = 5;
		MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedEldakras.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item unprocessedMarshmas = new("culinary_horizons", "unprocessedmarshmas", "assets");
		unprocessedMarshmas.Crafting.Add("spicetable", 2);
		unprocessedMarshmas.RequiredItems.Add("unprocessedsurtlingcinders", 5);
		unprocessedMarshmas.RequiredItems.Add("TurnipSeeds", 2);
		unprocessedMarshmas.RequiredItems.Add("SpiceForests", 1);
		unprocessedMarshmas.CraftAmount = 5;
		MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedMarshmas.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item unprocessedVindfros = new("culinary_horizons", "unprocessedvindfros", "assets");
		unprocessedVindfros.Crafting.Add("spicetable", 2);
		unprocessedVindfros.RequiredItems.Add("unprocessedfrostedpowder", 5);
		unprocessedVindfros.RequiredItems.Add("OnionSeeds", 2);
		unprocessedVindfros.RequiredItems.Add("SpiceForests", 1);
		unprocessedVindfros.CraftAmount = 5;
		MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedVindfros.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item unprocessedSolakras = new("culinary_horizons", "unprocessedsolakras", "assets");
		unprocessedSolakras.Crafting.Add("spicetable", 3);
		unprocessedSolakras.RequiredItems.Add("unprocessedcracklingflakes", 5);
		unprocessedSolakras.RequiredItems.Add("Barley", 2);
		unprocessedSolakras.RequiredItems.Add("SpiceMountains", 1);
		unprocessedSolakras.CraftAmount = 5;
		MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedSolakras.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item unprocessedMistilteig = new("culinary_horizons", "unprocessedmistilteig", "assets");
		unprocessedMistilteig.Crafting.Add("spicetable", 3);
		unprocessedMistilteig.RequiredItems.Add("unprocessedshroudedseasonings", 5);
		unprocessedMistilteig.RequiredItems.Add("Sap", 2);
		unprocessedMistilteig.RequiredItems.Add("SpicePlains", 1);
		unprocessedMistilteig.CraftAmount = 5;
		MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedMistilteig.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item unprocessedAlvmas = new("culinary_horizons", "unprocessedalvmas", "assets");
		unprocessedAlvmas.Crafting.Add("spicetable", 3);
		unprocessedAlvmas.RequiredItems.Add("unprocessedsorrowfulcinders", 5);
		unprocessedAlvmas.RequiredItems.Add("Fiddleheadfern", 1);
		unprocessedAlvmas.RequiredItems.Add("SpiceMistlands", 1);
		unprocessedAlvmas.CraftAmount = 5;
		MaterialReplacer.RegisterGameObjectForShaderSwap(unprocessedAlvmas.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		// Like the processed first-tier seasonings, the finished second-tier spices have no recipe
		// here. The banquet materials consume them by name, for example eldakras and marshmas.
		Item eldakras = new("culinary_horizons", "eldakras", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(eldakras.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		Item marshmas = new("culinary_horizons", "marshmas", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(marshmas.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		Item vindfros = new("culinary_horizons", "vindfros", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(vindfros.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		Item solakras = new("culinary_horizons", "solakras", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(solakras.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		Item mistilteig = new("culinary_horizons", "mistilteig", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(mistilteig.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		Item alvmas = new("culinary_horizons", "alvmas", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(alvmas.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		// ─────────────────────────────────────────────
		// Enhanced Foods
		// ─────────────────────────────────────────────
		Item seasonedBoarMeat = new("culinary_horizons", "seasonedcookedboarmeat", "assets");
		// Cauldron foods step through cauldron levels 1 to 6 in biome order. Each food pairs a
		// base food with the processed seasoning of its tier.
		seasonedBoarMeat.Crafting.Add("piece_cauldron", 1);
		seasonedBoarMeat.RequiredItems.Add("CookedMeat", 1);
		seasonedBoarMeat.RequiredItems.Add("giantsseasoning", 1);
		seasonedBoarMeat.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedBoarMeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		// Makes the food placeable with the Feaster tool in the "Enhanced Foods" category. Placing
		// one seasoned boar meat consumes one seasoned boar meat, and because recover is true it
		// can be given back when the piece is removed.
		AddItemAsPiece(seasonedBoarMeat, "Enhanced Foods", "Feaster", "seasonedcookedboarmeat", 1, true);

		Item seasonedDeerMeat = new("culinary_horizons", "seasonedcookeddeermeat", "assets");
		seasonedDeerMeat.Crafting.Add("piece_cauldron", 1);
		seasonedDeerMeat.RequiredItems.Add("CookedDeerMeat", 1);
		seasonedDeerMeat.RequiredItems.Add("giantsseasoning", 1);
		seasonedDeerMeat.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedDeerMeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(seasonedDeerMeat, "Enhanced Foods", "Feaster", "seasonedcookeddeermeat", 1, true);

		Item seasonedMushroom = new("culinary_horizons", "seasonedmushroom", "assets");
		seasonedMushroom.Crafting.Add("piece_cauldron", 1);
		seasonedMushroom.RequiredItems.Add("Mushroom", 1);
		seasonedMushroom.RequiredItems.Add("giantsseasoning", 1);
		// Vegetables yield two per craft while meats yield one. For example, 1 mushroom and 1
		// giants seasoning give 2 seasoned mushrooms.
		seasonedMushroom.CraftAmount = 2;
		MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedMushroom.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(seasonedMushroom, "Enhanced Foods", "Feaster", "seasonedmushroom", 1, true);

		Item seasonedCarrot = new("culinary_horizons", "seasonedcarrot", "assets");
		seasonedCarrot.Crafting.Add("piece_cauldron", 1);
		seasonedCarrot.RequiredItems.Add("Carrot", 1);
		seasonedCarrot.RequiredItems.Add("giantsseasoning", 1);
		seasonedCarrot.CraftAmount = 2;
		MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedCarrot.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(seasonedCarrot, "Enhanced Foods", "Feaster", "seasonedcarrot", 1, true);

		Item seasonedSausages = new("culinary_horizons", "seasonedsausages", "assets");
		seasonedSausages.Crafting.Add("piece_cauldron", 2);
		// Sausages convert four to four, so one surtling cinders seasons a batch of four sausages.
		seasonedSausages.RequiredItems.Add("Sausages", 4);
		seasonedSausages.RequiredItems.Add("surtlingcinders", 1);
		seasonedSausages.CraftAmount = 4;
		MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedSausages.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(seasonedSausages, "Enhanced Foods", "Feaster", "seasonedsausages", 1, true);

		Item seasonedTurnip = new("culinary_horizons", "seasonedturnip", "assets");
		seasonedTurnip.Crafting.Add("piece_cauldron", 2);
		seasonedTurnip.RequiredItems.Add("Turnip", 1);
		seasonedTurnip.RequiredItems.Add("surtlingcinders", 1);
		seasonedTurnip.CraftAmount = 2;
		MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedTurnip.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(seasonedTurnip, "Enhanced Foods", "Feaster", "seasonedturnip", 1, true);

		Item sparklingMuckshake = new("culinary_horizons", "sparklingmuckshake", "assets");
		sparklingMuckshake.Crafting.Add("piece_cauldron", 2);
		sparklingMuckshake.RequiredItems.Add("ShocklateSmoothie", 1);
		sparklingMuckshake.RequiredItems.Add("surtlingcinders", 1);
		sparklingMuckshake.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(sparklingMuckshake.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(sparklingMuckshake, "Enhanced Foods", "Feaster", "sparklingmuckshake", 1, true);

		Item seasonedWolfMeat = new("culinary_horizons", "seasonedcookedwolfmeat", "assets");
		seasonedWolfMeat.Crafting.Add("piece_cauldron", 3);
		seasonedWolfMeat.RequiredItems.Add("CookedWolfMeat", 1);
		seasonedWolfMeat.RequiredItems.Add("frostedpowder", 1);
		seasonedWolfMeat.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedWolfMeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(seasonedWolfMeat, "Enhanced Foods", "Feaster", "seasonedcookedwolfmeat", 1, true);

		Item vegetableSkewer = new("culinary_horizons", "seasonedvegetableskewer", "assets");
		vegetableSkewer.Crafting.Add("piece_cauldron", 3);
		// Requirements are given by prefab name, so the skewer can list seasonedonion even though
		// that item is created a few statements later in this method.
		vegetableSkewer.RequiredItems.Add("seasonedonion", 1);
		vegetableSkewer.RequiredItems.Add("seasonedcarrot", 1);
		vegetableSkewer.RequiredItems.Add("seasonedmushroom", 1);
		vegetableSkewer.RequiredItems.Add("frostedpowder", 1);
		vegetableSkewer.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(vegetableSkewer.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(vegetableSkewer, "Enhanced Foods", "Feaster", "seasonedvegetableskewer", 1, true);

		Item seasonedOnion = new("culinary_horizons", "seasonedonion", "assets");
		seasonedOnion.Crafting.Add("piece_cauldron", 3);
		seasonedOnion.RequiredItems.Add("Onion", 1);
		seasonedOnion.RequiredItems.Add("frostedpowder", 1);
		seasonedOnion.CraftAmount = 2;
		MaterialReplacer.RegisterGameObjectForShaderSwap(seasonedOnion.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(seasonedOnion, "Enhanced Foods", "Feaster", "seasonedonion", 1, true);

		Item sprinkledEyescream = new("culinary_horizons", "sprinkledeyescream", "assets");
		sprinkledEyescream.Crafting.Add("piece_cauldron", 3);
		sprinkledEyescream.RequiredItems.Add("Eyescream", 1);
		sprinkledEyescream.RequiredItems.Add("frostedpowder", 1);
		sprinkledEyescream.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(sprinkledEyescream.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(sprinkledEyescream, "Enhanced Foods", "Feaster", "sprinkledeyescream", 1, true);

		// The seeded dough is crafted but not made placeable. Only seededbread, which gets no
		// recipe here, is turned into a Feaster piece.
		Item seededBreadDough = new("culinary_horizons", "seededbreaddough", "assets");
		seededBreadDough.Crafting.Add("piece_cauldron", 4);
		seededBreadDough.RequiredItems.Add("BreadDough", 1);
		seededBreadDough.RequiredItems.Add("cracklingflakes", 1);
		seededBreadDough.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(seededBreadDough.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item seededBread = new("culinary_horizons", "seededbread", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(seededBread.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(seededBread, "Enhanced Foods", "Feaster", "seededbread", 1, true);

		// Soaked lox meat is an intermediate ingredient: 1 lox meat and 2 tar at cauldron level 4.
		// It is consumed by the unbaked plains pies and is not placeable itself.
		Item soakedLoxMeat = new("culinary_horizons", "soakedloxmeat", "assets");
		soakedLoxMeat.Crafting.Add("piece_cauldron", 4);
		soakedLoxMeat.RequiredItems.Add("LoxMeat", 1);
		soakedLoxMeat.RequiredItems.Add("Tar", 2);
		soakedLoxMeat.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(soakedLoxMeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item roastedLoxMeat = new("culinary_horizons", "roastedloxmeat", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(roastedLoxMeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(roastedLoxMeat, "Enhanced Foods", "Feaster", "roastedloxmeat", 1, true);

		Item charredLoxMeat = new("culinary_horizons", "charredloxmeat", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(charredLoxMeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		// Records in CookOvercookRegistry that roastedloxmeat overcooks into charredloxmeat. Both
		// prefabs are also registered as placeable foods.
		CookOvercookRegistry.Register("roastedloxmeat", "charredloxmeat");
		AddItemAsPiece(charredLoxMeat, "Enhanced Foods", "Feaster", "charredloxmeat", 1, true);

		Item fishSkewer = new("culinary_horizons", "fishskewer", "assets");
		fishSkewer.Crafting.Add("piece_cauldron", 4);
		fishSkewer.RequiredItems.Add("Cloudberry", 2);
		fishSkewer.RequiredItems.Add("FishRaw", 2);
		fishSkewer.RequiredItems.Add("seasonedmushroom", 2);
		fishSkewer.RequiredItems.Add("cracklingflakes", 1);
		fishSkewer.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(fishSkewer.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(fishSkewer, "Enhanced Foods", "Feaster", "fishskewer", 1, true);

		Item infusedMagecaps = new("culinary_horizons", "infusedmagecaps", "assets");
		infusedMagecaps.Crafting.Add("piece_cauldron", 5);
		infusedMagecaps.RequiredItems.Add("MushroomMagecap", 2);
		infusedMagecaps.RequiredItems.Add("shroudedseasonings", 1);
		infusedMagecaps.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(infusedMagecaps.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(infusedMagecaps, "Enhanced Foods", "Feaster", "infusedmagecaps", 1, true);

		Item infusedJotunnPuffs = new("culinary_horizons", "infusedjotunnpuffs", "assets");
		infusedJotunnPuffs.Crafting.Add("piece_cauldron", 5);
		infusedJotunnPuffs.RequiredItems.Add("MushroomJotunPuffs", 2);
		infusedJotunnPuffs.RequiredItems.Add("shroudedseasonings", 1);
		infusedJotunnPuffs.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(infusedJotunnPuffs.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(infusedJotunnPuffs, "Enhanced Foods", "Feaster", "infusedjotunnpuffs", 1, true);

		Item infusedSeekerMeat = new("culinary_horizons", "infusedcookedseekermeat", "assets");
		infusedSeekerMeat.Crafting.Add("piece_cauldron", 5);
		infusedSeekerMeat.RequiredItems.Add("CookedBugMeat", 1);
		infusedSeekerMeat.RequiredItems.Add("shroudedseasonings", 1);
		infusedSeekerMeat.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(infusedSeekerMeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(infusedSeekerMeat, "Enhanced Foods", "Feaster", "infusedcookedseekermeat", 1, true);

		Item infusedHareMeat = new("culinary_horizons", "infusedcookedharemeat", "assets");
		infusedHareMeat.Crafting.Add("piece_cauldron", 5);
		infusedHareMeat.RequiredItems.Add("CookedHareMeat", 1);
		infusedHareMeat.RequiredItems.Add("shroudedseasonings", 1);
		infusedHareMeat.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(infusedHareMeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(infusedHareMeat, "Enhanced Foods", "Feaster", "infusedcookedharemeat", 1, true);

		Item charredSmokePuff = new("culinary_horizons", "charredsmokepuff", "assets");
		charredSmokePuff.Crafting.Add("piece_cauldron", 6);
		charredSmokePuff.RequiredItems.Add("MushroomSmokePuff", 1);
		charredSmokePuff.RequiredItems.Add("sorrowfulcinders", 1);
		charredSmokePuff.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(charredSmokePuff.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(charredSmokePuff, "Enhanced Foods", "Feaster", "charredsmokepuff", 1, true);

		Item scorchedAsksvinTail = new("culinary_horizons", "scorchedasksvintail", "assets");
		scorchedAsksvinTail.Crafting.Add("piece_cauldron", 6);
		scorchedAsksvinTail.RequiredItems.Add("AsksvinMeat", 1);
		scorchedAsksvinTail.RequiredItems.Add("sorrowfulcinders", 1);
		scorchedAsksvinTail.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(scorchedAsksvinTail.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(scorchedAsksvinTail, "Enhanced Foods", "Feaster", "scorchedasksvintail", 1, true);

		Item scorchedMorgenHeart = new("culinary_horizons", "scorchedmorgenheart", "assets");
		scorchedMorgenHeart.Crafting.Add("piece_cauldron", 6);
		scorchedMorgenHeart.RequiredItems.Add("MorgenHeart", 1);
		scorchedMorgenHeart.RequiredItems.Add("sorrowfulcinders", 1);
		scorchedMorgenHeart.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(scorchedMorgenHeart.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(scorchedMorgenHeart, "Enhanced Foods", "Feaster", "scorchedmorgenheart", 1, true);

		Item scorchedVoltureMeat = new("culinary_horizons", "scorchedvolturemeat", "assets");
		scorchedVoltureMeat.Crafting.Add("piece_cauldron", 6);
		scorchedVoltureMeat.RequiredItems.Add("VoltureMeat", 1);
		scorchedVoltureMeat.RequiredItems.Add("sorrowfulcinders", 1);
		scorchedVoltureMeat.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(scorchedVoltureMeat.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(scorchedVoltureMeat, "Enhanced Foods", "Feaster", "scorchedvolturemeat", 1, true);

		// Runs after every enhanced food above is registered and before the forgotten recipes. It
		// receives the loaded bundle handle rather than the bundle name.
		FoodSetExample.RegisterExampleSet(bundle);

		// ─────────────────────────────────────────────
		// Forgotten Recipes
		// ─────────────────────────────────────────────
		Item marbledMixedMeats = new("culinary_horizons", "marbledmixedmeats", "assets");
		// Forgotten recipes consume seasoned foods from the section above, so those prefab names
		// must stay in step with the ones registered there.
		marbledMixedMeats.Crafting.Add("piece_cauldron", 1);
		marbledMixedMeats.RequiredItems.Add("seasonedcookedboarmeat", 2);
		marbledMixedMeats.RequiredItems.Add("seasonedcookeddeermeat", 2);
		marbledMixedMeats.RequiredItems.Add("NeckTail", 2);
		marbledMixedMeats.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(marbledMixedMeats.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		// Placed in the separate "Forgotten Recipes" build category. Its two words each appear in
		// PieceCategoryTabTextFix's long-category list.
		AddItemAsPiece(marbledMixedMeats, "Forgotten Recipes", "Feaster", "marbledmixedmeats", 1, true);

		Item honeyCoatedVegetables = new("culinary_horizons", "honeycoatedvegetables", "assets");
		honeyCoatedVegetables.Crafting.Add("piece_cauldron", 1);
		honeyCoatedVegetables.RequiredItems.Add("seasonedcarrot", 4);
		honeyCoatedVegetables.RequiredItems.Add("seasonedmushroom", 3);
		honeyCoatedVegetables.RequiredItems.Add("Honey", 2);
		honeyCoatedVegetables.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(honeyCoatedVegetables.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(honeyCoatedVegetables, "Forgotten Recipes", "Feaster", "honeycoatedvegetables", 1, true);

		Item berryBraisedBoar = new("culinary_horizons", "berrybraisedboar", "assets");
		berryBraisedBoar.Crafting.Add("piece_cauldron", 1);
		berryBraisedBoar.RequiredItems.Add("QueensJam", 2);
		berryBraisedBoar.RequiredItems.Add("seasonedcookedboarmeat", 2);
		berryBraisedBoar.RequiredItems.Add("Honey", 2);
		berryBraisedBoar.RequiredItems.Add("GreydwarfEye", 2);
		berryBraisedBoar.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(berryBraisedBoar.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(berryBraisedBoar, "Forgotten Recipes", "Feaster", "berrybraisedboar", 1, true);

		Item agedCuredMeats = new("culinary_horizons", "agedcuredmeats", "assets");
		// From here on the forgotten recipes move from the cauldron to the elder wok, again with
		// station levels rising from 1 to 5.
		agedCuredMeats.Crafting.Add("elderwok", 1);
		agedCuredMeats.RequiredItems.Add("seasonedsausages", 3);
		agedCuredMeats.RequiredItems.Add("seasonedcookedboarmeat", 1);
		agedCuredMeats.RequiredItems.Add("seasonedcookeddeermeat", 1);
		agedCuredMeats.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(agedCuredMeats.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(agedCuredMeats, "Forgotten Recipes", "Feaster", "agedcuredmeats", 1, true);

		Item sweetenedVegetableBowl = new("culinary_horizons", "sweetenedvegetablebowl", "assets");
		sweetenedVegetableBowl.Crafting.Add("elderwok", 1);
		sweetenedVegetableBowl.RequiredItems.Add("Honey", 4);
		sweetenedVegetableBowl.RequiredItems.Add("seasonedmushroom", 4);
		sweetenedVegetableBowl.RequiredItems.Add("seasonedcarrot", 3);
		sweetenedVegetableBowl.RequiredItems.Add("seasonedturnip", 2);
		sweetenedVegetableBowl.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(sweetenedVegetableBowl.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(sweetenedVegetableBowl, "Forgotten Recipes", "Feaster", "sweetenedvegetablebowl", 1, true);

		Item swampyStew = new("culinary_horizons", "swampystew", "assets");
		swampyStew.Crafting.Add("elderwok", 1);
		swampyStew.RequiredItems.Add("seasonedturnip", 3);
		swampyStew.RequiredItems.Add("Ooze", 3);
		swampyStew.RequiredItems.Add("Guck", 2);
		swampyStew.RequiredItems.Add("seasonedcookedboarmeat", 1);
		swampyStew.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(swampyStew.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(swampyStew, "Forgotten Recipes", "Feaster", "swampystew", 1, true);

		Item fenringMeatBoard = new("culinary_horizons", "fenringmeatboard", "assets");
		fenringMeatBoard.Crafting.Add("elderwok", 2);
		fenringMeatBoard.RequiredItems.Add("seasonedcookedwolfmeat", 4);
		fenringMeatBoard.RequiredItems.Add("CookedBjornMeat", 2);
		fenringMeatBoard.RequiredItems.Add("seasonedcookeddeermeat", 1);
		fenringMeatBoard.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(fenringMeatBoard.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(fenringMeatBoard, "Forgotten Recipes", "Feaster", "fenringmeatboard", 1, true);

		Item highlandsSoup = new("culinary_horizons", "highlandssoup", "assets");
		highlandsSoup.Crafting.Add("elderwok", 2);
		highlandsSoup.RequiredItems.Add("seasonedonion", 4);
		highlandsSoup.RequiredItems.Add("Mushroom", 4);
		highlandsSoup.RequiredItems.Add("seasonedcarrot", 2);
		highlandsSoup.RequiredItems.Add("seasonedturnip", 2);
		highlandsSoup.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(highlandsSoup.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(highlandsSoup, "Forgotten Recipes", "Feaster", "highlandssoup", 1, true);

		Item poachedDrakeScales = new("culinary_horizons", "poacheddrakescales", "assets");
		poachedDrakeScales.Crafting.Add("elderwok", 2);
		poachedDrakeScales.RequiredItems.Add("sprinkledeyescream", 2);
		poachedDrakeScales.RequiredItems.Add("seasonedonion", 2);
		poachedDrakeScales.RequiredItems.Add("seasonedcookedwolfmeat", 2);
		poachedDrakeScales.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(poachedDrakeScales.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(poachedDrakeScales, "Forgotten Recipes", "Feaster", "poacheddrakescales", 1, true);

		// Unbaked platters, pies, bounties and meats are crafted but never made placeable. Only
		// their finished forms, which have no recipe in this method, become Feaster pieces.
		Item unbakedDoughPlatter = new("culinary_horizons", "unbakedmixeddoughplatter", "assets");
		unbakedDoughPlatter.Crafting.Add("elderwok", 3);
		unbakedDoughPlatter.RequiredItems.Add("Cloudberry", 8);
		unbakedDoughPlatter.RequiredItems.Add("seededbreaddough", 3);
		unbakedDoughPlatter.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(unbakedDoughPlatter.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item mixedDoughPlatter = new("culinary_horizons", "mixeddoughplatter", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(mixedDoughPlatter.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(mixedDoughPlatter, "Forgotten Recipes", "Feaster", "mixeddoughplatter", 1, true);

		Item unbakedPlainsPies = new("culinary_horizons", "unbakedtarredplainspies", "assets");
		unbakedPlainsPies.Crafting.Add("elderwok", 3);
		unbakedPlainsPies.RequiredItems.Add("BarleyFlour", 6);
		unbakedPlainsPies.RequiredItems.Add("soakedloxmeat", 3);
		unbakedPlainsPies.RequiredItems.Add("BjornMeat", 3);
		unbakedPlainsPies.RequiredItems.Add("cracklingflakes", 2);
		unbakedPlainsPies.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(unbakedPlainsPies.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item tarredPlainsPies = new("culinary_horizons", "tarredplainspies", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(tarredPlainsPies.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(tarredPlainsPies, "Forgotten Recipes", "Feaster", "tarredplainspies", 1, true);

		Item charredPlainsPies = new("culinary_horizons", "charredtarredplainspies", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(charredPlainsPies.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		// Registers the second overcook pair, mapping tarredplainspies to charredtarredplainspies,
		// in the same way as the lox meat pair.
		CookOvercookRegistry.Register("tarredplainspies", "charredtarredplainspies");
		AddItemAsPiece(charredPlainsPies, "Forgotten Recipes", "Feaster", "charredtarredplainspies", 1, true);

		Item uncookedJotunnsBounty = new("culinary_horizons", "uncookedjotunnsbounty", "assets");
		uncookedJotunnsBounty.Crafting.Add("elderwok", 4);
		uncookedJotunnsBounty.RequiredItems.Add("infusedjotunnpuffs", 4);
		uncookedJotunnsBounty.RequiredItems.Add("infusedcookedseekermeat", 3);
		uncookedJotunnsBounty.RequiredItems.Add("infusedcookedharemeat", 2);
		uncookedJotunnsBounty.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(uncookedJotunnsBounty.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item jotunnsBounty = new("culinary_horizons", "jotunnsbounty", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(jotunnsBounty.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(jotunnsBounty, "Forgotten Recipes", "Feaster", "jotunnsbounty", 1, true);

		Item uncookedSeekerSupreme = new("culinary_horizons", "uncookedseekersupreme", "assets");
		uncookedSeekerSupreme.Crafting.Add("elderwok", 4);
		uncookedSeekerSupreme.RequiredItems.Add("infusedmagecaps", 4);
		uncookedSeekerSupreme.RequiredItems.Add("RoyalJelly", 4);
		uncookedSeekerSupreme.RequiredItems.Add("seasonedonion", 3);
		uncookedSeekerSupreme.RequiredItems.Add("infusedcookedseekermeat", 2);
		uncookedSeekerSupreme.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(uncookedSeekerSupreme.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item seekerSupreme = new("culinary_horizons", "seekersupreme", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(seekerSupreme.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(seekerSupreme, "Forgotten Recipes", "Feaster", "seekersupreme", 1, true);

		Item gjallsFireyBroth = new("culinary_horizons", "gjallsfireybroth", "assets");
		gjallsFireyBroth.Crafting.Add("elderwok", 4);
		gjallsFireyBroth.RequiredItems.Add("RoyalJelly", 5);
		gjallsFireyBroth.RequiredItems.Add("Sap", 3);
		gjallsFireyBroth.RequiredItems.Add("Bilebag", 1);
		gjallsFireyBroth.RequiredItems.Add("shroudedseasonings", 1);
		gjallsFireyBroth.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(gjallsFireyBroth.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(gjallsFireyBroth, "Forgotten Recipes", "Feaster", "gjallsfireybroth", 1, true);

		Item uncookedExoticMeats = new("culinary_horizons", "uncookedexoticmeats", "assets");
		uncookedExoticMeats.Crafting.Add("elderwok", 5);
		uncookedExoticMeats.RequiredItems.Add("scorchedvolturemeat", 4);
		uncookedExoticMeats.RequiredItems.Add("scorchedasksvintail", 2);
		uncookedExoticMeats.RequiredItems.Add("Vineberry", 1);
		uncookedExoticMeats.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(uncookedExoticMeats.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item exoticMeats = new("culinary_horizons", "exoticmeats", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(exoticMeats.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(exoticMeats, "Forgotten Recipes", "Feaster", "exoticmeats", 1, true);

		Item smokedSalad = new("culinary_horizons", "smokedsalad", "assets");
		smokedSalad.Crafting.Add("elderwok", 5);
		smokedSalad.RequiredItems.Add("Fiddleheadfern", 5);
		smokedSalad.RequiredItems.Add("charredsmokepuff", 2);
		smokedSalad.RequiredItems.Add("infusedjotunnpuffs", 2);
		smokedSalad.RequiredItems.Add("infusedmagecaps", 2);
		smokedSalad.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(smokedSalad.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(smokedSalad, "Forgotten Recipes", "Feaster", "smokedsalad", 1, true);

		Item valkyrieEssence = new("culinary_horizons", "distilledvalkyrieessence", "assets");
		valkyrieEssence.Crafting.Add("elderwok", 5);
		valkyrieEssence.RequiredItems.Add("Honey", 4);
		valkyrieEssence.RequiredItems.Add("ProustitePowder", 3);
		valkyrieEssence.RequiredItems.Add("CelestialFeather", 2);
		valkyrieEssence.RequiredItems.Add("VoltureEgg", 2);
		valkyrieEssence.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(valkyrieEssence.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(valkyrieEssence, "Forgotten Recipes", "Feaster", "distilledvalkyrieessence", 1, true);

		// ─────────────────────────────────────────────
		// Banquets
		// ─────────────────────────────────────────────
		Item firstlandsFeast = new("culinary_horizons", "firstlandsfeast", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(firstlandsFeast.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		// A banquet is placed by consuming one separate "_material" item rather than itself.
		// Placing firstlandsfeast takes one firstlandsfeast_material, which the cauldron recipe
		// below crafts from bear meat, marbled meats, berry-braised boar and eldakras.
		AddItemAsPiece(firstlandsFeast, "Banquets", "Feaster", "firstlandsfeast_material", 1, true);

		// The material item is registered after the banquet that names it, because AddItemAsPiece
		// stores the requirement only as a prefab name.
		Item firstlandsFeastMaterial = new("culinary_horizons", "firstlandsfeast_material", "assets");
		firstlandsFeastMaterial.Crafting.Add("piece_cauldron", 1);
		firstlandsFeastMaterial.RequiredItems.Add("CookedBjornMeat", 3);
		firstlandsFeastMaterial.RequiredItems.Add("marbledmixedmeats", 2);
		firstlandsFeastMaterial.RequiredItems.Add("berrybraisedboar", 1);
		firstlandsFeastMaterial.RequiredItems.Add("eldakras", 1);
		firstlandsFeastMaterial.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(firstlandsFeastMaterial.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item pineSmokedVegetables = new("culinary_horizons", "pinesmokedvegetables", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(pineSmokedVegetables.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(pineSmokedVegetables, "Banquets", "Feaster", "pinesmokedvegetables_material", 1, true);

		Item pineSmokedVegetablesMaterial = new("culinary_horizons", "pinesmokedvegetables_material", "assets");
		pineSmokedVegetablesMaterial.Crafting.Add("piece_cauldron", 1);
		pineSmokedVegetablesMaterial.RequiredItems.Add("MushroomYellow", 8);
		pineSmokedVegetablesMaterial.RequiredItems.Add("honeycoatedvegetables", 2);
		pineSmokedVegetablesMaterial.RequiredItems.Add("PineCone", 1);
		pineSmokedVegetablesMaterial.RequiredItems.Add("eldakras", 1);
		pineSmokedVegetablesMaterial.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(pineSmokedVegetablesMaterial.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item eldersInfusedSap = new("culinary_horizons", "eldersinfusedsap", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(eldersInfusedSap.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(eldersInfusedSap, "Banquets", "Feaster", "eldersinfusedsap_material", 1, true);

		Item eldersInfusedSapMaterial = new("culinary_horizons", "eldersinfusedsap_material", "assets");
		eldersInfusedSapMaterial.Crafting.Add("piece_cauldron", 1);
		eldersInfusedSapMaterial.RequiredItems.Add("Resin", 30);
		eldersInfusedSapMaterial.RequiredItems.Add("seasonedmushroom", 6);
		eldersInfusedSapMaterial.RequiredItems.Add("forestheart", 3);
		eldersInfusedSapMaterial.RequiredItems.Add("eldakras", 3);
		eldersInfusedSapMaterial.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(eldersInfusedSapMaterial.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item drippingPorkTrimmings = new("culinary_horizons", "drippingporktrimmings", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(drippingPorkTrimmings.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(drippingPorkTrimmings, "Banquets", "Feaster", "drippingporktrimmings_material", 1, true);

		Item drippingPorkTrimmingsMaterial = new("culinary_horizons", "drippingporktrimmings_material", "assets");
		// The swamp banquet materials are crafted at the banquet bench instead of the cauldron,
		// and each uses marshmas as its second-tier spice.
		drippingPorkTrimmingsMaterial.Crafting.Add("bronzewoodbanquetbench", 1);
		drippingPorkTrimmingsMaterial.RequiredItems.Add("Ooze", 12);
		drippingPorkTrimmingsMaterial.RequiredItems.Add("seasonedturnip", 6);
		drippingPorkTrimmingsMaterial.RequiredItems.Add("agedcuredmeats", 3);
		drippingPorkTrimmingsMaterial.RequiredItems.Add("marshmas", 1);
		drippingPorkTrimmingsMaterial.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(drippingPorkTrimmingsMaterial.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item rootsAndShootsPlatter = new("culinary_horizons", "rootsandshootsplatter", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(rootsAndShootsPlatter.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		AddItemAsPiece(rootsAndShootsPlatter, "Banquets", "Feaster", "rootsandshootsplatter_material", 1, true);

		Item rootsAndShootsPlatterMaterial = new("culinary_horizons", "rootsandshootsplatter_material", "assets");
		rootsAndShootsPlatterMaterial.Crafting.Add("bronzewoodbanquetbench", 1);
		rootsAndShootsPlatterMaterial.RequiredItems.Add("Root", 5);
		rootsAndShootsPlatterMaterial.RequiredItems.Add("Guck", 4);
		rootsAndShootsPlatterMaterial.RequiredItems.Add("sweetenedvegetablebowl", 2);
		rootsAndShootsPlatterMaterial.RequiredItems.Add("marshmas", 1);
		rootsAndShootsPlatterMaterial.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(rootsAndShootsPlatterMaterial.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		// ─────────────────────────────────────────────
		// Alloys
		// ─────────────────────────────────────────────
		Item glaesfir = new("culinary_horizons", "glaesfir", "assets");
		// The two alloys are registered without a recipe in this method. Their scrap forms below
		// are forged from vanilla metals, and the alloys themselves are what several station costs
		// above consume.
		MaterialReplacer.RegisterGameObjectForShaderSwap(glaesfir.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
		Item dokkborn = new("culinary_horizons", "dokkborn", "assets");
		MaterialReplacer.RegisterGameObjectForShaderSwap(dokkborn.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item glaesfirScrap = new("culinary_horizons", "glaesfirscrap", "assets");
		glaesfirScrap.RequiredItems.Add("BlackMetal", 2);
		glaesfirScrap.RequiredItems.Add("Silver", 1);
		// Crafted at forge level 1 from 2 black metal and 1 silver, one scrap per craft. Dokkborn
		// scrap below follows the same pattern using iron scrap and bronze.
		glaesfirScrap.Crafting.Add("forge", 1);
		glaesfirScrap.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(glaesfirScrap.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		Item dokkbornScrap = new("culinary_horizons", "dokkbornscrap", "assets");
		dokkbornScrap.RequiredItems.Add("IronScrap", 2);
		dokkbornScrap.RequiredItems.Add("Bronze", 1);
		dokkbornScrap.Crafting.Add("forge", 1);
		dokkbornScrap.CraftAmount = 1;
		MaterialReplacer.RegisterGameObjectForShaderSwap(dokkbornScrap.Prefab, MaterialReplacer.ShaderType.UseUnityShader);

		// ─────────────────────────────────────────────
		// Food combo regeneration
		// ─────────────────────────────────────────────
		ContinuousRegenManager.Register("foodcombo_plains_doughydelight", 0f, 4f, 0f);
		// Arguments are health, stamina and eitr per second for the named status effect. For
		// example, with a 0.5 second update, doughydelight's 4 stamina per second adds 2 stamina.
		ContinuousRegenManager.Register("foodcombo_mistlands_overflowingenergy", 0f, 0f, 2f);
		// 10 health per second. Over a 0.1 second update this adds 1 health, capped at max health
		// by the SE_Stats patch.
		ContinuousRegenManager.Register("foodcombo_ashlands_overchargedheart", 10f, 0f, 0f);

		Assembly assembly = Assembly.GetExecutingAssembly();
		// Patches every class in this assembly that carries HarmonyPatch attributes, including the
		// nested classes below. It runs last so no patch fires before registration is finished.
		_harmony.PatchAll(assembly);
		SetupWatcher();
	}

	/// <summary>
	/// Turns an existing item prefab into a build piece that the given tool places. The prefab must
	/// already carry both ItemDrop and Piece components; if either is missing, it logs an error and
	/// returns without creating the piece. The placement cost is one requirement built from the
	/// name, amount and recover arguments.
	/// </summary>
	private static void AddItemAsPiece(Item item, string category, string tool, string requirementItem, int requirementAmount, bool recover)
	{
		GameObject prefab = item.Prefab;
		if (prefab.GetComponent<ItemDrop>() == null)
		{
			Culinary_HorizonsLogger.LogError($"[ItemAsPiece] {prefab.name} is missing ItemDrop.");
			return;
		}
		if (prefab.GetComponent<Piece>() == null)
		{
			Culinary_HorizonsLogger.LogError($"[ItemAsPiece] {prefab.name} is missing Piece.");
			return;
		}

		// The piece wraps the same prefab object the Item uses, so the placed piece and the
		// inventory item share one GameObject definition.
		BuildPiece piece = new(prefab, true);
		piece.Category.Set(category);
		piece.Tool.Add(tool);
		piece.RequiredItems.Add(requirementItem, requirementAmount, recover);
		// NoConfig keeps these food pieces out of generated configuration entries, even when
		// EnableGeneratedConfigs is on.
		piece.SpecialProperties = new SpecialProperties { NoConfig = true };
		MaterialReplacer.RegisterGameObjectForShaderSwap(prefab, MaterialReplacer.ShaderType.UseUnityShader);
	}

	/// <summary>
	/// Writes the current config values to disk when the plugin component is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		Config.Save();
	}

	/// <summary>
	/// Watches only the plugin's own config file name inside the BepInEx config folder. Changes,
	/// creation and renames all call ReadConfigValues; deletion is not subscribed.
	/// </summary>
	private void SetupWatcher()
	{
		FileSystemWatcher watcher = new(BepInEx.Paths.ConfigPath, ConfigFileName);
		watcher.Changed += ReadConfigValues;
		watcher.Created += ReadConfigValues;
		watcher.Renamed += ReadConfigValues;
		watcher.IncludeSubdirectories = true;
		// ThreadingHelper's synchronizing object runs the handlers on Unity's main thread instead
		// of the watcher's thread pool thread, so Config.Reload does not touch entries from
		// another thread.
		watcher.SynchronizingObject = ThreadingHelper.SynchronizingObject;
		watcher.EnableRaisingEvents = true;
	}

	/// <summary>
	/// Reloads the config whenever the watcher fires and the file exists. Any exception from Reload
	/// is caught and reported as two error log lines, so a malformed file does not throw out of the
	/// watcher event.
	/// </summary>
	private void ReadConfigValues(object sender, FileSystemEventArgs e)
	{
		if (!File.Exists(ConfigFileFullPath)) return;
		try
		{
			Culinary_HorizonsLogger.LogDebug("ReadConfigValues called");
			Config.Reload();
		}
		catch
		{
			Culinary_HorizonsLogger.LogError($"There was an issue loading your {ConfigFileName}");
			Culinary_HorizonsLogger.LogError("Please check your config entries for spelling and format!");
		}
	}

	/// <summary>
	/// Callback given to ConfigVersionManager.Initialize; it only logs an info line here.
	/// </summary>
	private void ApplyAllConfigValuesAfterReset()
	{
		Culinary_HorizonsLogger.LogInfo("[ConfigVersionManager] Config reset applied.");
	}

	/// <summary>
	/// Binds an entry and registers it with ConfigSync in one step. The description gets a suffix
	/// showing whether it syncs, so "If on, ..." becomes "If on, ... [Synced with Server]".
	/// SynchronizedConfig then decides whether the server's value overrides the local one.
	/// </summary>
	private ConfigEntry<T> config<T>(string group, string name, T value, ConfigDescription description, bool synchronizedSetting = true)
	{
		ConfigDescription extendedDescription = new(
			description.Description + (synchronizedSetting ? " [Synced with Server]" : " [Not Synced with Server]"),
			description.AcceptableValues, description.Tags);
		ConfigEntry<T> configEntry = Config.Bind(group, name, value, extendedDescription);
		SyncedConfigEntry<T> syncedConfigEntry = ConfigSync.AddConfigEntry(configEntry);
		syncedConfigEntry.SynchronizedConfig = synchronizedSetting;
		return configEntry;
	}

	/// <summary>
	/// String overload that wraps the description in a ConfigDescription with no acceptable values
	/// or tags, then delegates to the overload above.
	/// </summary>
	private ConfigEntry<T> config<T>(string group, string name, T value, string description, bool synchronizedSetting = true)
	{
		return config(group, name, value, new ConfigDescription(description), synchronizedSetting);
	}

	private class ConfigurationManagerAttributes
	{
		[UsedImplicitly] public int? Order;
		[UsedImplicitly] public bool? Browsable;
		[UsedImplicitly] public string? Category;
		[UsedImplicitly] public Action<ConfigEntryBase>? CustomDrawer;
	}
	
	/// <summary>
	/// Postfix on ZNetScene.Awake that adds a vanilla-station recipe for the Feaster tray. The work
	/// runs in a coroutine because ObjectDB may not exist yet when the scene wakes.
	/// </summary>
	[HarmonyPatch(typeof(ZNetScene), "Awake")]
	public static class FeasterRecipePatch
	{
		private const string RecipeName = "Recipe_Feaster_CulinaryHorizons";

		[HarmonyPostfix]
		public static void Postfix(ZNetScene __instance)
		{
			// The coroutine runs on the ZNetScene instance, so it stops if that scene object is
			// destroyed before it finishes.
			__instance.StartCoroutine(WaitAndAddRecipe(__instance));
		}

		private static System.Collections.IEnumerator WaitAndAddRecipe(ZNetScene zNetScene)
		{
			// Waits one frame per attempt for at most 300 frames. The attempts count is reported
			// in the success log, and it is 0 when ObjectDB was already present.
			int attempts = 0;
			while (ObjectDB.instance == null && attempts < 300)
			{
				attempts++;
				yield return null;
			}

			if (ObjectDB.instance == null)
			{
				Culinary_HorizonsPlugin.Culinary_HorizonsLogger.LogWarning("[FeasterRecipe] ObjectDB never became ready — giving up.");
				yield break;
			}

			// The recipe name is the duplicate check. If ZNetScene.Awake runs again while the
			// recipe is already in the ObjectDB list, the coroutine exits without adding a second
			// copy.
			if (ObjectDB.instance.m_recipes.Any(r => r.name == RecipeName)) yield break;

			GameObject servingTray = ObjectDB.instance.GetItemPrefab("Feaster");
			// The workbench is a piece, so it is looked up in ZNetScene's prefab table, while the
			// tray and materials come from ObjectDB's item prefabs.
			GameObject workbench   = zNetScene.GetPrefab("piece_workbench");
			GameObject finewood    = ObjectDB.instance.GetItemPrefab("FineWood");
			GameObject bronze      = ObjectDB.instance.GetItemPrefab("Bronze");

			// If any prefab is missing, no recipe is created. The warning lists true or false for
			// each of the four lookups so the missing one can be identified.
			if (servingTray == null || workbench == null || finewood == null || bronze == null)
			{
				Culinary_HorizonsPlugin.Culinary_HorizonsLogger.LogWarning($"[FeasterRecipe] Missing prefab(s) — Feaster:{servingTray != null} Workbench:{workbench != null} Finewood:{finewood != null} Bronze:{bronze != null}");
				yield break;
			}

			Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
			recipe.name                = RecipeName;
			recipe.m_item              = servingTray.GetComponent<ItemDrop>();
			recipe.m_amount            = 1;
			recipe.m_enabled           = true;
			recipe.m_craftingStation   = workbench.GetComponent<CraftingStation>();
			// The recipe costs 15 fine wood and 5 bronze at the workbench and yields one tray.
			// Fields not set here keep the Recipe defaults from CreateInstance.
			recipe.m_resources         = new Piece.Requirement[]
			{
				new Piece.Requirement { m_resItem = finewood.GetComponent<ItemDrop>(), m_amount = 15 },
				new Piece.Requirement { m_resItem = bronze.GetComponent<ItemDrop>(),   m_amount = 5  }
			};

			ObjectDB.instance.m_recipes.Add(recipe);

			Culinary_HorizonsPlugin.Culinary_HorizonsLogger.LogInfo($"[FeasterRecipe] Recipe added successfully after {attempts} frame(s) wait. Total recipes now: {ObjectDB.instance.m_recipes.Count}");
		}
	}
	
	// ─────────────────────────────────────────────
	// Custom Feaster Tab Text Size When Selected
	// ─────────────────────────────────────────────

	[HarmonyPatch(typeof(Hud), "UpdatePieceList")]
	[HarmonyPatch(typeof(Hud), "OnLeftClickCategory")]
	public static class PieceCategoryTabTextFix
	{
		/// <summary>
		/// Labels are matched by ordinal, case-sensitive substring, so "Forgotten Recipes" matches
		/// through either word and "Enhanced Foods" matches in full. "Banquets" and "Culinary
		/// Horizons" are not in the list and are never resized.
		/// </summary>
		private static readonly string[] longCategories = new[] { "Forgotten", "Recipes", "Enhanced Foods" };
		/// <summary>
		/// -1 marks that no font size has been captured yet. Once set, the one value is shared by
		/// every matching tab and is never recaptured.
		/// </summary>
		private static float _originalFontSize = -1f;

		[HarmonyPostfix]
		public static void Postfix(Hud __instance)
		{
			Player player = Player.m_localPlayer;
			if (player == null) return;

			ItemDrop.ItemData rightItem = player.GetRightItem();
			// Only an item whose drop prefab is named "Feaster" in the right hand counts. A null
			// item or prefab gives false, which restores the normal label style.
			bool isFeaster = rightItem?.m_dropPrefab?.name == "Feaster";

			// The decision is made now, but it is applied later by a coroutine on the Hud
			// instance.
			__instance.StartCoroutine(ApplyFixNextFrame(__instance, isFeaster));
		}

		private static System.Collections.IEnumerator ApplyFixNextFrame(Hud hud, bool isFeaster)
		{
			// Waits two frames so the label changes are made after the patched call's frame and
			// the frame after it, rather than inside them.
			yield return null;
			yield return null;
			ApplyFix(hud, isFeaster);
		}

		/// <summary>
		/// Public and static so it can also be called directly with a chosen mode. It does nothing
		/// when the Hud or its tab list is null.
		/// </summary>
		public static void ApplyFix(Hud hud, bool isFeaster)
		{
			if (hud == null || hud.m_pieceCategoryTabs == null) return;

			foreach (GameObject tabObject in hud.m_pieceCategoryTabs)
			{
				if (tabObject == null) continue;
				// Passing true also collects text on inactive children, so tabs that are currently
				// hidden are resized too.
				TextMeshProUGUI[] texts = tabObject.GetComponentsInChildren<TextMeshProUGUI>(true);
				foreach (TextMeshProUGUI tmp in texts)
				{
					if (!longCategories.Any(c => tmp.text.Contains(c))) continue;

					if (isFeaster)
					{
						// Captures the first positive font size seen on a matching label as the
						// original. A label reporting 0 is not captured.
						if (_originalFontSize < 0f && tmp.fontSize > 0f)
							_originalFontSize = tmp.fontSize;
						tmp.enableAutoSizing = true;
						tmp.fontSizeMin      = 8f;
						// Auto-sizing shrinks a long label down to 8 at most. For example, a
						// captured size of 20 gives a range of 8 to 20; if nothing was captured,
						// the upper bound falls back to 16.
						tmp.fontSizeMax      = _originalFontSize > 0f ? _originalFontSize : 16f;
						tmp.overflowMode     = TextOverflowModes.Overflow;
					}
					else
					{
						// Without the tool, auto-sizing is turned off and the captured size is
						// restored. Long labels are cut with an ellipsis again.
						tmp.enableAutoSizing = false;
						if (_originalFontSize > 0f) tmp.fontSize = _originalFontSize;
						tmp.overflowMode = TextOverflowModes.Ellipsis;
					}
				}
			}
		}
	}

	/// <summary>
	/// Postfix on Player.InPlaceMode() — returns false when Suppress is true
	/// so the entire tick sees InPlaceMode = false for the duration of
	/// UpdateHover and Interact instead of permanently overriding the field.
	/// </summary>
	[HarmonyPatch(typeof(Player), "InPlaceMode")]
	public static class Player_InPlaceMode_Patch
	{
		[HarmonyPostfix]
		public static void Postfix(ref bool __result)
		{
			// Only overrides the result while the flag is set. Every other InPlaceMode call
			// returns the game's own value unchanged.
			if (BuildModeInteractOverride.Suppress)
				__result = false;
		}
	}

	[HarmonyPatch(typeof(Player), "UpdateHover")]
	public static class Player_UpdateHover_Patch
	{
		/// <summary>
		/// Sets the flag before UpdateHover runs, so every InPlaceMode call made during hover
		/// detection reports false. The postfix clears it afterwards.
		/// </summary>
		[HarmonyPrefix]
		public static void Prefix() => BuildModeInteractOverride.Suppress = true;

		[HarmonyPostfix]
		public static void Postfix() => BuildModeInteractOverride.Suppress = false;
	}

	[HarmonyPatch(typeof(Player), "Interact")]
	public static class Player_Interact_Patch
	{
		/// <summary>
		/// The same bracketing around Interact, so interaction checks inside it also see
		/// InPlaceMode as false.
		/// </summary>
		[HarmonyPrefix]
		public static void Prefix() => BuildModeInteractOverride.Suppress = true;

		[HarmonyPostfix]
		public static void Postfix() => BuildModeInteractOverride.Suppress = false;
	}


	/// <summary>
	/// Flag shared by the three Player patches above. It is a plain static field, so the bracketing
	/// depends on these calls running one at a time on the main thread.
	/// </summary>
	internal static class BuildModeInteractOverride
	{
		public static bool Suppress = false;
	}

	/// <summary>
	/// Shifts the piece health bar (m_pieceHealthRoot) upward by a fixed offset
	/// in the Hud UI without touching any NetView health values.
	/// </summary>
	[HarmonyPatch(typeof(Hud), "Update")]
	public static class Hud_PieceHealthBarOffset_Patch
	{
		/// <summary>
		/// Upward shift in anchored-position units applied to the health bar root.
		/// </summary>
		private const float YOffset = 20f;
		private static bool _captured = false;
		private static Vector2 _originalPos;

		[HarmonyPostfix]
		public static void Postfix(Hud __instance)
		{
			if (__instance.m_pieceHealthRoot == null) return;

			// Capture the designer-set position once so our offset is always
			// relative to the original layout, not a previously patched position.
			if (!_captured)
			{
				_originalPos = __instance.m_pieceHealthRoot.anchoredPosition;
				_captured    = true;
			}

			// While the bar is hidden its position is left alone. The offset is only applied on
			// frames where it is active.
			if (!__instance.m_pieceHealthRoot.gameObject.activeSelf) return;

			// Assigning the original plus the offset, rather than adding to the current value,
			// keeps the shift at exactly 20 every frame. For example, an original of (0, -50)
			// always becomes (0, -30).
			__instance.m_pieceHealthRoot.anchoredPosition = _originalPos + new Vector2(0f, YOffset);
		}
	}


	// ─────────────────────────────────────────────
	// Food Set Info In Tooltip
	// Adds "Food Combo: [set name] [x/y]" line to item tooltips
	// ─────────────────────────────────────────────

	[HarmonyPatch(typeof(ItemDrop.ItemData), "GetTooltip",
		new[] { typeof(ItemDrop.ItemData), typeof(int), typeof(bool), typeof(float), typeof(int), typeof(bool) })]
	public static class ItemData_GetTooltip_FoodSetInfo_Patch
	{
		// __0 is the ItemData argument. The postfix exits early when the item has no drop prefab
		// name or when no food sets are defined.
		private static void Postfix(ItemDrop.ItemData __0, ref string __result)
		{
			string prefabName = __0?.m_dropPrefab?.name;
			if (string.IsNullOrEmpty(prefabName) || FoodSetManager.Sets.Count == 0) return;

			// Build set of eaten names once, not per-item
			HashSet<string> eatenNames = Player.m_localPlayer != null
				? new HashSet<string>(Player.m_localPlayer.GetFoods().Select(f => f.m_name), StringComparer.OrdinalIgnoreCase)
				: new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			foreach (FoodSetDefinition def in FoodSetManager.Sets)
			{
				// Only sets that list this item's prefab add a section. An item that belongs to
				// two sets gets two combo sections, one after the other.
				if (!def.FoodNames.Contains(prefabName)) continue;

				// Counts how many of the set's foods are currently active on the local player. For
				// example, a four-food set with two eaten shows (2/4).
				int eaten = def.FoodNames.Count(eatenNames.Contains);

				// Build name list — default colour if eaten, grey if not
				string foodList = string.Join("\n", def.FoodNames.Select(n =>
				{
					string displayName = GetDisplayName(n);
					// Foods already eaten keep the default text colour, while the rest are wrapped
					// in a grey colour tag. The check uses the same case-insensitive name set as
					// the count.
					return eatenNames.Contains(n)
						? displayName
						: $"<color=#999999>{displayName}</color>";
				}));

				__result += $"\n\n<color=orange>Food Combo: {def.SetName} ({eaten}/{def.FoodNames.Count}):</color>\n{foodList}";

				if (def.Effect != null)
				{
					// The effect's own tooltip text is appended only when the set has an effect
					// and that text is non-empty.
					string effectInfo = def.Effect.GetTooltipString();
					if (!string.IsNullOrEmpty(effectInfo))
					{
						__result += $"\n\n{effectInfo}";
					}
				}
			}
		}

		// Resolves a prefab name to its localized item name through ObjectDB. If ObjectDB, the
		// prefab, its ItemDrop or the shared name is missing, it returns the prefab name
		// unchanged.
		private static string GetDisplayName(string prefabName)
		{
			GameObject prefab = ObjectDB.instance?.GetItemPrefab(prefabName);
			ItemDrop drop = prefab?.GetComponent<ItemDrop>();
			string n = drop?.m_itemData?.m_shared?.m_name;
			if (n != null)
			{
				// Let Valheim's own localization handle it - supports all languages automatically
				return Localization.instance.Localize(n);
			}
			else
			{
				// Otherwise fallback to prefab name
				return prefabName;
			}
		}
	}

    // ─────────────────────────────────────────────
    // Food Set Continuous Regen Registry
    // ─────────────────────────────────────────────

    public class ContinuousRegenDefinition
    {
        /// <summary>
        /// Per-second rates. The SE_Stats patch multiplies them by each update's delta time.
        /// </summary>
        public float HealthPerSecond;
        public float StaminaPerSecond;
        public float EitrPerSecond;
    }

    /// <summary>
    /// Registry that maps effect names to their per-second regeneration values.
    /// Any custom SE_Stats effect registered here will automatically receive
    /// health/stamina/eitr regen each tick while it is active on the player.
    /// </summary>
    public static class ContinuousRegenManager
    {
        /// <summary>
        /// Keys are status effect names compared case-insensitively, so names differing only in
        /// case share one entry.
        /// </summary>
        private static readonly Dictionary<string, ContinuousRegenDefinition> _effects =
            new(StringComparer.OrdinalIgnoreCase);

        public static void Register(string effectName, float healthPerSecond = 0f, float staminaPerSecond = 0f, float eitrPerSecond = 0f)
        {
            // The indexer overwrites an existing entry, so registering the same effect name twice
            // keeps only the last rates.
            _effects[effectName] = new ContinuousRegenDefinition
            {
                HealthPerSecond  = healthPerSecond,
                StaminaPerSecond = staminaPerSecond,
                EitrPerSecond    = eitrPerSecond,
            };
        }

        /// <summary>
        /// Lookup used on every SE_Stats update; it returns false for any effect that was never
        /// registered.
        /// </summary>
        public static bool TryGet(string effectName, out ContinuousRegenDefinition def)
            => _effects.TryGetValue(effectName, out def);
    }

    [HarmonyPatch(typeof(SE_Stats), "UpdateStatusEffect")]
    public static class SE_Stats_UpdateStatusEffect_ContinuousRegen_Patch
    {
        /// <summary>
        /// __0 is the update's delta time in seconds. The effect is matched by its object name
        /// against the registry, and nothing happens for unregistered effects or when the effect
        /// has no character.
        /// </summary>
        private static void Postfix(SE_Stats __instance, float __0)
        {
            string effectName = __instance.name;
            if (!ContinuousRegenManager.TryGet(effectName, out ContinuousRegenDefinition def))
                return;

            Character character = __instance.m_character;
            if (character == null) return;

            if (def.HealthPerSecond != 0f)
            {
                // Health is set directly and capped at max health; only the upper bound is applied
                // here. For example, at 10 per second with a 0.02 second delta, 95 out of 100
                // becomes 95.2.
                float newHp = Mathf.Min(
                    character.GetHealth() + def.HealthPerSecond * __0,
                    character.GetMaxHealth());
                character.SetHealth(newHp);
            }

            // A rate of zero skips the call entirely. Nonzero stamina and eitr amounts go to the
            // character's own AddStamina and AddEitr methods, scaled by delta time.
            if (def.StaminaPerSecond != 0f)
                character.AddStamina(def.StaminaPerSecond * __0);

            if (def.EitrPerSecond != 0f)
                character.AddEitr(def.EitrPerSecond * __0);
        }
    }
}
