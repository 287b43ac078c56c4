/*
 * Lets registered build pieces boost crops near them, with shorter plant grow times and a chance
 * of one extra yield when picking. CropBuffRegistry keeps one config per prefab name. Piece Awake
 * and OnDestroy postfixes track live instances whose name is registered. GetTotalBonus adds up the
 * matching buff percentages of tracked instances within their radius, counting each piece name
 * once. The Plant and Pickable patches use those totals. The ZNetScene and HoverText patches give
 * registered prefabs a tooltip listing their buffs, and a console command prints the totals at the
 * player's position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace Culinary_Horizons
{
    /// <summary>
    /// Percent is a fraction: 0.25 means 25%, as the P0 formatting and the 1 - bonus grow-time
    /// factor show.
    /// </summary>
    public struct CropBuff
    {
        public CropBuffType Type;
        public float Percent;

        public CropBuff(CropBuffType type, float percent)
        {
            Type = type;
            Percent = percent;
        }
    }

    internal class CropBuffConfig
    {
        public string GroupId;
        public float Radius;
        public List<CropBuff> Buffs;
    }

    public static class CropBuffRegistry
    {
        /// <summary>
        /// Public switch for the grow-time and pick log lines below.
        /// </summary>
        public static bool DebugLogging = false;
        private static readonly Dictionary<string, CropBuffConfig> _configs = new Dictionary<string, CropBuffConfig>();
        /// <summary>
        /// Filled by the Piece Awake patch and emptied by the OnDestroy patch; scanned in full on
        /// every bonus query.
        /// </summary>
        private static readonly List<Piece> _activeBuffPieces = new List<Piece>();

        // Reused by GetTotalBonus instead of allocating a fresh HashSet per call -- this is
        // invoked from Plant.GetGrowTime.
        private static readonly HashSet<string> _seenPieceNamesBuffer = new HashSet<string>();

        /// <summary>
        /// Registering the same piece name again replaces its config; the buffs are copied into a
        /// new list.
        /// </summary>
        public static void Register(string pieceName, string groupId, float radius, params CropBuff[] buffs)
        {
            _configs[pieceName] = new CropBuffConfig
            {
                GroupId = groupId,
                Radius = radius,
                Buffs = new List<CropBuff>(buffs)
            };
        }

        internal static bool TryGetConfig(string pieceName, out CropBuffConfig config)
        {
            return _configs.TryGetValue(pieceName, out config);
        }

        internal static IEnumerable<string> RegisteredPieceNames => _configs.Keys;

        internal static void RegisterActiveInstance(Piece piece)
        {
            // The Contains check keeps an instance from being listed twice.
            if (!_activeBuffPieces.Contains(piece)) _activeBuffPieces.Add(piece);
        }

        internal static void UnregisterActiveInstance(Piece piece)
        {
            _activeBuffPieces.Remove(piece);
        }

        /// <remarks>
        /// Each buff piece is tracked on its own lifecycle (Piece_Awake / Piece_OnDestroy
        /// patches below) and checked by distance against its configured radius.
        /// </remarks>
        public static float GetTotalBonus(Vector3 position, CropBuffType type)
        {
            if (_activeBuffPieces.Count == 0) return 0f;

            _seenPieceNamesBuffer.Clear();
            float total = 0f;

            foreach (Piece piece in _activeBuffPieces)
            {
                // Destroyed Unity objects compare equal to null; they are skipped here, and the
                // OnDestroy patch removes them from the list.
                if (piece == null) continue;

                // Placed instances carry a "(Clone)" suffix, so "X(Clone)" becomes "X" to match
                // the registered prefab name.
                string name = piece.name.Replace("(Clone)", "");
                if (!_configs.TryGetValue(name, out CropBuffConfig config)) continue;

                // The radius check comes before the dedup below, so an out-of-range copy never
                // blocks an in-range copy of the same piece.
                if (Vector3.Distance(piece.transform.position, position) > config.Radius) continue;

                // Same-family overlap: only the first instance in range counts, to prevent
                // stacking from several.
                if (!_seenPieceNamesBuffer.Add(name)) continue;

                // Two different pieces in range with growth buffs of 0.2 and 0.3 total 0.5, while
                // two copies of the same 0.2 piece total only 0.2.
                foreach (var buff in config.Buffs)
                {
                    if (buff.Type == type) total += buff.Percent;
                }
            }

            return total;
        }
    }

    [HarmonyPatch(typeof(Piece), "Awake")]
    public static class Piece_Awake_CropBuffTracking_Patch
    {
        [HarmonyPostfix]
        public static void Postfix(Piece __instance)
        {
            string name = __instance.name.Replace("(Clone)", "");
            // Only registered names are tracked, so the list holds buff pieces alone.
            if (CropBuffRegistry.TryGetConfig(name, out _)) CropBuffRegistry.RegisterActiveInstance(__instance);
        }
    }

    [HarmonyPatch(typeof(Piece), "OnDestroy")]
    public static class Piece_OnDestroy_CropBuffTracking_Patch
    {
        [HarmonyPostfix]
        public static void Postfix(Piece __instance)
        {
            CropBuffRegistry.UnregisterActiveInstance(__instance);
        }
    }

    [HarmonyPatch(typeof(Plant), "GetGrowTime")]
    public static class Plant_GetGrowTime_CropBuff_Patch
    {
        [HarmonyPostfix]
        public static void Postfix(Plant __instance, ref float __result)
        {
            // A zero or negative total leaves the grow time untouched.
            float bonus = CropBuffRegistry.GetTotalBonus(__instance.transform.position, CropBuffType.GrowthSpeed);
            if (bonus <= 0f) return;

            float original = __result;
            // The factor is clamped to at least 0.05: 3000s with a 0.5 bonus becomes 1500s, and
            // with a 1.2 bonus it becomes 150s instead of zero or negative.
            __result *= Mathf.Clamp(1f - bonus, 0.05f, 1f);

            if (CropBuffRegistry.DebugLogging)
            {
                Culinary_HorizonsPlugin.Culinary_HorizonsLogger.LogInfo(
                    $"[CropBuff] {__instance.name}: grow time {original:0.0}s -> {__result:0.0}s ({bonus:P0} growth speed)");
            }
        }
    }

    // Debug aid: typing `cropbuffs` in the console prints the current player-position
    // buff totals.
    [HarmonyPatch(typeof(Terminal), "InitTerminal")]
    public static class Terminal_InitTerminal_CropBuffDebugCommand_Patch
    {
        /// <summary>
        /// Static guard so the command is created once, however often InitTerminal runs.
        /// </summary>
        private static bool _registered;

        [HarmonyPostfix]
        public static void Postfix()
        {
            if (_registered) return;
            _registered = true;

            new Terminal.ConsoleCommand(
                "cropbuffs",
                "Shows crop buff bonuses (growth speed / bonus drop chance) at your current position",
                args =>
                {
                    if (Player.m_localPlayer == null) return;

                    Vector3 pos = Player.m_localPlayer.transform.position;
                    float growth = CropBuffRegistry.GetTotalBonus(pos, CropBuffType.GrowthSpeed);
                    float drop = CropBuffRegistry.GetTotalBonus(pos, CropBuffType.BonusDropChance);

                    args.Context.AddString(
                        $"Growth Speed: +{growth:P0}   Bonus Drop Chance: +{drop:P0}");
                });
        }
    }

    [HarmonyPatch(typeof(Pickable), "RPC_Pick")]
    public static class Pickable_RPC_Pick_CropBuff_Patch
    {
        [HarmonyPrefix]
        public static void Prefix(Pickable __instance, ref int bonus)
        {
            // Only the owner of the pickable's ZNetView rolls, so one pick gets one roll.
            if (!__instance.GetComponent<ZNetView>().IsOwner()) return;

            // A total of 0.3 gives a 30% chance; any total of 1 or more always succeeds, because
            // Random.value is below 1.
            float drop = CropBuffRegistry.GetTotalBonus(__instance.transform.position, CropBuffType.BonusDropChance);
            if (drop <= 0f) return;

            // Rolled against the area's chance, and applied as a flat +1 when it succeeds.
            bool rolled = UnityEngine.Random.value < drop;

            if (CropBuffRegistry.DebugLogging)
            {
                Culinary_HorizonsPlugin.Culinary_HorizonsLogger.LogInfo(
                    $"[CropBuff] {__instance.name}: incoming bonus from vanilla roll = {bonus}, " +
                    $"area chance = {drop:P0}, area roll {(rolled ? "SUCCEEDED" : "missed")}");
            }

            if (rolled)
            {
                // The raised bonus is passed into the original RPC_Pick by ref, and the pickable's
                // bonus effect plays at its position.
                bonus += 1;
                __instance.m_bonusEffect.Create(
                    __instance.transform.position,
                    Quaternion.identity, null, 1f, -1, Player.m_localPlayer != null ? Player.m_localPlayer.GetZDOID() : default);
            }
        }
    }

    /// <remarks>
    /// Adds a HoverText to each registered buff prefab that has no Hoverable of its own,
    /// so the piece shows a hover tooltip.
    /// </remarks>
    [HarmonyPatch(typeof(ZNetScene), "Awake")]
    public static class ZNetScene_Awake_CropBuffHoverText_Patch
    {
        [HarmonyPostfix]
        public static void Postfix(ZNetScene __instance)
        {
            // The work runs in a coroutine started on the scene.
            __instance.StartCoroutine(AttachHoverText(__instance));
        }

        private static IEnumerator AttachHoverText(ZNetScene scene)
        {
            // Wait one frame so other prefab setup done during ZNetScene.Awake runs first.
            yield return null;

            foreach (string name in CropBuffRegistry.RegisteredPieceNames)
            {
                GameObject prefab = scene.GetPrefab(name);
                if (prefab == null)
                {
                    Culinary_HorizonsPlugin.Culinary_HorizonsLogger
                        .LogWarning($"[CropBuff] Could not find prefab '{name}' to attach hover text to.");
                    continue;
                }

                // Prefabs that already have any Hoverable are left alone, so their own hover text
                // is not replaced.
                if (prefab.GetComponent<Hoverable>() != null)
                {
                    continue;
                }

                var piece = prefab.GetComponent<Piece>();
                var hoverText = prefab.AddComponent<HoverText>();
                // Uses the Piece's m_name when there is one, otherwise the prefab name.
                hoverText.m_text = piece != null ? piece.m_name : name;
            }
        }
    }

    /// <remarks>
    /// Appends each buff of the hovered piece to its hover text, matched on the prefab name.
    /// </remarks>
    [HarmonyPatch(typeof(HoverText), "GetHoverText")]
    public static class HoverText_GetHoverText_CropBuffTooltip_Patch
    {
        [HarmonyPostfix]
        public static void Postfix(HoverText __instance, ref string __result)
        {
            // Matches on the object's name without "(Clone)", so only HoverText objects named like
            // a registered piece get buff lines.
            string name = __instance.name.Replace("(Clone)", "");
            if (!CropBuffRegistry.TryGetConfig(name, out var config)) return;

            foreach (var buff in config.Buffs)
            {
                // Any buff type other than GrowthSpeed gets the bonus-yield label.
                string effectKey = buff.Type == CropBuffType.GrowthSpeed
                    ? "$culinary_horizons_cropbuff_growth_speed"
                    : "$culinary_horizons_cropbuff_bonus_yield";

                string effectName = Localization.instance.Localize(effectKey);
                __result += $"\n{effectName}: +{buff.Percent:P0}";
            }
        }
    }
}
