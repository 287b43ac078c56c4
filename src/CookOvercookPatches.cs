using HarmonyLib;
using UnityEngine;

namespace Culinary_Horizons
{
    /// <summary>
    /// Replaces the generic overcooked item with a registered custom burnt item.
    /// CookingStation.GetSlot is called through a cached typed delegate built with
    /// AccessTools.MethodDelegate.
    /// </summary>
    [HarmonyPatch(typeof(CookingStation), "SetSlot")]
    public static class CookingStation_SetSlot_OvercookPatch
    {
        private delegate void GetSlotDelegate(
            CookingStation instance,
            int slot,
            out string itemName,
            out float cookedTime,
            out CookingStation.Status status,
            out bool cheated);

        /// <summary>
        /// Built once when the class loads; this throws at that point if GetSlot's signature no
        /// longer matches the delegate.
        /// </summary>
        private static readonly GetSlotDelegate GetSlot =
            AccessTools.MethodDelegate<GetSlotDelegate>(
                AccessTools.Method(typeof(CookingStation), "GetSlot"));

        [HarmonyPrefix]
        public static void Prefix(CookingStation __instance, int slot, ref string itemName, CookingStation.Status status)
        {
            // Only acts when the station is about to store its generic overcooked item; any other
            // result passes through.
            if (status != CookingStation.Status.Burnt) return;
            if (__instance.m_overCookedItem == null) return;
            if (itemName != __instance.m_overCookedItem.name) return;

            // Reads the slot before SetSlot overwrites it, so slotItemName is still the item that
            // was cooking.
            GetSlot(__instance, slot, out var slotItemName, out _, out _, out _);
            if (string.IsNullOrEmpty(slotItemName)) return;

            if (CookOvercookRegistry.TryGetCustomProduct(slotItemName, out var customBurntName))
            {
                itemName = customBurntName;
            }
        }
    }

    /// <summary>
    /// IsItemDone does not recognize custom burnt product names on its own; this
    /// reports them as done.
    /// </summary>
    [HarmonyPatch(typeof(CookingStation), "IsItemDone")]
    public static class CookingStation_IsItemDone_OvercookPatch
    {
        [HarmonyPrefix]
        public static bool Prefix(string itemName, ref bool __result)
        {
            if (CookOvercookRegistry.IsRegisteredCustomProduct(itemName))
            {
                __result = true;
                // Returning false skips the original IsItemDone, so custom burnt items count as
                // finished and can be taken off.
                return false;
            }
            return true;
        }
    }
}
