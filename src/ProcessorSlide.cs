/*
 * Changes when a fuelless processor station, one that uses fuel but has no fuel item, reports
 * itself full. Per-station State is built on first use and cached weakly, and Max Fuel, clamped to
 * the slot count, becomes the number of occupied slots needed. UpdateVisual ticks and slot-visual
 * RPCs recompute a cached Slide flag from the slot strings in the ZDO, and the IsStationFull
 * prefix returns that flag instead of running vanilla. Init binds the private members once. If
 * binding fails, the three patches are not applied, and if a refresh throws, Faulted sends
 * IsStationFull back to vanilla until a refresh succeeds.
 */
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
namespace Culinary_Horizons
{
    internal static class ProcessorSlide
    {
        /// <summary>
        /// _initDone ensures binding is attempted only once, and _ready records whether that
        /// attempt succeeded.
        /// </summary>
        private static bool _initDone;
        private static bool _ready;
        private static AccessTools.FieldRef<CookingStation, ZNetView> _nviewRef;
        private static Func<CookingStation, string, bool> _isItemDone;
        private static readonly ManualLogSource Log = BepInEx.Logging.Logger.CreateLogSource("ProcessorSlide");
        /// <summary>
        /// Weak keys let the state of destroyed stations be collected without any explicit removal.
        /// </summary>
        private static readonly ConditionalWeakTable<CookingStation, State> Cache =
            new ConditionalWeakTable<CookingStation, State>();
        /// <summary>
        /// Key strings for the first 16 slots are built once, so ticks don't concatenate them.
        /// SlotKey builds the key for any higher index.
        /// </summary>
        private static readonly string[] SlotKeys = new string[]
        {
            "slot0", "slot1", "slot2", "slot3", "slot4", "slot5", "slot6", "slot7",
            "slot8", "slot9", "slot10", "slot11", "slot12", "slot13", "slot14", "slot15"
        };

        private static bool LogsEnabled =>
            Culinary_HorizonsPlugin.IsLogEnabled(Culinary_HorizonsPlugin.LogCategory.CookingStationSlide);

        /// <summary>
        /// Only the first call tries to bind. Later calls, such as each patch's Prepare, return the
        /// stored result without retrying.
        /// </summary>
        internal static bool Init()
        {
            if (_initDone) return _ready;
            _initDone = true;
            try
            {
                _nviewRef = AccessTools.FieldRefAccess<CookingStation, ZNetView>("m_nview");
                MethodInfo isItemDone = AccessTools.Method(typeof(CookingStation), "IsItemDone", new Type[] { typeof(string) });
                if (isItemDone == null) throw new MissingMethodException("CookingStation.IsItemDone(string) not found");
                _isItemDone = AccessTools.MethodDelegate<Func<CookingStation, string, bool>>(isItemDone);
                _ready = true;
                if (LogsEnabled) Log.LogInfo("Slide patch ready (bound CookingStation.m_nview and IsItemDone).");
            }
            catch (Exception e)
            {
                if (LogsEnabled)
                    Log.LogError("Slide patch DISABLED, could not bind game members, vanilla IsStationFull is unchanged: " + e);
            }
            return _ready;
        }

        internal static State Get(CookingStation s)
        {
            return Cache.TryGetValue(s, out var st) ? st : Register(s);
        }

        /// <summary>
        /// IsProcessor and Required are decided once per station and then stay cached, so later
        /// changes to the station's fuel fields are not picked up.
        /// </summary>
        private static State Register(CookingStation s)
        {
            var st = new State { IsProcessor = IsFuellessProcessor(s) };
            if (st.IsProcessor)
            {
                int slots = s.m_slots.Length;
                int maxFuel = s.m_maxFuel;
                // Example: with 4 slots, Max Fuel 10 gives Required 4 plus a warning, and Max Fuel
                // 0 gives Required 1.
                st.Required = Mathf.Clamp(maxFuel, 1, slots);
                if (st.Required != maxFuel)
                {
                    if (LogsEnabled)
                        Log.LogWarning($"[{Id(s)}] Max Fuel is {maxFuel} but the slide threshold must be 1..{slots} (slot count), using {st.Required}.");
                }
                else if (LogsEnabled)
                {
                    Log.LogInfo($"[{Id(s)}] processor registered: {slots} slots, slides at {st.Required} occupied (Max Fuel).");
                }
            }
            // Get only reaches Register on a cache miss, so Add never meets an existing key from
            // this path.
            Cache.Add(s, st);
            return st;
        }

        internal static void OnTick(CookingStation s, bool fireLit)
        {
            var st = Get(s);
            if (!st.IsProcessor) return;
            // With the fire out, a refresh runs only if Slide is on or the station is Faulted, so
            // the flag can be switched off or recover. Unlit idle stations skip the work.
            if (!fireLit && !st.Slide && !st.Faulted) return;
            Refresh(s, st, fireLit, "tick");
        }

        internal static void OnSlotChanged(CookingStation s, int slot, string item)
        {
            var st = Get(s);
            if (!st.IsProcessor) return;
            if (LogsEnabled)
                Log.LogInfo($"[{Id(s)}] slot {slot}: {(string.IsNullOrEmpty(item) ? "emptied" : "item '" + item + "'")}");
            // Slot events always pass true, whatever the fire state.
            Refresh(s, st, true, "slot event");
        }

        /// <summary>
        /// When mayBeProcessing is false, the loop is skipped and Slide is set off.
        /// </summary>
        private static void Refresh(CookingStation s, State st, bool mayBeProcessing, string source)
        {
            try
            {
                bool slide = false;
                string why = "nothing is processing";
                if (mayBeProcessing)
                {
                    ZNetView nview = _nviewRef(s);
                    // A view that is missing or invalid leaves zdo null, which also turns Slide
                    // off.
                    ZDO zdo = nview != null && nview.IsValid() ? nview.GetZDO() : null;
                    if (zdo == null)
                    {
                        why = "no ZDO yet";
                    }
                    else
                    {
                        int occupied = 0;
                        bool processing = false;
                        int slots = s.m_slots.Length;
                        for (int i = 0; i < slots; i++)
                        {
                            // The empty-string default marks a vacant slot.
                            string item = zdo.GetString(SlotKey(i), "");
                            if (item.Length == 0) continue;
                            occupied++;
                            // IsItemDone is called only until the first unfinished item is found.
                            // After that the loop just counts occupied slots.
                            if (!processing && !_isItemDone(s, item)) processing = true;
                            // Slide needs at least one unfinished item and at least Required
                            // occupied slots. Example: Required is 3, the slots hold "A", "", "B",
                            // "C" and A is unfinished, so occupied reaches 3 at i = 3, Slide turns
                            // on and the loop stops.
                            if (processing && occupied >= st.Required)
                            {
                                slide = true;
                                break;
                            }
                        }
                        why = slide ? "enough slots occupied and one is processing"
                            : processing ? "too few slots occupied"
                            : "nothing is processing";
                    }
                }
                SetSlide(s, st, slide, why, source);
                // Any refresh that completes clears Faulted.
                if (st.Faulted)
                {
                    st.Faulted = false;
                    if (LogsEnabled)
                        Log.LogInfo("[" + Id(s) + "] slide refresh recovered, custom threshold active again.");
                }
            }
            catch (Exception x)
            {
                // Faulted makes the IsStationFull prefix defer to vanilla. The error is logged
                // only when the station first becomes faulted, not on every failing tick.
                st.Slide = false;
                if (!st.Faulted)
                {
                    st.Faulted = true;
                    if (LogsEnabled)
                        Log.LogError($"[{Id(s)}] slide refresh failed ({source}), falling back to vanilla IsStationFull until it recovers: {x}");
                }
            }
        }

        private static void SetSlide(CookingStation s, State st, bool slide, string why, string source)
        {
            // Skips unchanged values, so the log records transitions only.
            if (st.Slide == slide) return;
            st.Slide = slide;
            if (LogsEnabled)
                Log.LogInfo($"[{Id(s)}] slide {(slide ? "ON" : "OFF")} ({source}): {why} (threshold {st.Required})");
        }

        private static bool IsFuellessProcessor(CookingStation s)
        {
            return s.m_useFuel && s.m_fuelItem == null;
        }

        private static string SlotKey(int i)
        {
            // Indices at or above 16 build their key at call time.
            return i < SlotKeys.Length ? SlotKeys[i] : "slot" + i;
        }

        private static string Id(CookingStation s)
        {
            return s.name + "#" + s.GetInstanceID();
        }

        internal sealed class State
        {
            public bool IsProcessor;
            public bool Slide;
            public bool Faulted;
            public int Required;
        }
    }

    [HarmonyPatch(typeof(CookingStation), "IsStationFull")]
    internal static class CookingStation_IsStationFull_ProcessorSlide
    {
        // Patches only when the game members could be bound.
        private static bool Prepare() { return ProcessorSlide.Init(); }
        [HarmonyPrefix]
        private static bool Prefix(CookingStation __instance, ref bool __result)
        {
            var st = ProcessorSlide.Get(__instance);
            // Non-processor stations and faulted stations run the vanilla method unchanged.
            if (!st.IsProcessor || st.Faulted) return true; // vanilla, bit-for-bit
            // Returns the flag stored by the last refresh, without touching the ZDO or the slots.
            __result = st.Slide;
            return false;        // evaluating is a pure read
        }
    }

    [HarmonyPatch(typeof(CookingStation), "UpdateVisual")]
    internal static class CookingStation_UpdateVisual_ProcessorSlideTick
    {
        private static bool Prepare() { return ProcessorSlide.Init(); }
        /// <summary>
        /// fireLit binds by name to UpdateVisual's argument, which decides whether the tick
        /// refreshes at all.
        /// </summary>
        private static void Postfix(CookingStation __instance, bool fireLit)
        {
            ProcessorSlide.OnTick(__instance, fireLit);
        }
    }

    [HarmonyPatch(typeof(CookingStation), "RPC_SetSlotVisual")]
    internal static class CookingStation_RPC_SetSlotVisual_ProcessorSlideEvent
    {
        private static bool Prepare() { return ProcessorSlide.Init(); }
        /// <summary>
        /// slot and item bind by name to the RPC's arguments and are used only for logging, because
        /// Refresh rereads every slot from the ZDO.
        /// </summary>
        private static void Postfix(CookingStation __instance, int slot, string item)
        {
            ProcessorSlide.OnSlotChanged(__instance, slot, item);
        }
    }
}
