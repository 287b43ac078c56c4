/*
 * Turns certain items into bags that, when used, give random amounts of food ingredients. The
 * UseItem prefix checks the used item's drop prefab name against the Sacks table, and on a match
 * OpenSack rolls each entry, adds the items in stack-sized chunks and consumes one bag. Items not
 * in the table fall through to the game's normal UseItem.
 */
using HarmonyLib;
using System.Collections.Generic;
using UnityEngine;

namespace Culinary_Horizons
{
    // -------------------------------------------------------
    //  DATA
    // -------------------------------------------------------
    public class SackLootEntry
    {
        /// <summary>
        /// Must match an ObjectDB item prefab name. Otherwise GiveItem logs a warning and skips the
        /// entry.
        /// </summary>
        public string PrefabName;
        /// <summary>
        /// Both bounds are inclusive. A minimum of 0 means the entry may give nothing.
        /// </summary>
        public int    MinAmount;
        public int    MaxAmount;

        public SackLootEntry(string prefabName, int minAmount, int maxAmount)
        {
            PrefabName = prefabName;
            MinAmount  = minAmount;
            MaxAmount  = maxAmount;
        }
    }

    /// <summary>
    /// Defines loot sacks and the logic to open them.
    /// 
    /// Usage:
    ///   - Add entries to LootSackSystem.Sacks
    ///   - Key = item prefabName, Value = loot table
    ///   - Every entry in the table is given once per opened bag
    /// 
    /// Note:
    ///   Each entry's amount is rolled between MinAmount and MaxAmount (inclusive)
    ///   every time a sack is opened.
    /// </summary>
    public static class LootSackSystem
    {
        // Registry: bagPrefabName -> loot table
        public static readonly Dictionary<string, List<SackLootEntry>> Sacks =
            new Dictionary<string, List<SackLootEntry>>
            {
                {
                    "giantspouch",
                    new List<SackLootEntry>
                    {
                        new SackLootEntry("RawMeat",   3, 5),
                        new SackLootEntry("DeerMeat",  2, 3),
                        new SackLootEntry("BjornMeat", 0, 2),
                    }
                },
                {
                    "berzerkerbag",
                    new List<SackLootEntry>
                    {
                        new SackLootEntry("WolfMeat",   3, 5),
                        new SackLootEntry("LoxMeat",  3, 4),
                        new SackLootEntry("BjornMeat", 2, 3)
                    }
                },
                {
                    "krigensstash",
                    new List<SackLootEntry>
                    {
                        new SackLootEntry("Lingonberry", 3, 4),
                        new SackLootEntry("OatSeeds",    2, 3),
                        new SackLootEntry("PoteitrSeeds",0, 2),
                    }
                }
            };

        // ----------------------------------------------------------------

        internal static string GetPrefabName(ItemDrop.ItemData item) =>
            item?.m_dropPrefab != null ? item.m_dropPrefab.name : null;

        // ----------------------------------------------------------------
        // Called by the UseItem patch when a sack is used
        // ----------------------------------------------------------------
        public static void OpenSack(Player player, Inventory inventory, ItemDrop.ItemData sackItem, List<SackLootEntry> lootTable)
        {
            // Returns before anything is given or consumed if any argument is missing.
            if (player == null || inventory == null || sackItem == null || lootTable == null) return;

            // Give each loot table entry
            foreach (var entry in lootTable)
            {
                // The integer Random.Range excludes its upper bound, hence the + 1. Example: 3 and
                // 5 roll 3, 4 or 5. A roll of 0 gives nothing, because GiveItem's loop does not
                // run.
                int amount = UnityEngine.Random.Range(entry.MinAmount, entry.MaxAmount + 1);
                GiveItem(player, entry.PrefabName, amount);
            }

            // Play the sack's own trigger effect (open sound / particle)
            sackItem.m_shared?.m_triggerEffect?.Create(
                player.transform.position, player.transform.rotation);

            // Only one bag is taken from the stack, after its loot has been handed out.
            inventory.RemoveItem(sackItem, 1);
            player.Message(MessageHud.MessageType.Center, "Opening Bag...");
        }

        /// <summary>
        /// Adds <paramref name="amount"/> of the named prefab to the player's inventory at quality 1,
        /// split into chunks of at most the item's max stack size. Chunks that don't fit are dropped
        /// in front of the player.
        /// </summary>
        private static void GiveItem(Player player, string prefabName, int amount)
        {
            GameObject prefab = ObjectDB.instance.GetItemPrefab(prefabName);
            if (prefab == null)
            {
                Debug.LogWarning($"[Culinary_Horizons] LootSack: prefab '{prefabName}' not found in ObjectDB.");
                return;
            }

            ItemDrop drop = prefab.GetComponent<ItemDrop>();
            if (drop == null) return;

            // The floor of 1 keeps the loop finite for an item whose max stack size is 0.
            int stackSize = Mathf.Max(1, drop.m_itemData.m_shared.m_maxStackSize);
            int remaining = amount;

            while (remaining > 0)
            {
                // Example: 5 items with a max stack of 2 are given as 2, 2 and 1.
                int chunk = Mathf.Min(remaining, stackSize);

                // Each chunk is a clone, so the prefab's template ItemData is left unchanged.
                ItemDrop.ItemData items = drop.m_itemData.Clone();
                items.m_stack      = chunk;
                // Setting the drop prefab lets the added item be tied back to its prefab later,
                // for example when it is dropped.
                items.m_dropPrefab = prefab;
                items.m_quality    = 1;

                if (!player.GetInventory().AddItem(items))
                {
                    // Inventory full - drop it at the player's feet instead.
                    ItemDrop.DropItem(items, chunk, player.transform.position + player.transform.forward, player.transform.rotation);
                }

                remaining -= chunk;
            }
        }
    }

    // -------------------------------------------------------
    //  HARMONY PATCH  (entry point)
    // -------------------------------------------------------
    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.UseItem), new[] { typeof(Inventory), typeof(ItemDrop.ItemData), typeof(bool) })]
    public static class LootSack_UseItem_Patch
    {
        // Returning true runs the original UseItem. Returning false skips it.
        private static bool Prefix(Humanoid __instance,
            Inventory inventory, ItemDrop.ItemData item, bool fromInventoryGui)
        {
            string name = LootSackSystem.GetPrefabName(item);
            if (name == null || !LootSackSystem.Sacks.TryGetValue(name, out var lootTable))
                return true; // Not a sack - run normal UseItem.

            // Only a Player opens the bag. For any other Humanoid the item is neither opened nor
            // used.
            if (__instance is Player player)
            {
                LootSackSystem.OpenSack(player, inventory ?? player.GetInventory(), item, lootTable);
            }

            return false; // Never cook/eat a sack.
        }
    }
}
