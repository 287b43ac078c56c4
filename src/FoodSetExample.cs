/*
 * Wires the mod's food-combo bonuses into the game and adds detail to their tooltips.
 * RegisterExampleSet loads each bonus as an SE_Stats asset from the supplied AssetBundle by asset
 * name. It hands each asset, with the prefab names of its foods, to
 * FoodSetManager.RegisterFoodSet, one call per set. Some foods, such as seekersupreme and
 * distilledvalkyrieessence, are listed in two sets. A Harmony postfix on SE_Stats.GetTooltipString
 * then appends a skill XP line and regen lines, the latter taken from ContinuousRegenManager by
 * the effect's object name.
 */
using UnityEngine;

namespace Culinary_Horizons
{
    /// <summary>
    /// Registers all food sets and their set-bonus stats.
    /// Set bonus stats are loaded from the given AssetBundle.
    ///
    /// Adding a new food set:
    ///   Call FoodSetManager.RegisterFoodSet() with the food prefab names and the SE_Stats asset.
    /// </summary>
    public static class FoodSetExample
    {
        /// <summary>
        /// Loads the set-bonus effects from the bundle and registers every food set.
        /// </summary>
        public static void RegisterExampleSet(AssetBundle bundle)
        {
            // ── Black Forest ──────────────────────────────────
            SE_Stats boarsBlessing = bundle.LoadAsset<SE_Stats>("foodcombo_blackforest_boarsblessing");
            SE_Stats kebabSE = bundle.LoadAsset<SE_Stats>("foodcombo_blackforest_sweetenedsensation");

            // Each call takes the prefab names of every food in the set plus the effect to grant;
            // the sets registered here have two or three foods each.
            FoodSetManager.RegisterFoodSet(
               new[] { "marbledmixedmeats", "berrybraisedboar" },
               boarsBlessing
            );

            FoodSetManager.RegisterFoodSet(
               new[] { "honeycoatedvegetables", "CarrotSoup" },
               kebabSE
            );

            // ── Swamps ────────────────────────────────────────
            SE_Stats swampTankard = bundle.LoadAsset<SE_Stats>("foodcombo_swamps_smokedsageness");
            FoodSetManager.RegisterFoodSet(
                new[] { "agedcuredmeats", "swampystew" },
                swampTankard
            );

            SE_Stats swampGlass = bundle.LoadAsset<SE_Stats>("foodcombo_swamps_bubblyinvigoration");
            FoodSetManager.RegisterFoodSet(
                new[] { "sweetenedvegetablebowl", "sparklingmuckshake" },
                swampGlass
            );

            // ── Mountains ─────────────────────────────────────
            SE_Stats mountainsTankard = bundle.LoadAsset<SE_Stats>("foodcombo_mountains_frozenharness");
            FoodSetManager.RegisterFoodSet(
                new[] { "highlandssoup", "poacheddrakescales" },
                mountainsTankard
            );

            SE_Stats mountainsPlate = bundle.LoadAsset<SE_Stats>("foodcombo_mountains_huntersscore");
            FoodSetManager.RegisterFoodSet(
                new[] { "fenringmeatboard", "seasonedvegetableskewer" },
                mountainsPlate
            );

            // ── Plains ────────────────────────────────────────
            SE_Stats plainsTankard = bundle.LoadAsset<SE_Stats>("foodcombo_plains_burlyprotection");
            FoodSetManager.RegisterFoodSet(
                new[] { "tarredplainspies", "charredtarredplainspies" },
                plainsTankard
            );

            SE_Stats plainsPlate = bundle.LoadAsset<SE_Stats>("foodcombo_plains_doughydelight");
            FoodSetManager.RegisterFoodSet(
                new[] { "mixeddoughplatter", "fishskewer" },
                plainsPlate
            );

            // ── Mistlands ─────────────────────────────────────
            SE_Stats mistlandsTankard = bundle.LoadAsset<SE_Stats>("foodcombo_mistlands_mistysolitude");
            // This set lists three foods, and seekersupreme is also listed in the next set.
            FoodSetManager.RegisterFoodSet(
                new[] { "jotunnsbounty", "seekersupreme", "gjallsfireybroth" },
                mistlandsTankard
            );

            SE_Stats mistlandsBowl = bundle.LoadAsset<SE_Stats>("foodcombo_mistlands_overflowingenergy");
            FoodSetManager.RegisterFoodSet(
                new[] { "seekersupreme", "SeekerAspic" },
                mistlandsBowl
            );

            // ── Ashlands ──────────────────────────────────────
            SE_Stats ashlandsTankard = bundle.LoadAsset<SE_Stats>("foodcombo_ashlands_fierycourage");
            // distilledvalkyrieessence is also listed in the following set, together with
            // scorchedmorgenheart.
            FoodSetManager.RegisterFoodSet(
                new[] { "exoticmeats", "smokedsalad", "distilledvalkyrieessence" },
                ashlandsTankard
            );

            SE_Stats ashlandsBowl = bundle.LoadAsset<SE_Stats>("foodcombo_ashlands_overchargedheart");
            FoodSetManager.RegisterFoodSet(
                new[] { "distilledvalkyrieessence", "scorchedmorgenheart" },
                ashlandsBowl
            );
        }
    }

    /// <summary>
    /// Adds skill XP gain and regeneration lines to the status effect tooltip.
    /// </summary>
    [HarmonyLib.HarmonyPatch(typeof(SE_Stats), "GetTooltipString")]
    public static class SE_Stats_GetTooltipString_ExtraStats_Patch
    {
        /// <summary>
        /// Harmony runs this after the game has built the tooltip, and __result is passed by ref,
        /// so every appended section lands after the game's own text.
        /// </summary>
        private static void Postfix(SE_Stats __instance, ref string __result)
        {
            // A zero modifier means the effect grants no XP bonus, so no line is added. The
            // modifier is a fraction, so 0.25 prints as +25%, and the :0 format rounds to a whole
            // percent.
            if (__instance.m_raiseSkillModifier != 0f)
            {
                // SkillType.All is shown as "All Skills"; any other value prints the enum name.
                string skillName = __instance.m_raiseSkill == Skills.SkillType.All ? "All Skills" : __instance.m_raiseSkill.ToString();
                // TrimEnd strips any trailing newlines before \n\n is added, so exactly one blank
                // line separates each section, whatever the earlier text ended with.
                __result = __result.TrimEnd('\n') + $"\n\n{skillName} XP gain: <color=orange>+{__instance.m_raiseSkillModifier * 100f:0}%</color>";
            }

            // Regen values live in a separate table keyed by the effect's object name, so effects
            // without an entry get no regen lines at all.
            if (Culinary_HorizonsPlugin.ContinuousRegenManager.TryGet(__instance.name, out var def))
            {
                // Each stat is shown only when nonzero, and the 0.# format keeps at most one
                // decimal, so 2.5 prints as +2.5/s and 3 as +3/s.
                if (def.HealthPerSecond != 0f)
                    __result = __result.TrimEnd('\n') + $"\n\nHealth regen: <color=orange>+{def.HealthPerSecond:0.#}/s</color>";
                if (def.StaminaPerSecond != 0f)
                    __result = __result.TrimEnd('\n') + $"\n\nStamina regen: <color=orange>+{def.StaminaPerSecond:0.#}/s</color>";
                if (def.EitrPerSecond != 0f)
                    __result = __result.TrimEnd('\n') + $"\n\nEitr regen: <color=orange>+{def.EitrPerSecond:0.#}/s</color>";
            }
        }
    }
}
