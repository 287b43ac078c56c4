/*
 * Adds configurable extra health, stamina, eitr, attack speed and wet immunity to equipped items
 * and food-combo status effects through Harmony patches. Every feature reads the static
 * ExtraStatsConfig list through two lookup helpers: one matches equipped item drop prefab names,
 * the other matches active status effect names, and each sums all matching entries into out
 * values. Those sums are added to the player's food totals, rendered into item and status effect
 * tooltips, turned into a per-swing animation and attack-update multiplier, and used to block the
 * Wet status. Attack speed keeps per-humanoid state in a weak table. StartAttack sets that state;
 * the fixed update, freeze-frame and UpdateAttack patches read it; Attack.Stop, stagger and death
 * reset it to 1x.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using System.Reflection;
using System.Text;
using System.Runtime.CompilerServices;

// ====================================================================================================
//  ExtraStats.cs - Culinary Horizons – optional extra stats & special effects for food/drink
// ====================================================================================================

public static class ExtraStats
{
    // ------------------------------------------------------
    // Debug flag (global + optional per-category switches)
    // ------------------------------------------------------
    public static bool DEBUG = false;

    // Dev-only logging for ExtraStats: everything is compiled out unless DevLog.Enabled is set.
    // (You can still flip coarser toggles via these constants if you ever need to.)
    private static class DevLog
    {
        // Master switch – replaces individual per-category flags.
        public const bool Enabled = false;

        // Per-category toggles (all follow the main Enabled flag).
        public const bool AttackSpeed = false;
        /// <summary>
        /// Each category helper below checks both Enabled and its own constant, so a category logs
        /// only when both are true.
        /// </summary>
        public const bool WetImmune = false;
        public const bool Tooltips = false;
        public const bool FoodStats = false;
    }

    // ------------------------------------------------------
    // Enums & config entries (configured in code only)
    // ------------------------------------------------------
    public enum ExtraStatType
    {
        /// <summary>
        /// Health, Stamina and Eitr are flat point bonuses. AttackSpeed is a percent, turned into a
        /// multiplier of 1 + percent/100. For WetImmune the entry's Value is ignored; a match alone
        /// sets the flag.
        /// </summary>
        Health,
        Stamina,
        Eitr,
        AttackSpeed,
        WetImmune
    }

    /// <summary>
    /// Selects which lookup sees an entry. ItemDrop entries are compared against equipped items'
    /// drop prefab names. StatusEffect entries are compared against active status effect names
    /// after Utils.GetPrefabName.
    /// </summary>
    public enum ExtraSourceType
    {
        ItemDrop,
        StatusEffect
    }

    /// <summary>
    /// One configured bonus. Several entries with the same prefab name and stat are allowed; the
    /// lookups add their values together.
    /// </summary>
    public class ExtraStatEntry
    {
        public string PrefabName;
        public ExtraStatType StatType;
        public float Value; // used for actual effect
        /// <summary>
        /// Only the AttackSpeed branch of the lookups reads this, so it changes the tooltip percent
        /// but never the real swing multiplier.
        /// </summary>
        public float? DisplayValue; // optional display override (tooltip only)
        public ExtraSourceType SourceType;

        /// <summary>
        /// Leaves DisplayValue null, so for AttackSpeed the tooltip falls back to showing Value.
        /// </summary>
        public ExtraStatEntry(string prefab, ExtraStatType stat, float value, ExtraSourceType source)
        {
            PrefabName = prefab;
            StatType   = stat;
            Value      = value;
            DisplayValue = null;
            SourceType = source;
        }

        public ExtraStatEntry(string prefab, ExtraStatType stat, float value, float? displayValue, ExtraSourceType source)
        {
            PrefabName   = prefab;
            StatType     = stat;
            Value        = value;
            DisplayValue = displayValue;
            SourceType   = source;
        }
    }

    // Example entries (customize as needed)
    public static readonly List<ExtraStatEntry> ExtraStatsConfig = new List<ExtraStatEntry>
    {
        new ExtraStatEntry("foodcombo_blackforest_sweetenedsensation", ExtraStatType.Stamina, 15f, ExtraSourceType.StatusEffect),
        new ExtraStatEntry("foodcombo_mountains_huntersscore", ExtraStatType.Health, 25f, ExtraSourceType.StatusEffect)
    };

    // ------------------------------------------------------
    // Logging helpers
    // ------------------------------------------------------
    private static void LogInfo(string msg) { if (DevLog.Enabled) Debug.Log($"[CulinaryHorizons ExtraStats] {msg}"); }
    /// <summary>
    /// Gated the same way as LogInfo, so exceptions caught by the patches are silent unless
    /// DevLog.Enabled is true.
    /// </summary>
    private static void LogError(string msg) { if (DevLog.Enabled) Debug.LogError($"[CulinaryHorizons ExtraStats] {msg}"); }

    // Per-category debug helpers – all gated behind DevLog.Enabled
    private static void DLogAttackSpeed(string msg) { if (DevLog.Enabled && DevLog.AttackSpeed) LogInfo("[AttackSpeed] " + msg); }
    private static void DLogWet(string msg) { if (DevLog.Enabled && DevLog.WetImmune) LogInfo("[WetImmune] " + msg); }
    private static void DLogTooltip(string msg) { if (DevLog.Enabled && DevLog.Tooltips) LogInfo("[Tooltip] " + msg); }
    /// <summary>
    /// Used by the food total patch to trace every matched bonus and the final sum it applies.
    /// </summary>
    private static void DLogFood(string msg) { if (DevLog.Enabled && DevLog.FoodStats) LogInfo("[FoodStats] " + msg); }

    // ------------------------------------------------------
    // Shared helpers
    // ------------------------------------------------------
    static void GetItemDropBonusesForPrefab(
        string prefabName,
        out float extraHp,
        out float extraStamina,
        out float extraEitr,
        out float extraAttackSpeedPercent,      // Actual attack speed effect (for AttackSpeed)
        out float displayAttackSpeedPercent,    // What the tooltip should show (for AttackSpeed)
        out bool wetImmune)
    {
        // All outputs start at zero or false, so a null name, an empty name or a name with no
        // match reports no bonus rather than leftover values.
        extraHp                   = 0f;
        extraStamina              = 0f;
        extraEitr                 = 0f;
        extraAttackSpeedPercent   = 0f;
        displayAttackSpeedPercent = 0f;
        wetImmune                 = false;

        // Returns before the scan. Callers then see only the zeroed outputs, which their non-zero
        // checks treat as no match.
        if (string.IsNullOrEmpty(prefabName)) return;

        // Linear scan of the whole list with no early exit. For example, two ItemDrop entries for
        // the same prefab with Health 10 and Health 5 yield extraHp = 15.
        for (int i = 0; i < ExtraStatsConfig.Count; i++)
        {
            var entry = ExtraStatsConfig[i];
            if (entry.SourceType != ExtraSourceType.ItemDrop) continue;
            // Case-insensitive ordinal match, so "FoodX" and "foodx" refer to the same entry.
            if (!string.Equals(prefabName, entry.PrefabName, StringComparison.OrdinalIgnoreCase)) continue;

            switch (entry.StatType)
            {
                case ExtraStatType.Health:
                    extraHp += entry.Value;
                    break;
                case ExtraStatType.Stamina:
                    extraStamina += entry.Value;
                    break;
                case ExtraStatType.Eitr:
                    extraEitr += entry.Value;
                    break;
                case ExtraStatType.AttackSpeed:
                    extraAttackSpeedPercent   += entry.Value;
                    // For an entry with Value 10 and DisplayValue 20, the swing speeds up by 10%
                    // while the tooltip shows +20%. With no DisplayValue, both read 10.
                    displayAttackSpeedPercent += entry.DisplayValue.HasValue ? entry.DisplayValue.Value : entry.Value;
                    break;
                case ExtraStatType.WetImmune:
                    // A flag rather than a sum, so any number of matching WetImmune entries still
                    // just give true.
                    wetImmune = true;
                    break;
            }
        }
    }

    // Overload for call sites that don't care about display values
    static void GetItemDropBonusesForPrefab(
        string prefabName,
        out float extraHp,
        out float extraStamina,
        out float extraEitr,
        out float extraAttackSpeedPercent,
        out bool wetImmune)
    {
        // The discard (out _) drops the display percent. Callers get the real attack speed percent
        // in its place.
        GetItemDropBonusesForPrefab(prefabName, out extraHp, out extraStamina, out extraEitr, out extraAttackSpeedPercent, out _, out wetImmune);
    }

    /// <summary>
    /// Same summing rules as the ItemDrop lookup, but it only considers StatusEffect entries and
    /// compares them against the normalized name.
    /// </summary>
    static void GetStatusEffectBonuses(
        string seRawName,
        out float extraHp,
        out float extraStamina,
        out float extraEitr,
        out float extraAttackSpeedPercent,      // Actual attack speed effect
        out float displayAttackSpeedPercent,    // What the tooltip should show
        out bool wetImmune)
    {
        extraHp                   = 0f;
        extraStamina              = 0f;
        extraEitr                 = 0f;
        extraAttackSpeedPercent   = 0f;
        displayAttackSpeedPercent = 0f;
        wetImmune                 = false;

        if (string.IsNullOrEmpty(seRawName)) return;

        // The raw name is passed through Utils.GetPrefabName before comparison, so config entries
        // must match its result rather than the raw status effect name.
        string cleanName = Utils.GetPrefabName(seRawName);

        for (int i = 0; i < ExtraStatsConfig.Count; i++)
        {
            var entry = ExtraStatsConfig[i];
            if (entry.SourceType != ExtraSourceType.StatusEffect) continue;
            if (!string.Equals(cleanName, entry.PrefabName, StringComparison.OrdinalIgnoreCase)) continue;

            switch (entry.StatType)
            {
                case ExtraStatType.Health:
                    extraHp += entry.Value;
                    break;
                case ExtraStatType.Stamina:
                    extraStamina += entry.Value;
                    break;
                case ExtraStatType.Eitr:
                    extraEitr += entry.Value;
                    break;
                case ExtraStatType.AttackSpeed:
                    extraAttackSpeedPercent   += entry.Value;
                    displayAttackSpeedPercent += entry.DisplayValue.HasValue ? entry.DisplayValue.Value : entry.Value;
                    break;
                case ExtraStatType.WetImmune:
                    wetImmune = true;
                    break;
            }
        }
    }

    // Overload for call sites that don't care about display values
    static void GetStatusEffectBonuses(
        string seRawName,
        out float extraHp,
        out float extraStamina,
        out float extraEitr,
        out float extraAttackSpeedPercent,
        out bool wetImmune)
    {
        // Used where only real effect values matter: food totals, attack speed and wet immunity.
        GetStatusEffectBonuses(seRawName, out extraHp, out extraStamina, out extraEitr, out extraAttackSpeedPercent, out _, out wetImmune);
    }

    /// <summary>
    /// Produces newline-prefixed coloured lines, one per non-zero stat, in a fixed order: health,
    /// stamina, eitr, attack speed, then wet immunity. Callers insert or append the result.
    /// </summary>
    static string BuildExtraStatsTooltipBlock(float extraHp, float extraStamina, float extraEitr, float displayAttackSpeedPercent, bool wetImmune)
    {
        // An empty string here is the signal callers test with IsNullOrEmpty to skip editing the
        // tooltip.
        if (extraHp == 0f && extraStamina == 0f && extraEitr == 0f && displayAttackSpeedPercent == 0f && !wetImmune) return string.Empty;

        var sb = new StringBuilder();

        // These are localization tokens. When Localization.instance is null they appear in the
        // tooltip unchanged.
        string labelHealth      = "$health_CH";
        string labelStamina     = "$stamina_CH";
        string labelEitr        = "$eitr_CH";
        string labelAttackSpeed = "$attackspeed_CH";
        string labelImmune      = "$immune_CH";
        string labelWet         = "$wet_CH";

        if (Localization.instance != null)
        {
            labelHealth      = Localization.instance.Localize(labelHealth);
            labelStamina     = Localization.instance.Localize(labelStamina);
            labelEitr        = Localization.instance.Localize(labelEitr);
            labelAttackSpeed = Localization.instance.Localize(labelAttackSpeed);
            labelImmune      = Localization.instance.Localize(labelImmune);
            labelWet         = Localization.instance.Localize(labelWet);
        }

        if (extraHp != 0f)
        {
            // Only non-negative values get an explicit "+"; negative values keep the minus sign
            // from formatting. F0 rounds to whole points, so 25.4 shows as "+25".
            string sign = extraHp >= 0f ? "+" : "";
            sb.Append($"\n{labelHealth}: <color=#f27979>{sign}{extraHp:F0}</color>");
        }

        if (extraStamina != 0f)
        {
            string sign = extraStamina >= 0f ? "+" : "";
            sb.Append($"\n{labelStamina}: <color=#ffff80>{sign}{extraStamina:F0}</color>");
        }

        if (extraEitr != 0f)
        {
            string sign = extraEitr >= 0f ? "+" : "";
            sb.Append($"\n{labelEitr}: <color=#8686ee>{sign}{extraEitr:F0}</color>");
        }

        // Gated on the raw float, but the sign is chosen from the rounded int. A display value of
        // 14.6 renders as "+15%".
        if (displayAttackSpeedPercent != 0f)
        {
            int pct = Mathf.RoundToInt(displayAttackSpeedPercent);
            string sign = pct >= 0 ? "+" : "";
            sb.Append($"\n{labelAttackSpeed}: <color=orange>{sign}{pct}%</color>");
        }

        if (wetImmune)
        {
            // Both the label and the value are localized tokens; the entry's numeric Value never
            // appears.
            sb.Append($"\n{labelImmune}: <color=orange>{labelWet}</color>");
        }

        return sb.ToString();
    }

    // ------------------------------------------------------
    // Player.GetTotalFoodValue hook to include extra stats in food bar
    // ------------------------------------------------------
    [HarmonyPatch(typeof(Player), "GetTotalFoodValue")]
    public static class Player_GetTotalFoodValue_ExtraStatsPatch
    {
        /// <summary>
        /// Postfix on the player's food total. It adds item and status effect bonuses to the hp,
        /// stamina and eitr values that GetTotalFoodValue hands back through its ref parameters.
        /// </summary>
        static void Postfix(
            Player __instance,
            ref float hp,
            ref float stamina,
            ref float eitr)
        {
            // A null instance leaves the totals exactly as the original method produced them.
            if (__instance == null) return;

            float extraHp      = 0f;
            float extraStamina = 0f;
            float extraEitr    = 0f;

            // If an exception is thrown partway through, the sums already collected are still
            // applied after the catch.
            try
            {
                // 1) ItemDrop bonuses from equipped food
                Inventory inv = __instance.GetInventory();
                if (inv != null)
                {
                    // Every equipped item is checked, not only food. Any item whose drop prefab
                    // matches an ItemDrop entry contributes.
                    var equipped = inv.GetEquippedItems();
                    foreach (var item in equipped)
                    {
                        if (item == null || item.m_dropPrefab == null) continue;

                        // The Unity object name of the drop prefab is used directly as the lookup
                        // key, without Utils.GetPrefabName.
                        string prefab = item.m_dropPrefab.name; // clean prefab name like "foodmushroom_fried"

                        GetItemDropBonusesForPrefab(
                            prefab,
                            out float itemHp,
                            out float st,
                            out float ei,
                            out _,
                            out _);

                        // Only non-zero matches are added and logged. Attack speed and wet
                        // immunity are discarded here because they do not affect the food bar.
                        if (itemHp != 0f || st != 0f || ei != 0f)
                        {
                            extraHp      += itemHp;
                            extraStamina += st;
                            extraEitr    += ei;

                            DLogFood($"ItemDrop matched for food stats: {prefab} → +HP {itemHp}, +Stamina {st}, +Eitr {ei}");
                        }
                    }
                }

                // 2) StatusEffect-based food extras (e.g. food combo status effects)
                var seman = __instance.m_seman;
                if (seman != null && seman.m_statusEffects != null)
                {
                    // All active status effects are checked. The status effect lookup normalizes
                    // each name before matching.
                    var list = seman.m_statusEffects;
                    foreach (var se in list)
                    {
                        if (se == null) continue;

                        string seRaw = se.name; // e.g. "foodcombo_blackforest_sweetenedsensation"

                        GetStatusEffectBonuses(
                            seRaw,
                            out float seHp,
                            out float st,
                            out float ei,
                            out _,
                            out _);

                        if (seHp != 0f || st != 0f || ei != 0f)
                        {
                            extraHp      += seHp;
                            extraStamina += st;
                            extraEitr    += ei;

                            string cleanName = Utils.GetPrefabName(seRaw);
                            DLogFood($"StatusEffect matched for food stats: {seRaw} (clean={cleanName}) → +HP {seHp}, +Stamina {st}, +Eitr {ei}");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogError("Exception in ExtraStats Player.GetTotalFoodValue Postfix: " + e);
            }

            // Apply to the outgoing values that drive the food bar
            if (extraHp != 0f || extraStamina != 0f || extraEitr != 0f)
            {
                DLogFood($"Total food bonuses applied to player: +HP {extraHp}, +Stamina {extraStamina}, +Eitr {extraEitr}");

                // Adds to the outgoing values rather than replacing them. For example, base hp 60
                // plus a matching Health 25 entry returns 85.
                hp      += extraHp;
                stamina += extraStamina;
                eitr    += extraEitr;
            }
        }
    }

    // ------------------------------------------------------
    // ItemData.GetTooltip hook to add extra stats to item tooltips
    // ------------------------------------------------------
    [HarmonyPatch]
    public static class ItemData_StaticGetTooltip_ExtraStatsPatch
    {
        /// <summary>
        /// Selects the six-parameter GetTooltip overload by its exact signature, so Harmony patches
        /// that overload and no other.
        /// </summary>
        static MethodBase TargetMethod()
        {
            return AccessTools.Method(
                typeof(ItemDrop.ItemData),
                "GetTooltip",
                new Type[] {
                    typeof(ItemDrop.ItemData),
                    typeof(int),
                    typeof(bool),
                    typeof(float),
                    typeof(int),
                    typeof(bool)
                }
            );
        }

        /// <summary>
        /// Rewrites the finished tooltip string. When a matching ItemDrop entry exists, the extra
        /// stat block is inserted before the first special section found, or appended at the end.
        /// </summary>
        static void Postfix(ItemDrop.ItemData item, int qualityLevel, bool crafting, float worldLevel, int stackOverride, bool appending, ref string __result)
        {
            try
            {
                // Items without a drop prefab have no name to look up, so their tooltip stays
                // unchanged.
                if (item == null || item.m_dropPrefab == null) return;

                string prefab = item.m_dropPrefab.name;

                DLogTooltip(
                    $"Static GetTooltip Postfix called for {prefab}, " +
                    $"q={qualityLevel}, crafting={crafting}, worldLevel={worldLevel}, " +
                    $"stackOverride={stackOverride}, appending={appending}");

                GetItemDropBonusesForPrefab(
                    prefab,
                    out float extraHp,
                    out float extraStamina,
                    out float extraEitr,
                    out _,
                    out float displayAttSpeed,
                    out bool wetImmune);

                // Early exit on no match. BuildExtraStatsTooltipBlock also returns empty for this
                // case, which the check below catches.
                if (extraHp == 0f && extraStamina == 0f && extraEitr == 0f && displayAttSpeed == 0f && !wetImmune)
                {
                    return;
                }

                string extraBlock = BuildExtraStatsTooltipBlock(extraHp, extraStamina, extraEitr, displayAttSpeed, wetImmune);
                if (string.IsNullOrEmpty(extraBlock)) return;

                // The skill level stays 0 when there is no local player. It is passed to the
                // sub-tooltip builders below so their output can be searched for inside __result.
                float skillLevel = 0f;
                if (Player.m_localPlayer != null)
                {
                    skillLevel = Player.m_localPlayer.GetSkillLevel(item.m_shared.m_skillType);
                }

                // Try to find the StatusEffect tooltip (the "special" section for SE items)
                string statusTooltip = item.GetStatusEffectTooltip(qualityLevel, skillLevel);
                string chainTooltip = item.GetChainTooltip(qualityLevel, skillLevel);
                string setTooltip = item.GetSetStatusEffectTooltip(qualityLevel, skillLevel);

                // -1 means no anchor found yet. Each fallback below runs only while insertIndex is
                // still negative, so the first anchor found wins.
                int insertIndex = -1;

                // The status effect tooltip is the first anchor tried; the block goes just before
                // that text.
                if (!string.IsNullOrEmpty(statusTooltip))
                {
                    int idx = __result.IndexOf(statusTooltip, StringComparison.Ordinal);
                    if (idx >= 0)
                    {
                        int start = idx;
                        // Steps back over a preceding blank line so the block lands before the
                        // separator. For example, "...\n\nSE text" with idx 10 gives start 8, and
                        // the result reads "...<block>\n\nSE text".
                        if (start - 2 >= 0 && __result.Substring(start - 2, 2) == "\n\n")
                            start -= 2;

                        insertIndex = start;
                    }
                }

                // Second anchor: the chain tooltip, with the same blank-line adjustment.
                if (insertIndex < 0 && !string.IsNullOrEmpty(chainTooltip))
                {
                    int idx = __result.IndexOf(chainTooltip, StringComparison.Ordinal);
                    if (idx >= 0)
                    {
                        int start = idx;
                        if (start - 2 >= 0 && __result.Substring(start - 2, 2) == "\n\n")
                            start -= 2;

                        insertIndex = start;
                    }
                }

                // If no special section was found, insert before the Eitr regen stat line.
                if (insertIndex < 0)
                {
                    // Third anchor: the literal eitr regen token line. Inserting at the newline
                    // keeps that line intact after the block.
                    int idx = __result.IndexOf("\n$item_eitrregen_modifier:", StringComparison.Ordinal);
                    if (idx >= 0)
                        insertIndex = idx;
                }

                // If we still didn't find any section, try before the set-effect tooltip
                if (insertIndex < 0 && !string.IsNullOrEmpty(setTooltip))
                {
                    // Runs only when the item has a set effect tooltip, but it searches for the
                    // literal set-effect token that follows a blank line.
                    int idx = __result.IndexOf("\n\n$item_seteffect", StringComparison.Ordinal);
                    if (idx >= 0)
                    {
                        insertIndex = idx;
                    }
                }

                // If still nothing, try inserting at the start of the adrenaline line
                if (insertIndex < 0)
                {
                    // Last anchor: the adrenaline line token.
                    int idx = __result.IndexOf("\n$item_fulladrenaline:", StringComparison.Ordinal);
                    if (idx >= 0)
                        insertIndex = idx;
                }

                if (insertIndex >= 0)
                {
                    DLogTooltip($"Inserting ItemDrop extras before special/effect section for {prefab}");
                    // Insert at a line start works because the block begins with its own newline
                    // and the anchor's newline follows it.
                    __result = __result.Insert(insertIndex, extraBlock);
                }
                else
                {
                    DLogTooltip($"No special/effect section found, appending ItemDrop extras at end for {prefab}");
                    // No anchor matched, so the block goes at the end. Its leading newline starts
                    // it on a fresh line.
                    __result = __result + extraBlock;
                }
            }
            catch (Exception e)
            {
                LogError("Exception in ItemData_StaticGetTooltip_ExtraStatsPatch: " + e);
            }
        }
    }

    // ------------------------------------------------------
    // SE_Stats.GetTooltipString hook to add extra stats to SE tooltips
    // ------------------------------------------------------
    [HarmonyPatch(typeof(SE_Stats), nameof(SE_Stats.GetTooltipString))]
    public static class SE_Stats_GetTooltipString_ExtraStatsPatch
    {
        /// <summary>
        /// Appends extra stat lines to any SE_Stats tooltip whose name matches a StatusEffect
        /// entry.
        /// </summary>
        static void Postfix(SE_Stats __instance, ref string __result)
        {
            try
            {
                if (__instance == null) return;

                string seRaw = __instance.name;
                string clean = Utils.GetPrefabName(seRaw);

                DLogTooltip("SE GetTooltipString for " + seRaw + " (clean=" + clean + ")");

                GetStatusEffectBonuses(
                    seRaw,
                    out float extraHp,
                    out float extraStamina,
                    out float extraEitr,
                    out _,
                    out float displayAttSpeed,
                    out bool wetImmune);

                if (extraHp == 0f && extraStamina == 0f && extraEitr == 0f && displayAttSpeed == 0f && !wetImmune)
                {
                    return;
                }

                string extraBlock = BuildExtraStatsTooltipBlock(extraHp, extraStamina, extraEitr, displayAttSpeed, wetImmune);
                if (string.IsNullOrEmpty(extraBlock)) return;

                // The status effect tooltip is appended to directly. Dropping the first newline
                // avoids a blank gap, turning "\nHealth: +25" into "Health: +25".
                if (extraBlock.StartsWith("\n")) extraBlock = extraBlock.Substring(1);

                DLogTooltip($"Appending SE extras for {seRaw} (clean={clean}): HP {extraHp}, Stamina {extraStamina}, Eitr {extraEitr}, AttackSpeed(Display)% {displayAttSpeed}, WetImmune {wetImmune}");
                // Lines after the first keep their leading newlines, so multiple stats still
                // appear on separate lines.
                __result = __result + extraBlock;
            }
            catch (Exception e)
            {
                LogError("Exception in SE_Stats_GetTooltipString_ExtraStatsPatch: " + e);
            }
        }
    }

    // ------------------------------------------------------
    // AttackSpeed: per-humanoid state + helpers
    // ------------------------------------------------------
    private sealed class HumanoidState
    {
        // Desired speed as last computed from food/status effects
        public bool  HasDesiredSpeed   = false;
        /// <summary>
        /// The multiplier chosen at StartAttack, such as 1.25 for +25%. The fixed update and
        /// freeze-frame patches reapply it while HasDesiredSpeed is true.
        /// </summary>
        public float DesiredSpeed      = 1.0f;

        // What we last explicitly applied to the ZSyncAnimation
        public float LastAppliedSpeed  = 1.0f;

        // Whether we were in an attack on the previous fixed update
        public bool  WasInAttack       = false;

        // Per-swing attack speed multiplier state
        public int   ActiveAttackDepth = 0;
        /// <summary>
        /// Read by the UpdateAttack prefix whenever ActiveAttackDepth is above zero.
        /// </summary>
        public float ActiveAttackMul   = 1.0f;
    }

    /// <summary>
    /// Keyed weakly by Humanoid, so state is created on demand and dropped along with its character
    /// without explicit removal.
    /// </summary>
    private static readonly ConditionalWeakTable<Humanoid, HumanoidState> _attackState =
        new ConditionalWeakTable<Humanoid, HumanoidState>();

    /// <summary>
    /// Typed accessor for the non-public m_zanim field on Character. It is resolved once in
    /// EnsureAttackInit.
    /// </summary>
    private static AccessTools.FieldRef<Character, ZSyncAnimation> _zanimRef;
    private static bool _attackInit = false;

    /// <summary>
    /// Lazy one-time setup called at the top of every attack speed and reset patch. The flag is set
    /// before the accessor is built, so a failed lookup is not retried.
    /// </summary>
    private static void EnsureAttackInit()
    {
        if (_attackInit) return;
        _attackInit = true;

        _zanimRef = AccessTools.FieldRefAccess<Character, ZSyncAnimation>("m_zanim");
    }

    private static HumanoidState GetAttackState(Humanoid h)
    {
        // Returns the existing state or adds a fresh one at 1x with no active attack.
        return _attackState.GetValue(h, _ => new HumanoidState());
    }

    /// <summary>
    /// The single place that calls SetSpeed. It always records the value it applied, so later calls
    /// with the same speed are no-ops.
    /// </summary>
    private static void ApplyAnimSpeed(Humanoid h, HumanoidState state, float speed)
    {
        ZSyncAnimation zanim = null;
        try
        {
            // Any failure to read the animator, including an unresolved accessor, leaves the speed
            // and the recorded state untouched.
            zanim = _zanimRef(h);
        }
        catch (Exception)
        {
            // If we can't resolve it, just bail
            return;
        }

        if (zanim == null) return;

        // Avoid spamming SetSpeed if nothing changed
        if (Mathf.Approximately(state.LastAppliedSpeed, speed)) return;

        // LastAppliedSpeed is updated only after a real SetSpeed, so a missing animator never
        // marks a speed as applied.
        zanim.SetSpeed(speed);
        state.LastAppliedSpeed = speed;
    }

    /// <summary>
    /// Returns a humanoid to 1x and clears every attack speed field. It is used by Attack.Stop,
    /// stagger and death.
    /// </summary>
    private static void ResetForHumanoid(Humanoid h)
    {
        if (h == null) return;
        EnsureAttackInit();

        var state = GetAttackState(h);

        // Force the animator back to 1.0x
        ApplyAnimSpeed(h, state, 1f);

        // Clear everything so subsequent attacks don't "inherit" a multiplier
        state.HasDesiredSpeed   = false;
        state.DesiredSpeed      = 1f;
        state.WasInAttack       = false;
        state.ActiveAttackDepth = 0;
        state.ActiveAttackMul   = 1f;
    }

    /// <summary>
    /// Sums the attack speed percent from equipped items, for players only, and from all active
    /// status effects. Callers turn the sum into a multiplier.
    /// </summary>
    private static float ComputeTotalAttackSpeedPercentForHumanoid(Humanoid h)
    {
        float total = 0f;
        if (h == null) return 0f;

        try
        {
            // 1) ItemDrop-based attack speed from equipped food/items
            if (h is Player p)
            {
                // Only a Player has equipped item bonuses here. Other humanoids get attack speed
                // from status effects alone.
                Inventory inv = p.GetInventory();
                if (inv != null)
                {
                    var equipped = inv.GetEquippedItems();
                    foreach (var item in equipped)
                    {
                        if (item == null || item.m_dropPrefab == null) continue;

                        string prefab = item.m_dropPrefab.name; // clean prefab name like "foodmushroom_fried"
                        GetItemDropBonusesForPrefab(prefab, out _, out _, out _, out float asp, out _);

                        if (asp != 0f)
                        {
                            total += asp;
                            DLogAttackSpeed($"AttackSpeed from ItemDrop: {prefab} → {asp}%");
                        }
                    }
                }
            }

            // 2) StatusEffect-based attack speed (from SEMan)
            var seman = h.m_seman;
            // Status effect bonuses apply to any humanoid with a status effect manager, including
            // non-players.
            if (seman != null && seman.m_statusEffects != null)
            {
                foreach (var se in seman.m_statusEffects)
                {
                    if (se == null) continue;

                    string seRaw = se.name; // e.g. "foodcombo_blackforest_sweetenedsensation"
                    GetStatusEffectBonuses(seRaw, out _, out _, out _, out float asp, out _);

                    if (asp != 0f)
                    {
                        total += asp;
                        string cleanName = Utils.GetPrefabName(seRaw);
                        DLogAttackSpeed($"AttackSpeed from StatusEffect: {seRaw} (clean={cleanName}) → {asp}%");
                    }
                }
            }
        }
        catch (Exception e)
        {
            LogError("Exception in ComputeTotalAttackSpeedPercentForHumanoid: " + e);
        }

        // A plain sum: a 10% item and a 15% status effect give 25. On an exception, the part
        // summed before it is returned.
        return total;
    }

    // ------------------------------------------------------
    // 1) On attack start: compute speed and apply to this swing only
    // ------------------------------------------------------
    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.StartAttack), new Type[] { typeof(Character), typeof(bool) })]
    public static class Humanoid_StartAttack_AttackSpeedPatch
    {
        // Runs after StartAttack and only acts on a successful start. It computes this swing's
        // multiplier, applies it to the animator, and opens the per-swing scope read by
        // UpdateAttack.
        [HarmonyPostfix]
        static void Postfix(Humanoid __instance, Character target, bool secondaryAttack, ref bool __result)
        {
            EnsureAttackInit();

            // If StartAttack failed (returned false), do not change anything.
            if (!__result) return;

            // Creates the state on the first attack for this humanoid.
            var state = GetAttackState(__instance);

            float totalPercent = ComputeTotalAttackSpeedPercentForHumanoid(__instance);

            // With no modifiers, the desired speed and the per-swing scope are cleared, so a
            // multiplier left from an earlier swing cannot carry over.
            if (totalPercent == 0f)
            {
                // No attack-speed modifiers -> ensure base speed
                state.DesiredSpeed      = 1f;
                state.HasDesiredSpeed   = false;

                ApplyAnimSpeed(__instance, state, 1f);
                state.ActiveAttackDepth = 0;
                state.ActiveAttackMul   = 1f;
            }
            else
            {
                // For example, 25% gives 1.25 and -50% gives 0.5. Any total of -100% or lower
                // gives a multiplier at or below 0, which the guard below treats like no modifier.
                float mul = 1f + (totalPercent / 100f);

                // Guard against nonsense
                if (mul <= 0f || float.IsNaN(mul) || float.IsInfinity(mul))
                {
                    state.DesiredSpeed      = 1f;
                    state.HasDesiredSpeed   = false;

                    ApplyAnimSpeed(__instance, state, 1f);
                    state.ActiveAttackDepth = 0;
                    state.ActiveAttackMul   = 1f;
                    return;
                }

                // HasDesiredSpeed tells the fixed update and freeze-frame patches to keep
                // reapplying this value for the rest of the swing.
                state.DesiredSpeed    = mul;
                state.HasDesiredSpeed = true;

                // Apply immediately so this swing starts in sync
                ApplyAnimSpeed(__instance, state, mul);

                // Enter per-swing attack speed scope
                state.ActiveAttackDepth += 1;
                // Depth counts StartAttack successes and is only zeroed by a reset, while the
                // multiplier is overwritten by the newest swing.
                state.ActiveAttackMul   = mul;

                DLogAttackSpeed($"StartAttack: total AttackSpeed%={totalPercent} → mul={mul} (activeDepth={state.ActiveAttackDepth})");
            }
        }
    }

    // Humanoid.Attack.Stop(): end per-swing speed and reset animator so next swing starts clean
    [HarmonyPatch(typeof(Attack), nameof(Attack.Stop))]
    public static class Attack_Stop_AttackSpeedResetPatch
    {
        /// <summary>
        /// Clears all attack speed state when an attack stops, so the next StartAttack begins at 1x
        /// with depth 0.
        /// </summary>
        [HarmonyPostfix]
        static void Postfix(Attack __instance)
        {
            try
            {
                EnsureAttackInit();
                if (__instance == null) return;

                // The attack's owning character, implicitly converted to the Humanoid key used by
                // the state table.
                Humanoid h = __instance.m_character;
                if (h == null) return;

                // Exceptions are swallowed without logging, so a failed reset leaves the previous
                // state in place.
                ResetForHumanoid(h);

                DLogAttackSpeed("Attack.Stop: ResetForHumanoid");
            }
            catch (Exception)
            {
                // Avoid spamming logs every attack stop.
            }
        }
    }

    // ------------------------------------------------------
    // 2) Scale the attack update delta time by the active
    //    per-swing AttackSpeed multiplier.
    // ------------------------------------------------------
    [HarmonyPatch(typeof(Humanoid), "UpdateAttack")]
    public static class Humanoid_UpdateAttack_AttackSpeedDtPatch
    {
        /// <summary>
        /// Before UpdateAttack runs, scales its dt by the per-swing multiplier so attack timing
        /// advances faster. For example, dt 0.02 at 1.25 becomes 0.025.
        /// </summary>
        [HarmonyPrefix]
        static void Prefix(Humanoid __instance, ref float dt)
        {
            try
            {
                EnsureAttackInit();

                if (__instance == null) return;

                var state = GetAttackState(__instance);

                // Outside a swing scope, dt passes through unscaled.
                if (state.ActiveAttackDepth <= 0) return;

                float mul = state.ActiveAttackMul;
                // An invalid multiplier leaves dt unscaled rather than stalling or reversing the
                // attack update.
                if (mul <= 0f || float.IsNaN(mul) || float.IsInfinity(mul)) return;

                dt = dt * mul;
            }
            catch (Exception e)
            {
                LogError("Exception in Humanoid_UpdateAttack_AttackSpeedDtPatch: " + e);
            }
        }
    }

    /// <summary>
    /// Runs every fixed update. It keeps the animator at the desired speed while attacking and
    /// restores 1x once on the update where the attack ends.
    /// </summary>
    [HarmonyPatch(typeof(Humanoid), "CustomFixedUpdate")]
    public static class Humanoid_CustomFixedUpdate_AttackSpeedPatch
    {
        [HarmonyPostfix]
        static void Postfix(Humanoid __instance, float fixedDeltaTime)
        {
            EnsureAttackInit();

            var state = GetAttackState(__instance);

            // The game's own InAttack state drives this patch, independent of the StartAttack and
            // Stop hooks.
            bool inAttack = __instance.InAttack();

            if (inAttack)
            {
                if (state.HasDesiredSpeed)
                {
                    ApplyAnimSpeed(__instance, state, state.DesiredSpeed);
                }
                else
                {
                    ApplyAnimSpeed(__instance, state, 1f);
                }
            }
            else
            {
                // Acts only on the transition out of an attack. Idle updates do not call SetSpeed,
                // so other code may change animator speed outside attacks.
                if (state.WasInAttack)
                {
                    ApplyAnimSpeed(__instance, state, 1f);
                    state.HasDesiredSpeed = false;
                    state.DesiredSpeed    = 1f;
                }
            }

            // Saved for the next update's transition check.
            state.WasInAttack = inAttack;
        }
    }

    // ------------------------------------------------------
    // Reset animator speed whenever a player gets staggered (being hit)
    // This should guarantee that even if some weird path bypasses Stop(),
    // our attack-speed modifier won't stay active through the stagger.
    // ------------------------------------------------------
    [HarmonyPatch(typeof(Character), "RPC_Stagger")]
    public static class Character_RPC_Stagger_AttackSpeedResetPatch
    {
        /// <summary>
        /// Runs after a stagger RPC on any Character. Only humanoids are reset, since only they
        /// carry attack speed state.
        /// </summary>
        [HarmonyPostfix]
        static void Postfix(Character __instance, long sender, Vector3 forceDirection)
        {
            try
            {
                EnsureAttackInit();

                if (!(__instance is Humanoid h)) return;

                ResetForHumanoid(h);
            }
            catch (Exception)
            {
                // Avoid spamming logs here.
            }
        }
    }

    // ------------------------------------------------------
    // Reset animator speed when a character dies (players, mobs, bosses)
    // This guarantees we never leave a weird animator speed hanging around.
    // ------------------------------------------------------
    [HarmonyPatch(typeof(Character), "OnDeath")]
    public static class Character_OnDeath_AttackSpeedResetPatch
    {
        /// <summary>
        /// Same reset on death, so a dying humanoid's animator is not left at a modified speed.
        /// </summary>
        [HarmonyPostfix]
        static void Postfix(Character __instance)
        {
            try
            {
                EnsureAttackInit();

                if (!(__instance is Humanoid h)) return;

                ResetForHumanoid(h);
            }
            catch (Exception)
            {
                // Silent: we don't want to spam logs during mass deaths.
            }
        }
    }

    /// <summary>
    /// Shortens the standard hit freeze in proportion to the attacker's speed multiplier. Freezes
    /// of other lengths are left alone.
    /// </summary>
    [HarmonyPatch(typeof(Character), "FreezeFrame")]
    public static class Character_FreezeFrame_AttackSpeedScalePatch
    {
        [HarmonyPrefix]
        static void Prefix(Character __instance, ref float duration)
        {
            try
            {
                EnsureAttackInit();

                if (__instance == null) return;

                // Only modify the base hit-freeze (0.15f), not other FreezeFrame calls.
                if (Mathf.Abs(duration - HitFreeze_Default) > HitFreeze_Epsilon) return;

                // Only humanoids have attack speed state; other characters keep the original
                // duration.
                if (!(__instance is Humanoid h)) return;

                var state = GetAttackState(h);
                // No multiplier was set by StartAttack, so the freeze is unchanged.
                if (!state.HasDesiredSpeed) return;

                float mul = state.DesiredSpeed;
                // Multipliers at or below 1.001 are skipped, so only speed-ups shorten the freeze
                // and slowdowns never lengthen it.
                if (mul <= 1.001f || float.IsNaN(mul) || float.IsInfinity(mul)) return;

                // Shorten the freeze so that we effectively freeze for original/mul seconds.
                float inverted = duration / mul;

                // Never drop below a tiny floor to avoid silly behavior.
                if (inverted < HitFreeze_Min) inverted = HitFreeze_Min;

                DLogAttackSpeed($"FreezeFrame scale: {duration:F3} -> {inverted:F3} (mul={mul:F3})");
                duration = inverted;
            }
            catch (Exception e)
            {
                LogError("Exception in Character_FreezeFrame_AttackSpeedScalePatch: " + e);
            }
        }
    }

    /// <summary>
    /// After each freeze-frame update, reapplies the desired animator speed while this humanoid is
    /// in an attack scope, and otherwise forces 1x.
    /// </summary>
    [HarmonyPatch(typeof(CharacterAnimEvent), "UpdateFreezeFrame")]
    public static class CharacterAnimEvent_UpdateFreezeFrame_ReapplySpeedPatch
    {
        [HarmonyPostfix]
        static void Postfix(CharacterAnimEvent __instance, float dt)
        {
            try
            {
                EnsureAttackInit();

                if (__instance == null) return;
                // The anim event component finds its Character on itself or a parent, and only
                // humanoids are handled.
                Character c = __instance.GetComponentInParent<Character>();
                if (!(c is Humanoid h)) return;

                var state = GetAttackState(h);

                // During freeze-frame we prefer to keep playback speed at the
                // current desired value as long as we are still in an attack.
                bool inAttackScope = state.HasDesiredSpeed && (state.ActiveAttackDepth > 0 || h.InAttack());

                // Active either through the StartAttack depth or through the game's InAttack
                // state, but only when a desired speed exists.
                if (inAttackScope)
                {
                    // Keep animation running at the desired speed even under global timeScale=0
                    ApplyAnimSpeed(h, state, state.DesiredSpeed);
                }
                else
                {
                    // If we're no longer in an attack scope, enforce base speed
                    ApplyAnimSpeed(h, state, 1f);
                }
            }
            catch (Exception e)
            {
                LogError("Exception in CharacterAnimEvent_UpdateFreezeFrame_ReapplySpeedPatch: " + e);
            }
        }
    }

    // ------------------------------------------------------
    // Wet immunity check using ExtraStatsConfig
    // ------------------------------------------------------
    static void EnsureWetInit()
    {
        // Lazy one-time setup for the wet immunity prefix by hash. The flag is set first, so a
        // failed lookup is not retried.
        if (_wetInit) return;
        _wetInit = true;

        // Typed accessor for SEMan's non-public m_character field, used to find the owner of a
        // status effect manager.
        _semanCharacterRef = AccessTools.FieldRefAccess<SEMan, Character>("m_character");
    }

    /// <summary>
    /// True as soon as any equipped item, for players, or any active status effect matches a
    /// WetImmune entry. The remaining items and effects are not checked.
    /// </summary>
    private static bool HasWetImmune(Character c)
    {
        if (c == null) return false;

        try
        {
            // 1) Check equipped items (ItemDrops config)
            if (c is Player p)
            {
                // Only players are checked for item-based immunity; other characters rely on
                // status effects.
                Inventory inv = p.GetInventory();
                if (inv != null)
                {
                    var equipped = inv.GetEquippedItems();
                    foreach (var item in equipped)
                    {
                        if (item == null || item.m_dropPrefab == null) continue;

                        string prefab = item.m_dropPrefab.name;
                        GetItemDropBonusesForPrefab(
                            prefab,
                            out _,
                            out _,
                            out _,
                            out _,
                            out bool wetImmune);

                        if (wetImmune)
                        {
                            DLogWet("WetImmune from ItemDrop: " + prefab);
                            return true;
                        }
                    }
                }
            }

            // 2) Check active status effects (SE config)
            if (c.m_seman != null && c.m_seman.m_statusEffects != null)
            {
                // The character's current status effects are scanned, so immunity holds only while
                // the granting effect is active.
                var list = c.m_seman.m_statusEffects;
                foreach (var seBase in list)
                {
                    if (seBase == null) continue;

                    string seRaw = seBase.name;
                    GetStatusEffectBonuses(
                        seRaw,
                        out _,
                        out _,
                        out _,
                        out _,
                        out bool wetImmune);

                    if (wetImmune)
                    {
                        string cleanName = Utils.GetPrefabName(seRaw);
                        DLogWet("WetImmune from StatusEffect: " + seRaw + " (clean=" + cleanName + ")");
                        return true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            LogError("Exception in HasWetImmune: " + e);
        }

        // Also the result when an exception occurs, so a failed check lets Wet be applied.
        return false;
    }

    // Whether the wet-immunity accessors have been initialized
    private static bool _wetInit = false;

    // FieldRef for the private m_character on SEMan
    private static AccessTools.FieldRef<SEMan, Character> _semanCharacterRef;

    // Hit-freeze durations used when scaling FreezeFrame for attack speed.
    private const float HitFreeze_Default = 0.15f;
    /// <summary>
    /// The freeze patch acts when the duration lies within 0.01 of 0.15, that is between 0.14 and
    /// 0.16.
    /// </summary>
    private const float HitFreeze_Epsilon = 0.01f;
    /// <summary>
    /// Floor for the shortened freeze, so very large multipliers cannot drop it below 0.03 seconds.
    /// </summary>
    private const float HitFreeze_Min     = 0.03f; // purely cosmetic min impact

    /// <summary>
    /// Prefix on the hash-based AddStatusEffect overload. It blocks the Wet status for characters
    /// that currently have wet immunity.
    /// </summary>
    [HarmonyPatch(typeof(SEMan), nameof(SEMan.AddStatusEffect), new Type[] { typeof(int), typeof(bool), typeof(int), typeof(float), typeof(short) })]
    public static class SEMan_AddStatusEffect_ByHash_WetImmunePatch
    {
        [HarmonyPrefix]
        static bool Prefix(SEMan __instance, int nameHash, bool resetTime, int itemLevel, float skillLevel, short variant)
        {
            try
            {
                EnsureWetInit();

                // Every other status effect passes through untouched, so the immunity lookup runs
                // only for Wet.
                if (nameHash != SEMan.s_statusEffectWet)
                    return true; // Not Wet, let it proceed

                // Resolve owner via cached FieldRef (faster / avoids repeated reflection)
                Character self = null;
                try
                {
                    // If the owner cannot be read, self stays null and Wet is allowed.
                    self = _semanCharacterRef(__instance);
                }
                catch (Exception)
                {
                    // fall back to null
                    self = null;
                }

                if (self != null && HasWetImmune(self))
                {
                    DLogWet($"Blocked Wet (AddStatusEffect by hash) due to WetImmune | variant={variant}");
                    // Returning false from a Harmony prefix skips the original method, so the Wet
                    // effect is never added.
                    return false; // Prevent AddStatusEffect from running
                }
            }
            catch (Exception e)
            {
                LogError("Exception in SEMan_AddStatusEffect_ByHash_WetImmunePatch: " + e);
            }

            // Reached when Wet is allowed, including after an exception in the check.
            return true;
        }
    }

    /// <summary>
    /// Prefix on the AddStatusEffect overload that takes a status effect instance, with the same
    /// Wet blocking rule.
    /// </summary>
    [HarmonyPatch(typeof(SEMan), nameof(SEMan.AddStatusEffect), new Type[] { typeof(StatusEffect), typeof(bool), typeof(int), typeof(float), typeof(short) })]
    public static class SEMan_AddStatusEffect_BySE_WetImmunePatch
    {
        [HarmonyPrefix]
        static bool Prefix(SEMan __instance, StatusEffect statusEffect, bool resetTime, int itemLevel, float skillLevel, short variant, ref StatusEffect __result)
        {
            try
            {
                if (statusEffect == null) return true;

                // Compares the incoming effect's name hash against the game's Wet hash, so other
                // effects pass through.
                if (statusEffect.NameHash() != SEMan.s_statusEffectWet)
                    return true;

                // The owner is read from the incoming effect's m_character field rather than from
                // the SEMan. If that field is null, immunity is not checked.
                Character self = statusEffect.m_character;
                if (self != null && HasWetImmune(self))
                {
                    DLogWet($"Blocked Wet (AddStatusEffect by SE) due to WetImmune | variant={variant}");
                    // The caller receives null as the added effect, since the original method does
                    // not run.
                    __result = null;
                    return false;
                }
            }
            catch (Exception e)
            {
                LogError("Exception in SEMan_AddStatusEffect_BySE_WetImmunePatch: " + e);
            }

            // Non-immune owners and failed checks fall through to the original method.
            return true;
        }
    }
}
