using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace Culinary_Horizons
{
    /// <summary>
    /// Single source of truth for item overcook redirection.
    ///
    ///   Register(cookedOrRawItemName, customBurntItemName)
    ///
    /// When a slot holding the registered item burns, the cooking station produces
    /// the custom burnt item instead of the generic m_overCookedItem prefab.
    /// Lookup is keyed on the slot's item name string.
    ///
    /// _customBurntProductNames additionally lets IsItemDone stay true for custom
    /// burnt products even though they are not in the station's recipe list.
    /// </summary>
    public static class CookOvercookRegistry
    {
        private static readonly Dictionary<string, string> _overcookProducts = new Dictionary<string, string>();
        private static readonly HashSet<string> _customBurntProductNames = new HashSet<string>();

        public static void Register(string cookedOrRawItemName, string customBurntItemName)
        {
            // A later Register for the same source name replaces the earlier target, but the old
            // target stays in the burnt set.
            _overcookProducts[cookedOrRawItemName] = customBurntItemName;
            // The set keeps IsItemDone true for every target registered, even one later replaced.
            _customBurntProductNames.Add(customBurntItemName);
        }

        public static bool TryGetCustomProduct(string cookedOrRawItemName, out string customBurntItemName)
        {
            return _overcookProducts.TryGetValue(cookedOrRawItemName, out customBurntItemName);
        }

        public static bool IsRegisteredCustomProduct(string itemName)
        {
            return _customBurntProductNames.Contains(itemName);
        }
    }
}
