/*
 * Gives chosen tools a chance of one extra crop per harvest, shows that chance on the tool's
 * tooltip, and adds a console command to inspect it. Register stores a summed percent per prefab
 * name and clears every derived lookup, so the lookups are rebuilt lazily. Harvesting reads the
 * picker's hand hashes from the player's ZDO and maps them to prefab names through a per-hash
 * cache. Tooltips match items by shared name instead, resolved from ObjectDB with a once-a-second
 * retry until every registered prefab is found.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace Culinary_Horizons
{
    /// <summary>
    /// Registers a per-item "+X% bonus crop yield chance" for specific weapons/tools. Call from your
    /// mod's own plugin Awake, e.g.
    ///
    ///     CropToolRegistry.Register("TaperAxe", new CropBuff(CropBuffType.BonusDropChance, 0.10f));
    ///
    /// Only BonusDropChance buffs are supported; others are ignored with a warning. The bonus applies
    /// when the tool is held in either hand, and the item's hover tooltip shows it.
    ///
    /// Changing the percentage:
    /// just call Register again with the new value - it overwrites the same entry, e.g.
    ///
    ///     CropToolRegistry.Register("TaperAxe", new CropBuff(CropBuffType.BonusDropChance, 0.25f));
    ///
    /// Also useful for diagnosing at any time in-game: type "croptools" in the dev console to see
    /// the current held-tool bonus plus each registered prefab's resolution status.
    /// </summary>
    public static class CropToolRegistry
    {
        /// <summary>
        /// Source of truth: prefab name to summed chance, where 0.10 means 10%. Every other lookup
        /// is derived from it.
        /// </summary>
        private static readonly Dictionary<string, float> _bonusByPrefab = new Dictionary<string, float>();
        /// <summary>
        /// Caches the bonus per visible item hash, including 0 for unregistered items, so repeated
        /// harvests skip the ObjectDB lookup.
        /// </summary>
        private static readonly Dictionary<int, float> _bonusByVisibleHash = new Dictionary<int, float>();
        /// <summary>
        /// Shared item name to bonus, used by the tooltip, whose ItemData may carry no prefab
        /// reference.
        /// </summary>
        private static readonly Dictionary<string, float> _bonusBySharedName = new Dictionary<string, float>();
        private static readonly HashSet<string> _resolvedPrefabs = new HashSet<string>();
        /// <summary>
        /// Never cleared by Register, so each missing prefab logs its warning once per session.
        /// </summary>
        private static readonly HashSet<string> _warnedPrefabs = new HashSet<string>();
        /// <summary>
        /// Unscaled time before which ResolveNames will not retry. Zero allows an immediate
        /// attempt.
        /// </summary>
        private static float _nextResolveAttempt;

        internal static bool HasAny => _bonusByPrefab.Count > 0;

        /// <summary>
        /// Example: buffs of 0.10 and 0.05 store 0.15. Passing no supported buffs stores 0, which
        /// keeps HasAny true but makes TryGetItemBonus report no bonus.
        /// </summary>
        public static void Register(string itemPrefabName, params CropBuff[] buffs)
        {
            float total = 0f;
            foreach (var b in buffs)
            {
                if (b.Type != CropBuffType.BonusDropChance)
                {
                    Culinary_HorizonsPlugin.Culinary_HorizonsLogger?.LogWarning(
                        $"[CropBuff] CropToolRegistry.Register('{itemPrefabName}'): {b.Type} is not supported " +
                        $"for tools (only BonusDropChance) - ignoring it.");
                    continue;
                }
                total += b.Percent;
            }
            _bonusByPrefab[itemPrefabName] = total;
            // Rebuild lazily on the next lookup - the prefab itself might not exist yet at Awake time.
            _bonusByVisibleHash.Clear();
            _bonusBySharedName.Clear();
            _resolvedPrefabs.Clear();
            _nextResolveAttempt = 0f;
        }

        // Maps each registered prefab to its item's shared name, so any ItemData (including tooltip
        // data without a prefab reference) can be matched. Retries at most once a second until every
        // registered prefab is found in ObjectDB.
        private static void ResolveNames()
        {
            // Register empties the resolved set whenever it adds or changes an entry, so equal
            // counts mean every registered prefab has been mapped.
            if (_resolvedPrefabs.Count >= _bonusByPrefab.Count) return;
            if (ObjectDB.instance == null || Time.unscaledTime < _nextResolveAttempt) return;

            bool allFound = true;
            foreach (var kv in _bonusByPrefab)
            {
                if (_resolvedPrefabs.Contains(kv.Key)) continue;
                // A prefab is treated as found only if it exists and has an ItemDrop, because the
                // shared name comes from that component.
                GameObject go = ObjectDB.instance.GetItemPrefab(kv.Key);
                ItemDrop drop = go != null ? go.GetComponent<ItemDrop>() : null;
                if (drop == null)
                {
                    allFound = false;
                    if (_warnedPrefabs.Add(kv.Key))
                    {
                        Culinary_HorizonsPlugin.Culinary_HorizonsLogger?.LogWarning(
                            $"[CropBuff] Could not find item prefab '{kv.Key}' in ObjectDB for its tool buff " +
                            $"(will keep retrying quietly).");
                    }
                    continue;
                }
                _bonusBySharedName[drop.m_itemData.m_shared.m_name] = kv.Value;
                _resolvedPrefabs.Add(kv.Key);
            }
            // The retry delay applies only while some prefab is still missing. Once all are found,
            // the count check above stops further work.
            if (!allFound) _nextResolveAttempt = Time.unscaledTime + 1f;
        }

        /// <summary>
        /// Any item whose shared name equals a registered tool's shared name gets that tool's
        /// bonus. A stored bonus of 0 returns false.
        /// </summary>
        internal static bool TryGetItemBonus(ItemDrop.ItemData item, out float percent)
        {
            percent = 0f;
            if (_bonusByPrefab.Count == 0 || item == null || item.m_shared == null) return false;
            ResolveNames();
            return _bonusBySharedName.TryGetValue(item.m_shared.m_name, out percent) && percent > 0f;
        }

        private static float BonusForVisibleItem(int hash)
        {
            // A hash of 0 means an empty hand.
            if (hash == 0) return 0f;
            if (_bonusByVisibleHash.TryGetValue(hash, out float cached)) return cached;
            // Failures are not cached, so a hash seen before ObjectDB or the prefab is available
            // is looked up again later.
            if (ObjectDB.instance == null) return 0f;
            GameObject go = ObjectDB.instance.GetItemPrefab(hash);
            if (go == null) return 0f;
            _bonusByPrefab.TryGetValue(go.name, out float bonus); // 0 if not registered at all
            _bonusByVisibleHash[hash] = bonus;
            return bonus;
        }

        /// <summary>
        /// Sum of registered tool bonuses across both hands, read from the visible right/left item
        /// hashes stored on the player's ZDO.
        /// </summary>
        public static float GetEquippedBonus(Player player)
        {
            // A null player, which FindPlayerBySessionId returns for an unknown sender, yields 0.
            if (player == null || _bonusByPrefab.Count == 0) return 0f;
            ZDOMan zdoMan = ZDOMan.instance;
            if (zdoMan == null) return 0f;
            ZDO vis = zdoMan.GetZDO(player.GetZDOID());
            if (vis == null) return 0f;
            int rightHash = vis.GetInt(ZDOVars.s_rightItem, 0);
            int leftHash = vis.GetInt(ZDOVars.s_leftItem, 0);
            float total = BonusForVisibleItem(rightHash);
            // An equal hash in both hands is counted once. Example: a right-hand tool at 0.10 with
            // an unregistered left item gives 0.10, and two different registered tools at 0.10 and
            // 0.05 give 0.15.
            if (leftHash != rightHash) total += BonusForVisibleItem(leftHash);
            return total;
        }

        /// <summary>
        /// Matches the RPC sender against the UserID part of each player's ZDOID.
        /// </summary>
        internal static Player FindPlayerBySessionId(long sessionId)
        {
            foreach (var p in Player.GetAllPlayers())
            {
                if (p != null && p.GetZDOID().UserID == sessionId) return p;
            }
            return null;
        }

        internal static IEnumerable<string> DescribeRegistrations()
        {
            ResolveNames();
            foreach (var kv in _bonusByPrefab)
            {
                string state = _resolvedPrefabs.Contains(kv.Key) ? "resolved" : "NOT FOUND in ObjectDB";
                yield return $"  {kv.Key}: +{kv.Value:P0} bonus crop yield chance ({state})";
            }
        }
    }

    /// <summary>
    /// Rolls the held tool's bonus chance once per harvest on the pickable's owner and adds +1 crop
    /// yield on success.
    /// </summary>
    [HarmonyPatch(typeof(Pickable), "RPC_Pick")]
    public static class Pickable_RPC_Pick_CropToolBuff_Patch
    {
        [HarmonyPrefix]
        public static void Prefix(Pickable __instance, long sender, ref int bonus, ZNetView ___m_nview, bool ___m_picked)
        {
            if (!CropToolRegistry.HasAny) return;
            // Runs only on the pickable's owner and only before it is marked picked, so each
            // harvest is rolled once and not again by other peers.
            if (___m_picked || !___m_nview.IsOwner()) return;

            Player picker = CropToolRegistry.FindPlayerBySessionId(sender);
            float toolBonus = CropToolRegistry.GetEquippedBonus(picker);
            // Any positive bonus implies a picker was found, so the picker uses below cannot see
            // null.
            if (toolBonus <= 0f) return;

            // Random.value is in [0,1], so a 0.10 bonus succeeds about one harvest in ten.
            bool rollSuccess = Random.value < toolBonus;

            if (CropBuffRegistry.DebugLogging)
            {
                Culinary_HorizonsPlugin.Culinary_HorizonsLogger.LogInfo(
                    $"[CropBuff] {__instance.name}: incoming bonus = {bonus}, " +
                    $"tool chance = {toolBonus:P0} (picker: {picker.GetPlayerName()}), " +
                    $"tool roll {(rollSuccess ? "SUCCEEDED" : "missed")}");
            }

            if (rollSuccess)
            {
                // The original RPC_Pick receives the raised bonus through the ref parameter and
                // adds the extra crop itself.
                bonus += 1;
                __instance.m_bonusEffect.Create(
                    __instance.transform.position, Quaternion.identity, null, 1f, -1, picker.GetZDOID());
            }
        }
    }

    /// <summary>
    /// Shows the tool's own bonus right on its hover tooltip.
    /// </summary>
    [HarmonyPatch(typeof(ItemDrop.ItemData), nameof(ItemDrop.ItemData.GetTooltip), new System.Type[] { typeof(ItemDrop.ItemData), typeof(int), typeof(bool), typeof(float), typeof(int), typeof(bool) })]
    public static class ItemData_GetTooltip_CropToolBuff_Patch
    {
        [HarmonyPostfix]
        public static void Postfix(ItemDrop.ItemData item, ref string __result)
        {
            if (!CropToolRegistry.TryGetItemBonus(item, out float percent)) return;
            // Example: a percent of 0.125 is shown as +12.5%, and 0.10 as +10%.
            __result += $"\n\n$culinary_horizons_cropbuff_bonus_yield: <color=orange>+{percent * 100f:0.##}%</color>";
        }
    }

    /// <summary>
    /// Dev console command to inspect the tool bonus + registration state.
    /// </summary>
    [HarmonyPatch(typeof(Terminal), nameof(Terminal.InitTerminal))]
    public static class Terminal_InitTerminal_CropToolDebugCommand_Patch
    {
        private static bool _registered;

        [HarmonyPostfix]
        public static void Postfix()
        {
            // The flag keeps a second InitTerminal call from creating the command again.
            if (_registered) return;
            _registered = true;

            new Terminal.ConsoleCommand("croptools", "Shows the crop buff bonus from the tools you're holding and " +
                                                     "which registered tools resolved", args =>
            {
                if (Player.m_localPlayer == null) return;
                float bonus = CropToolRegistry.GetEquippedBonus(Player.m_localPlayer);
                args.Context.AddString($"Held tool bonus crop yield chance: +{bonus:P0}");
                foreach (string line in CropToolRegistry.DescribeRegistrations()) args.Context.AddString(line);
            });
        }
    }
}
