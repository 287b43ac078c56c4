/*
 * Grants a status effect while the player's current foods include enough of a registered combo,
 * and removes it when they no longer do. Sets are registered once, with session-lived effects,
 * into a static list. FoodSetRuntime re-checks every set after the game updates or clears the
 * player's food, and only toggles effects whose state changed. The tooltip patch appends skill XP
 * and continuous regeneration values to any SE_Stats description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Culinary_Horizons
{
    /// <summary>
    /// Defines a single food set. A set becomes active when at least RequiredCount of its ingredient
    /// foods are currently on the player.
    /// </summary>
    public class FoodSetDefinition
    {
        /// <summary>
        /// The display name comes from the effect's localized m_name.
        /// </summary>
        public string SetName => Effect != null ? Localization.instance.Localize(Effect.m_name) : "Unknown Set";
        public HashSet<string> FoodNames { get; }
        public int RequiredCount { get; }
        public StatusEffect Effect { get; }

        public FoodSetDefinition(
            IEnumerable<string> foodNames,
            StatusEffect effect,
            int? requiredCount = null)
        {
            // Names are matched case-insensitively, and duplicates collapse before the default
            // count is taken.
            FoodNames = new HashSet<string>(foodNames, StringComparer.OrdinalIgnoreCase);
            Effect = effect;
            // When no count is given, all distinct foods are needed. Example: three names with
            // requiredCount 2 activate on any two of them.
            RequiredCount = requiredCount ?? FoodNames.Count;
        }
    }

    /// <summary>
    /// Food set helpers:
    /// <list type="bullet">
    /// <item><see cref="RegisterFoodSet"/> to add a new combo.</item>
    /// <item><see cref="CreateStatBonus"/> to quickly create an SE_Stats effect inline.</item>
    /// <item><see cref="FoodSetExample.RegisterExampleSet"/> as an inline integration demo.</item>
    /// </list>
    /// Detection and per-player status add/remove are handled by <see cref="FoodSetRuntime"/>.
    /// <see cref="RegisterFoodSet"/> expects effects that live for the whole session, for example via
    /// <see cref="CreateStatBonus"/>.
    /// </summary>
    public static class FoodSetManager
    {
        /// <summary>
        /// Registration order is kept, and Evaluate checks sets in that order.
        /// </summary>
        private static readonly List<FoodSetDefinition> _sets = new List<FoodSetDefinition>();

        /// <summary>All food sets that are currently configured.</summary>
        public static IReadOnlyList<FoodSetDefinition> Sets => _sets;

        /// <summary>Registers a food set using effects that persist for the lifetime of the session.</summary>
        public static void RegisterFoodSet(
            IEnumerable<string> foodNames,
            StatusEffect effect,
            int? requiredCount = null)
        {
            // A null effect, such as an asset missing from the bundle, is logged and skipped
            // instead of stored.
            if (effect == null) { Debug.LogWarning("[FoodSets] A set was not registered - effect was null."); return; }

            // Each call appends a new set without checking for an existing one.
            _sets.Add(new FoodSetDefinition(foodNames, effect, requiredCount));
        }

        /// <summary>
        /// Creates a simple <see cref="SE_Stats"/> bonus with a unique name and tooltip.
        /// </summary>
        public static SE_Stats CreateStatBonus(string id, string tooltip, Action<SE_Stats> configure)
        {
            var e = ScriptableObject.CreateInstance<SE_Stats>();
            // Both the object name and m_name are set to id, so the id identifies the effect and
            // is its displayed name.
            e.name = id;
            e.m_name = id;
            e.m_tooltip = tooltip;
            // configure is optional. A null configure returns a bare effect.
            configure?.Invoke(e);
            return e;
        }
    }

    /// <summary>
    /// Detection and status application for the sets registered with <see cref="FoodSetManager"/>.
    /// Runs after the player's food is updated or cleared.
    /// </summary>
    internal static class FoodSetRuntime
    {
        public static void Evaluate(Player player)
        {
            if (FoodSetManager.Sets.Count == 0) return;
            // Only the owning client changes its own status effects.
            if (!player.IsOwner()) return;

            SEMan seMan = player.GetSEMan();
            if (seMan == null) return;

            // The names are the m_name values of the foods currently active on the player.
            var names = new HashSet<string>(player.GetFoods().Select(f => f.m_name), StringComparer.OrdinalIgnoreCase);

            foreach (FoodSetDefinition set in FoodSetManager.Sets)
            {
                // Example: a set of three foods with the default count is inactive after two of
                // them are eaten, and active once the third is eaten.
                bool groupActive = set.FoodNames.Count(names.Contains) >= set.RequiredCount;
                bool inBase      = seMan.HaveStatusEffect(set.Effect.NameHash());

                // Effects change only on a transition, so an effect that is already present is not
                // added again on every food update.
                if (groupActive && !inBase)
                {
                    seMan.AddStatusEffect(set.Effect);
                }
                else if (!groupActive && inBase)
                {
                    // The effect is removed when an eaten food expires and the count drops below
                    // the requirement.
                    seMan.RemoveStatusEffect(set.Effect);
                }
            }
        }
    }

    [HarmonyLib.HarmonyPatch(typeof(Player), "UpdateFood")]
    public static class Player_UpdateFood_FoodSetBonus_Patch
    {
        private static void Postfix(Player __instance) => FoodSetRuntime.Evaluate(__instance);
    }

    [HarmonyLib.HarmonyPatch(typeof(Player), "ClearFood")]
    public static class Player_ClearFood_FoodSetBonus_Patch
    {
        /// <summary>
        /// Also re-evaluates when all food is cleared, so set effects are dropped at once.
        /// </summary>
        private static void Postfix(Player __instance) => FoodSetRuntime.Evaluate(__instance);
    }

    /// <summary>
    /// Inline demo that registers the example sets. Basically a "template" on how to add sets.
    /// </summary>
    public static class FoodSetExample
    {
        public static void RegisterExampleSet(AssetBundle bundle)
        {
            // Each effect is loaded by asset name. A missing asset returns null, which
            // RegisterFoodSet warns about and skips.
            var blackforest_boarsblessing = bundle.LoadAsset<SE_Stats>("foodcombo_blackforest_boarsblessing");
            var blackforest_sweetenedsensation = bundle.LoadAsset<SE_Stats>("foodcombo_blackforest_sweetenedsensation");

            var swamps_smokedsageness = bundle.LoadAsset<SE_Stats>("foodcombo_swamps_smokedsageness");
            var swamps_bubblyinvigoration = bundle.LoadAsset<SE_Stats>("foodcombo_swamps_bubblyinvigoration");

            var mountains_frozenharness = bundle.LoadAsset<SE_Stats>("foodcombo_mountains_frozenharness");
            var mountains_huntersscore = bundle.LoadAsset<SE_Stats>("foodcombo_mountains_huntersscore");

            var plains_burlyprotection = bundle.LoadAsset<SE_Stats>("foodcombo_plains_burlyprotection");
            var plains_doughydelight = bundle.LoadAsset<SE_Stats>("foodcombo_plains_doughydelight");

            var mistlands_mistysolitude = bundle.LoadAsset<SE_Stats>("foodcombo_mistlands_mistysolitude");
            var mistlands_overflowingenergy = bundle.LoadAsset<SE_Stats>("foodcombo_mistlands_overflowingenergy");

            var ashlands_fierycourage = bundle.LoadAsset<SE_Stats>("foodcombo_ashlands_fierycourage");
            var ashlands_overchargedheart = bundle.LoadAsset<SE_Stats>("foodcombo_ashlands_overchargedheart");

            FoodSetManager.RegisterFoodSet(new[] { "marbledmixedmeats", "berrybraisedboar" }, blackforest_boarsblessing);
            FoodSetManager.RegisterFoodSet(new[] { "honeycoatedvegetables", "CarrotSoup" }, blackforest_sweetenedsensation);
            FoodSetManager.RegisterFoodSet(new[] { "agedcuredmeats", "swampystew" }, swamps_smokedsageness);
            FoodSetManager.RegisterFoodSet(new[] { "sweetenedvegetablebowl", "sparklingmuckshake" }, swamps_bubblyinvigoration);
            FoodSetManager.RegisterFoodSet(new[] { "highlandssoup", "poacheddrakescales" }, mountains_frozenharness);
            FoodSetManager.RegisterFoodSet(new[] { "fenringmeatboard", "seasonedvegetableskewer" }, mountains_huntersscore);
            FoodSetManager.RegisterFoodSet(new[] { "tarredplainspies", "charredtarredplainspies" }, plains_burlyprotection);
            FoodSetManager.RegisterFoodSet(new[] { "mixeddoughplatter", "fishskewer" }, plains_doughydelight);
            // seekersupreme and distilledvalkyrieessence each appear in two sets, so one food can
            // count toward several combos.
            FoodSetManager.RegisterFoodSet(new[] { "jotunnsbounty", "seekersupreme", "gjallsfireybroth" }, mistlands_mistysolitude);
            FoodSetManager.RegisterFoodSet(new[] { "seekersupreme", "SeekerAspic" }, mistlands_overflowingenergy);
            FoodSetManager.RegisterFoodSet(new[] { "exoticmeats", "smokedsalad", "distilledvalkyrieessence" }, ashlands_fierycourage);
            FoodSetManager.RegisterFoodSet(new[] { "distilledvalkyrieessence", "scorchedmorgenheart" }, ashlands_overchargedheart);
        }
    }

    /// <summary>
    /// Appends skill XP gain and continuous regen values to a status effect's tooltip.
    /// </summary>
    [HarmonyLib.HarmonyPatch(typeof(SE_Stats), "GetTooltipString")]
    public static class SE_Stats_GetTooltipString_ExtraStats_Patch
    {
        /// <summary>
        /// Each section trims trailing newlines first, so every added line sits after exactly one
        /// blank line.
        /// </summary>
        private static void Postfix(SE_Stats __instance, ref string __result)
        {
            // Example: a modifier of 0.25 adds "+25%". A skill of All is shown as "All Skills",
            // and any other skill by its enum name.
            if (__instance.m_raiseSkillModifier != 0f)
            {
                string skillName = __instance.m_raiseSkill == Skills.SkillType.All
                    ? "All Skills"
                    : __instance.m_raiseSkill.ToString();
                __result = __result.TrimEnd('\n') +
                           $"\n\n{skillName} XP gain: <color=orange>+{__instance.m_raiseSkillModifier * 100f:0}%</color>";
            }

            // Regen values are looked up by the effect's asset name, and each resource line
            // appears only when its rate is nonzero. Example: 0.5 shows as +0.5/s and 2 as +2/s.
            if (Culinary_HorizonsPlugin.ContinuousRegenManager.TryGet(__instance.name, out Culinary_HorizonsPlugin.ContinuousRegenDefinition regen))
            {
                if (regen.HealthPerSecond != 0f)
                    __result = __result.TrimEnd('\n') + $"\n\nHealth regen: <color=orange>+{regen.HealthPerSecond:0.#}/s</color>";
                if (regen.StaminaPerSecond != 0f)
                    __result = __result.TrimEnd('\n') + $"\n\nStamina regen: <color=orange>+{regen.StaminaPerSecond:0.#}/s</color>";
                if (regen.EitrPerSecond != 0f)
                    __result = __result.TrimEnd('\n') + $"\n\nEitr regen: <color=orange>+{regen.EitrPerSecond:0.#}/s</color>";
            }
        }
    }
}
