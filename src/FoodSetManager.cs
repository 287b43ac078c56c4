using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace Culinary_Horizons
{
    /// <summary>
    /// Food-set stat bonuses for Culinary Horizons.
    ///
    /// When a player has at least N of a defined set of foods active at the same
    /// time, a status effect is applied. When a food is removed, the effect is
    /// re-evaluated and removed if the set is no longer complete.
    ///
    /// Call RegisterFoodSet for every completion set.
    /// </summary>
    public static class FoodSetManager
    {
        private static readonly List<FoodSetDefinition> _sets = new List<FoodSetDefinition>();

        public static IReadOnlyList<FoodSetDefinition> Sets => _sets;

        /// <summary>
        /// Registers a completion set.
        /// requiredCount defaults to foodNames.Count (every food in the set).
        /// </summary>
        public static void RegisterFoodSet(IEnumerable<string> foodNames, StatusEffect effect, int? requiredCount = null)
        {
            if (effect == null)
            {
                Debug.LogWarning("[FoodSets] A set was not registered - effect was null.");
                return;
            }

            _sets.Add(new FoodSetDefinition(foodNames, effect, requiredCount));
        }

        /// <summary>
        /// Creates an SE_Stats status effect asset in memory.
        /// </summary>
        public static SE_Stats CreateStatBonus(string id, string tooltip, System.Action<SE_Stats> configure)
        {
            SE_Stats se = ScriptableObject.CreateInstance<SE_Stats>();
            se.name = id;
            se.m_name = id;
            se.m_tooltip = tooltip;
            configure?.Invoke(se);
            return se;
        }
    }

    /// <summary>
    /// Adds or removes each set's effect to match the foods the player has active right now.
    /// </summary>
    internal static class FoodSetRuntime
    {
        public static void Evaluate(Player player)
        {
            if (FoodSetManager.Sets.Count == 0) return;
            // Only the owning client changes its status effects, so other players' copies are not
            // altered.
            if (!player.IsOwner()) return;

            SEMan sem = player.GetSEMan();
            if (sem == null) return;

            var activeFoods = new HashSet<string>(
                player.GetFoods().Select(f => f.m_name),
                System.StringComparer.OrdinalIgnoreCase);

            foreach (var set in FoodSetManager.Sets)
            {
                // Counts distinct set foods present, ignoring case; a required count of 0 makes a
                // set always complete.
                bool setComplete = set.FoodNames.Count(activeFoods.Contains) >= set.RequiredCount;
                // Matched by effect name hash, so two sets sharing one effect name would switch
                // each other.
                bool hasEffect = sem.HaveStatusEffect(set.Effect.NameHash());

                if (setComplete && !hasEffect)
                {
                    sem.AddStatusEffect(set.Effect, false);
                }
                else if (!setComplete && hasEffect)
                {
                    sem.RemoveStatusEffect(set.Effect, false);
                }
            }
        }
    }

    [HarmonyPatch(typeof(Player), "UpdateFood")]
    public static class Player_UpdateFood_FoodSetBonus_Patch
    {
        private static void Postfix(Player __instance) => FoodSetRuntime.Evaluate(__instance);
    }

    /// <summary>
    /// ClearFood is patched too so the bonus is removed when all food is wiped at once.
    /// </summary>
    [HarmonyPatch(typeof(Player), "ClearFood")]
    public static class Player_ClearFood_FoodSetBonus_Patch
    {
        private static void Postfix(Player __instance) => FoodSetRuntime.Evaluate(__instance);
    }

    public class FoodSetDefinition
    {
        public string SetName => Effect != null
            ? Localization.instance.Localize(Effect.m_name)
            : "Unknown Set";

        public HashSet<string> FoodNames { get; }
        public int RequiredCount { get; }
        public StatusEffect Effect { get; }

        public FoodSetDefinition(IEnumerable<string> foodNames, StatusEffect effect, int? requiredCount = null)
        {
            FoodNames = new HashSet<string>(foodNames, System.StringComparer.OrdinalIgnoreCase);
            Effect = effect;
            // Duplicate names collapse in the set first, so the default count is the number of
            // distinct foods.
            RequiredCount = requiredCount ?? FoodNames.Count;
        }
    }
}
