using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace Culinary_Horizons
{
    /// <summary>
    /// Defines a single meat type and min/max quantity rolled when the sack is consumed.
    /// </summary>
    public class SackLootEntry
    {
        /// <summary>
        /// Must match an ObjectDB item prefab name exactly, or GiveItem skips this entry.
        /// </summary>
        public string PrefabName;
        /// <summary>
        /// Both bounds are inclusive; MaxAmount should be at least MinAmount.
        /// </summary>
        public int MinAmount;
        public int MaxAmount;

        public SackLootEntry(string prefabName, int minAmount, int maxAmount)
        {
            PrefabName = prefabName;
            MinAmount = minAmount;
            MaxAmount = maxAmount;
        }
    }

    /// <summary>
    /// Core logic for opening loot sacks. Kept separate from patches.
    /// </summary>
    public static class LootSackSystem
    {
        /// <summary>
        /// Returns the prefab name of an ItemData, or null if unknown.
        /// </summary>
        internal static string GetPrefabName(ItemDrop.ItemData item)
        {
            return (item?.m_dropPrefab != null) ? item.m_dropPrefab.name : null;
        }

        /// <summary>
        /// All recognised loot sacks and their loot tables.
        /// Keyed by the sack's prefab name.
        /// </summary>
        public static readonly Dictionary<string, List<SackLootEntry>> Sacks = new Dictionary<string, List<SackLootEntry>>
        {
            {
                "giantspouch",
                new List<SackLootEntry>
                {
                    new SackLootEntry("RawMeat",    3, 5),
                    new SackLootEntry("DeerMeat",   2, 3),
                    new SackLootEntry("BjornMeat",  0, 2),
                }
            },
            {
                "berzerkerbag",
                new List<SackLootEntry>
                {
                    new SackLootEntry("WolfMeat",   3, 5),
                    new SackLootEntry("LoxMeat",    3, 4),
                    new SackLootEntry("BjornMeat",  2, 3),
                }
            },
        };

        /// <summary>
        /// Opens the given sack item: rolls meat and spawns it directly into the player's inventory,
        /// removes the sack from the inventory, and shows a message.
        /// </summary>
        public static void OpenSack(Player player, Inventory inventory, ItemDrop.ItemData sackItem, List<SackLootEntry> lootTable)
        {
            // Any null argument leaves the sack untouched and gives nothing.
            if (player == null || inventory == null || sackItem == null || lootTable == null)
                return;

            foreach (var entry in lootTable)
            {
                // UnityEngine.Random.Range with ints excludes the max, so +1 makes MaxAmount
                // reachable; a 3..5 entry yields 3, 4 or 5. A MinAmount of 0 can roll zero and
                // then nothing is given.
                int amount = UnityEngine.Random.Range(entry.MinAmount, entry.MaxAmount + 1);
                GiveItem(player, entry.PrefabName, amount);
            }

            // Play effect and sfx if assigned on the item prefab
            sackItem.m_shared?.m_triggerEffect?.Create(player.transform.position, player.transform.rotation);

            // Remove the sack from inventory
            inventory.RemoveItem(sackItem, 1);

            player.Message(MessageHud.MessageType.Center, "Opening Bag...");
        }

        private static void GiveItem(Player player, string prefabName, int amount)
        {
            // Unknown prefab names are logged and skipped; the other entries in the loot table are
            // still given.
            GameObject prefab = ObjectDB.instance.GetItemPrefab(prefabName);
            if (prefab == null)
            {
                UnityEngine.Debug.LogWarning($"[Culinary_Horizons] LootSack: prefab '{prefabName}' not found in ObjectDB.");
                return;
            }

            ItemDrop itemDrop = prefab.GetComponent<ItemDrop>();
            if (itemDrop == null)
                return;

            // Clamped to at least 1 so a prefab reporting a zero stack size cannot stall the loop
            // below; e.g. 7 meat with max stack 5 gives stacks of 5 and 2.
            int stackSize = Mathf.Max(1, itemDrop.m_itemData.m_shared.m_maxStackSize);
            int remaining = amount;

            // Give in stacks, falling back to drop beside player if inventory is full
            while (remaining > 0)
            {
                int toGive = Mathf.Min(remaining, stackSize);
                // Each stack gets its own clone so the prefab's shared ItemData is never mutated
                // or placed in an inventory.
                ItemDrop.ItemData data = itemDrop.m_itemData.Clone();
                data.m_stack = toGive;
                // The clone's drop prefab is set so the spawned meat still resolves to its prefab
                // name, as GetPrefabName expects.
                data.m_dropPrefab = prefab;
                data.m_quality = 1;

                bool added = player.GetInventory().AddItem(data);
                if (!added)
                {
                    // Inventory full: the stack is dropped one unit in front of the player so no
                    // rolled meat is lost.
                    ItemDrop.DropItem(data, toGive, player.transform.position + player.transform.forward, player.transform.rotation);
                }

                remaining -= toGive;
            }
        }
    }

    /// <summary>
    /// Intercepts Humanoid.UseItem so that loot sacks open instead of
    /// being consumed as food.
    /// </summary>
    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.UseItem), new[] { typeof(Inventory), typeof(ItemDrop.ItemData), typeof(bool) })]
    public static class LootSack_UseItem_Patch
    {
        private static bool Prefix(Humanoid __instance, Inventory inventory, ItemDrop.ItemData item, bool fromInventoryGui)
        {
            string prefabName = LootSackSystem.GetPrefabName(item);
            // Lookup is by drop prefab name, so items without a drop prefab always fall through to
            // vanilla UseItem.
            if (prefabName == null || !LootSackSystem.Sacks.TryGetValue(prefabName, out var lootTable))
                return true; // Not a loot sack — run original UseItem

            var player = __instance as Player;
            if (player != null)
            {
                LootSackSystem.OpenSack(player, inventory, item, lootTable);
            }

            // Returned even when the user is not a Player, so a non-player Humanoid never eats a
            // sack either.
            return false; // Block vanilla food consumption
        }
    }
}
