/*
 * Lets placed pieces boost crops around them. Other code registers a piece name with a radius and
 * a set of buffs. Postfixes on Piece Awake and OnDestroy keep a list of live instances of
 * registered names, and GetTotalBonus sums the buffs of one type from piece types in range. Plant
 * grow time is shortened by the growth bonus, a pick on the owner may gain one extra bonus yield,
 * a console command prints both totals at the player, and registered prefabs get hover text
 * listing their buffs.
 */
using HarmonyLib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Culinary_Horizons
{
    /// <summary>
    /// What a crop buff raises: a plant's growth speed, or the chance of one bonus yield on a pick.
    /// </summary>
    public enum CropBuffType
    {
        GrowthSpeed,
        BonusDropChance
    }

    /// <summary>
    /// Pairs a buff type with its fractional amount. Being a struct, each config's list holds its
    /// own copies.
    /// </summary>
    public struct CropBuff
    {
        public CropBuffType Type;
        public float Percent; // 0.10 = +10%
        public CropBuff(CropBuffType type, float percent)
        {
            Type = type;
            Percent = percent;
        }
    }
    /// <summary>
    /// Holds a piece's contribution configuration: which buffs it grants and
    /// over what radius. Stored once per registration, shared by every
    /// instance of that piece type rather than duplicated per placed instance.
    /// </summary>
    internal class CropBuffConfig
    {
        public string GroupId;
        public float Radius;
        public List<CropBuff> Buffs;
    }

    public static class CropBuffRegistry
    {
        /// <summary>
        /// Registering a name again replaces its whole config. The buffs array is copied into a new
        /// list, so later edits to the caller's array have no effect. Pieces are tracked only if
        /// their name is registered when they wake, and hover text only for names registered before
        /// ZNetScene wakes.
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
        /// <summary>
        /// Called by a patch when a piece instance spawns into the world, so
        /// GetTotalBonus can query live instances without searching the whole
        /// world every time a plant checks.
        /// </summary>
        internal static void RegisterActiveInstance(Piece piece)
        {
            // The Contains check keeps each instance in the list once.
            if (!_activeBuffPieces.Contains(piece))
                _activeBuffPieces.Add(piece);
        }
        internal static void UnregisterActiveInstance(Piece piece)
        {
            // Removing a piece that is not in the list does nothing.
            _activeBuffPieces.Remove(piece);
        }
        public static bool DebugLogging = false;
        /// <summary>
        /// Total bonus for a given effect type at a world position, summed over
        /// registered piece types with an instance in range; each piece type
        /// counts once.
        /// </summary>
        public static float GetTotalBonus(Vector3 position, CropBuffType type)
        {
            if (_activeBuffPieces.Count == 0) return 0f;
            // The static buffer is cleared and reused on each call. Example: two instances of one
            // piece type, each granting +10% growth, give +10% in total, while that piece plus a
            // different registered piece granting +15% gives +25%.
            _seenPieceNamesBuffer.Clear();
            float total = 0f;
            foreach (var piece in _activeBuffPieces)
            {
                // Destroyed pieces compare equal to null under Unity's overload and are skipped.
                if (piece == null) continue;
                // Placed instances carry a "(Clone)" suffix.
                var name = piece.name.Replace("(Clone)", "");
                if (!_configs.TryGetValue(name, out var config)) continue;
                // Range is checked before the type is marked as seen, so an out-of-range instance
                // does not block an in-range instance of the same type.
                if (Vector3.Distance(piece.transform.position, position) > config.Radius) continue;
                if (!_seenPieceNamesBuffer.Add(name)) continue;
                foreach (var buff in config.Buffs)
                {
                    if (buff.Type == type) total += buff.Percent;
                }
            }
            return total;
        }
        private static readonly Dictionary<string, CropBuffConfig> _configs = new Dictionary<string, CropBuffConfig>();
        private static readonly List<Piece> _activeBuffPieces = new List<Piece>();
        private static readonly HashSet<string> _seenPieceNamesBuffer = new HashSet<string>();
    }
    /// <summary>
    /// Tracks relevant piece instances as they're created/destroyed, since the
    /// query side has no reliable way to enumerate every prefab by name.
    /// </summary>
    [HarmonyPatch(typeof(Piece), "Awake")]
    public static class Piece_Awake_CropBuffTracking_Patch
    {
        [HarmonyPostfix]
        public static void Postfix(Piece __instance)
        {
            // Placed instances are matched by their name with "(Clone)" removed, the same way the
            // query does it.
            var name = __instance.name.Replace("(Clone)", "");
            if (CropBuffRegistry.TryGetConfig(name, out _))
                CropBuffRegistry.RegisterActiveInstance(__instance);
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
    /// <summary>
    /// Shortens a plant's grow time based on nearby GrowthSpeed-granting pieces.
    /// </summary>
    [HarmonyPatch(typeof(Plant), "GetGrowTime")]
    public static class Plant_GetGrowTime_CropBuff_Patch
    {
        [HarmonyPostfix]
        public static void Postfix(Plant __instance, ref float __result)
        {
            var bonus = CropBuffRegistry.GetTotalBonus(__instance.transform.position, CropBuffType.GrowthSpeed);
            if (bonus <= 0f) return;
            var originalTime = __result;
            // Example: a bonus of 0.25 turns 4000 s into 3000 s. Any bonus of 0.95 or more clamps
            // the factor at 0.05, so grow time never drops below 5% of vanilla.
            __result *= Mathf.Clamp(1f - bonus, 0.05f, 1f);
            if (CropBuffRegistry.DebugLogging)
            {
                Culinary_HorizonsPlugin.Culinary_HorizonsLogger.LogInfo($"[CropBuff] {__instance.name}: grow time {originalTime:0.0}s -> {__result:0.0}s ({bonus:P0} growth speed)");
            }
        }
    }
    [HarmonyPatch(typeof(Terminal), "InitTerminal")]
    public static class Terminal_InitTerminal_CropBuffDebugCommand_Patch
    {
        /// <summary>
        /// The flag keeps the command from being created more than once, even if InitTerminal runs
        /// again.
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
                    // Prints nothing when there is no local player.
                    if (Player.m_localPlayer == null) return;
                    var pos = Player.m_localPlayer.transform.position;
                    var growth = CropBuffRegistry.GetTotalBonus(pos, CropBuffType.GrowthSpeed);
                    var bonus = CropBuffRegistry.GetTotalBonus(pos, CropBuffType.BonusDropChance);
                    args.Context.AddString($"Growth Speed: +{growth:P0}   Bonus Drop Chance: +{bonus:P0}");
                });
        }
    }
    /// <summary>
    /// Grants an extra harvest yield based on nearby BonusDropChance-granting
    /// pieces by raising the bonus count of the pick on the owner.
    /// </summary>
    [HarmonyPatch(typeof(Pickable), "RPC_Pick")]
    public static class Pickable_RPC_Pick_CropBuff_Patch
    {
        [HarmonyPrefix]
        public static void Prefix(Pickable __instance, ref int bonus)
        {
            // Only the owner of the pickable rolls, so one pick gets a single area roll.
            if (!__instance.GetComponent<ZNetView>().IsOwner()) return;
            var chance = CropBuffRegistry.GetTotalBonus(__instance.transform.position, CropBuffType.BonusDropChance);
            if (chance <= 0f) return;
            // Random.value lies between 0 and 1, so any chance above 1 always succeeds. Example: a
            // chance of 0.3 with a roll of 0.2 succeeds and bonus goes up by 1.
            var roll = Random.value;
            var success = roll < chance;
            if (CropBuffRegistry.DebugLogging)
            {
                Culinary_HorizonsPlugin.Culinary_HorizonsLogger.LogInfo(
                    $"[CropBuff] {__instance.name}: incoming bonus from vanilla roll = {bonus}, " +
                    $"area chance = {chance:P0}, area roll {(success ? "SUCCEEDED" : "missed")}");
            }
            if (success)
            {
                bonus += 1;
                // Plays the pickable's own bonus effect at its position to show the extra yield.
                __instance.m_bonusEffect.Create(__instance.transform.position, Quaternion.identity, null, 1f, -1, Player.m_localPlayer != null ? Player.m_localPlayer.GetZDOID() : default);
            }
        }
    }
    /// <summary>
    /// Adds a HoverText to every registered piece prefab that has no Hoverable
    /// of its own, so its buffs can be listed when hovering over it.
    /// </summary>
    [HarmonyPatch(typeof(ZNetScene), "Awake")]
    public static class ZNetScene_Awake_CropBuffHoverText_Patch
    {
        [HarmonyPostfix]
        public static void Postfix(ZNetScene __instance)
        {
            // The work runs in a coroutine so it can wait one frame before looking up prefabs.
            __instance.StartCoroutine(AttachHoverText(__instance));
        }
        private static IEnumerator AttachHoverText(ZNetScene scene)
        {
            yield return null; // let the rest of ZNetScene.Awake finish first
            foreach (var pieceName in CropBuffRegistry.RegisteredPieceNames)
            {
                var prefab = scene.GetPrefab(pieceName);
                if (prefab == null)
                {
                    Culinary_HorizonsPlugin.Culinary_HorizonsLogger.LogWarning(
                        $"[CropBuff] Could not find prefab '{pieceName}' to attach hover text to.");
                    continue;
                }
                if (prefab.GetComponent<Hoverable>() != null) continue; // has its own hover handling, don't add another
                var piece = prefab.GetComponent<Piece>();
                var hover = prefab.AddComponent<HoverText>();
                // Shows the Piece's m_name when the prefab has a Piece, and the registered prefab
                // name otherwise.
                hover.m_text = piece != null ? piece.m_name : pieceName;
            }
        }
    }
    [HarmonyPatch(typeof(HoverText), "GetHoverText")]
    public static class HoverText_GetHoverText_CropBuffTooltip_Patch
    {
        [HarmonyPostfix]
        public static void Postfix(HoverText __instance, ref string __result)
        {
            // Runs for every HoverText whose object name, with "(Clone)" removed, is registered,
            // whether the HoverText was added above or was already on the prefab.
            var name = __instance.name.Replace("(Clone)", "");
            if (!CropBuffRegistry.TryGetConfig(name, out var config)) return;
            foreach (var buff in config.Buffs)
            {
                // Any buff type other than GrowthSpeed uses the bonus-yield key.
                var key = buff.Type == CropBuffType.GrowthSpeed
                    ? "$culinary_horizons_cropbuff_growth_speed"
                    : "$culinary_horizons_cropbuff_bonus_yield";
                var suffix = Localization.instance.Localize(key);
                // The P0 format prints the fraction as a whole percent, so 0.15 is shown as +15%.
                __result += $"\n{suffix}: +{buff.Percent:P0}";
            }
        }
    }
}
