/*
 * Lets other code give a product its own burnt item. CookOvercookRegistry keeps a map from product
 * name to burnt item, plus the set of all burnt names. When vanilla SetSlot is about to write its
 * burnt item, the prefix reads the item still in that slot and swaps in the registered burnt item.
 * The IsItemDone prefix in CookingStationFxOrigin.cs treats every name in the burnt set as done.
 * Registration has to happen before a station burns that product.
 */
using HarmonyLib;
using System.Collections.Generic;
namespace Culinary_Horizons
{
	/// <summary>
	/// Allows modders to specify a custom burnt item for a given product.
	/// </summary>
	public static class CookOvercookRegistry
	{
		// original product name -> custom burnt item name
		private static readonly Dictionary<string, string> _overcookProducts =
			new Dictionary<string, string>();
		// Burnt item names we've registered, used by the IsItemDone prefix to identify them.
		private static readonly HashSet<string> _customBurntProductNames =
			new HashSet<string>();
		/// <summary>
		/// Registers a custom burnt item for a product.
		/// </summary>
		/// <param name="cookedOrRawItemName">The name of the cooked or raw item being overcooked.</param>
		/// <param name="customBurntItemName">The name of the burnt item to produce instead of the vanilla burnt item.</param>
		public static void Register(string cookedOrRawItemName, string customBurntItemName)
		{
			// Registering the same product again replaces its burnt item, but the earlier burnt
			// name stays in the set.
			_overcookProducts[cookedOrRawItemName] = customBurntItemName;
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
	/// <summary>
	/// When a slot is about to be set to the vanilla burnt item, replaces it with
	/// the custom burnt item registered in CookOvercookRegistry for the slot's current item.
	/// </summary>
	[HarmonyPatch(typeof(CookingStation), "SetSlot")]
	public static class CookingStation_SetSlot_OvercookPatch
	{
		/// <summary>
		/// Acts only when status is Burnt and itemName is exactly the name of the station's vanilla
		/// overcooked item. In every other case itemName is left unchanged.
		/// </summary>
		[HarmonyPrefix]
		public static void Prefix(CookingStation __instance, int slot, ref string itemName, CookingStation.Status status)
		{
			if (status != CookingStation.Status.Burnt)
				return;
			if (__instance.m_overCookedItem == null)
				return;
			if (itemName != __instance.m_overCookedItem.name)
				return;
			// Reads the slot before SetSlot overwrites it, so currentItem is still the item that
			// is burning. Example: the slot holds "X" and X is registered to "X_burnt", so
			// itemName becomes "X_burnt".
			GetSlot(__instance, slot, out string currentItem, out _, out _, out _);
			if (!string.IsNullOrEmpty(currentItem) &&
				CookOvercookRegistry.TryGetCustomProduct(currentItem, out string customBurntItem))
			{
				itemName = customBurntItem;
			}
		}
		/// <summary>
		/// Matches GetSlot's out-parameter signature and is bound once, when the class is
		/// initialized.
		/// </summary>
		private delegate void GetSlotDelegate(CookingStation instance, int slot,
			out string itemName, out float cookedTime, out CookingStation.Status status, out bool cheated);
		private static readonly GetSlotDelegate GetSlot = AccessTools.MethodDelegate<GetSlotDelegate>(
			AccessTools.Method(typeof(CookingStation), "GetSlot"));
	}
}
