/*
 * Moves cooking-station effects onto named child marker transforms. When a station that has a
 * Piece component wakes, each of its four effect lists that has a matching marker is mapped to
 * that marker in a shared dictionary. Each call to the patched EffectList.Create looks up its
 * list. If the list is mapped, the prefix swaps in the marker's position, rotation and parent, and
 * the postfix moves every returned root onto the marker again. A separate IsItemDone patch treats
 * registered custom burnt items as done, and diagnostics go through a log that prints each key
 * only once.
 */
using HarmonyLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
namespace Culinary_Horizons
{
	/// <summary>
	/// Runs after the game's own Awake, so registration sees the station and its children as Awake
	/// left them.
	/// </summary>
	[HarmonyPatch(typeof(CookingStation), "Awake")]
	internal static class CookingStationFxOriginRegisterPatch
	{
		[HarmonyPostfix]
		private static void Postfix(CookingStation __instance)
		{
			CookingStationFxOrigin.Register(__instance);
		}
	}
	[HarmonyPatch]
	internal static class CookingStationFxOriginCreatePatch
	{
		/// <summary>
		/// Harmony calls this to choose the method to patch. The exact parameter list picks a
		/// single Create overload, and the error is logged before null is returned when no overload
		/// matches.
		/// </summary>
		[HarmonyTargetMethod]
		private static MethodBase TargetMethod()
		{
			Type[] argumentTypes = new Type[]
			{
				typeof(Vector3),
				typeof(Quaternion),
				typeof(Transform),
				typeof(float),
				typeof(int),
				typeof(ZDOID)
			};
			MethodInfo method = AccessTools.Method(typeof(EffectList), "Create", argumentTypes);
			if (method == null)
			{
				Culinary_HorizonsPlugin.LogError(Culinary_HorizonsPlugin.LogCategory.CookingStationOrigin,
					"[CookingStationFxOrigin] Could not locate expected EffectList.Create overload.");
				return null;
			}
			Culinary_HorizonsPlugin.LogInfo(Culinary_HorizonsPlugin.LogCategory.CookingStationOrigin,
				"[CookingStationFxOrigin] Patching " + method + " (return type: " + method.ReturnType.Name + ").");
			return method;
		}
		/// <summary>
		/// __0, __1 and __2 bind by position to Create's first three arguments: position, rotation
		/// and parent. __state starts as null so the postfix can tell when nothing was redirected.
		/// </summary>
		[HarmonyPrefix]
		private static void Prefix(EffectList __instance,
			ref Vector3 __0,
			ref Quaternion __1,
			ref Transform __2,
			out EffectSpawnState __state)
		{
			__state = null;
			// Lists with no registered marker keep their original arguments.
			if (!CookingStationFxOrigin.TryGetOrigin(__instance, out Transform origin))
				return;
			// Position and rotation are read from the marker's world transform at call time, so a
			// station that has moved still spawns effects at the marker.
			__state = new EffectSpawnState
			{
				Origin = origin,
				Position = origin.position,
				Rotation = origin.rotation,
				OriginalPosition = __0
			};
			// Arguments 0–2 are passed by reference, so assigning them changes
			// the values the original Create method receives.
			__0 = __state.Position;
			__1 = __state.Rotation;
			// Create also receives the marker itself as the parent transform.
			__2 = origin;
			// The key holds the marker's instance id, and Reported keeps every key it is given, so
			// each marker logs this line at most once.
			CookingStationFxOrigin.LogOnce("prefix:" + origin.gameObject.GetInstanceID(),
				"Create prefix: station=" + origin.root.name +
				"; marker=" + origin.name +
				"; original spawn=" + __state.OriginalPosition +
				"; marker world=" + __state.Position +
				"; marker rotation=" + __state.Rotation.eulerAngles);
		}
		/// <summary>
		/// __result is typed as object so the postfix binds whatever Create returns. __state is the
		/// instance the prefix built, or null when the list was not redirected.
		/// </summary>
		[HarmonyPostfix]
		private static void Postfix(object __result, EffectSpawnState __state)
		{
			if (__state == null || __state.Origin == null)
				return;
			// Only snap when the result really is enumerable.
			if (!(__result is IEnumerable results))
			{
				CookingStationFxOrigin.LogOnce("noresult:" + __state.Origin.gameObject.GetInstanceID(),
					"Create returned no enumerable spawned-object collection. Cannot inspect spawned objects; prefix positioning was still applied.");
				return;
			}
			int count = 0;
			// An element may be a GameObject or a Component. A component is resolved to its
			// GameObject, and any other element is skipped.
			foreach (object spawnedObject in results)
			{
				GameObject spawnedGameObject = spawnedObject as GameObject;
				Component spawnedComponent = spawnedObject as Component;
				if (spawnedGameObject == null && spawnedComponent != null)
					spawnedGameObject = spawnedComponent.gameObject;
				if (spawnedGameObject == null)
					continue;
				Transform spawnedTransform = spawnedGameObject.transform;
				Vector3 before = spawnedTransform.position;
				Quaternion beforeRotation = spawnedTransform.rotation;
				// Re-applies the marker's world pose after Create returns, overriding whatever
				// pose the spawned root ended up with.
				spawnedTransform.SetPositionAndRotation(__state.Origin.position, __state.Origin.rotation);
				count++;
				CookingStationFxOrigin.LogOnce(
					"created:" + spawnedGameObject.name + ":" + __state.Origin.gameObject.GetInstanceID(),
					"Actual spawned root '" + spawnedGameObject.name + "': before=" + before +
					" / rot=" + beforeRotation.eulerAngles +
					"; after=" + spawnedTransform.position + " / rot=" + spawnedTransform.rotation.eulerAngles +
					"; desired=" + __state.Origin.position +
					"; parent=" + (spawnedTransform.parent == null ? "<none>" : spawnedTransform.parent.name));
			}
			// count only includes GameObject roots that were moved, so a non-empty collection
			// holding other objects also reaches this message.
			if (count == 0)
			{
				CookingStationFxOrigin.LogOnce("emptyresult:" + __state.Origin.gameObject.GetInstanceID(),
					"EffectList.Create returned no GameObject roots. Prefix positioning still applied.");
			}
		}
		// Harmony passes this state from the prefix to the postfix of the same invocation.
		private sealed class EffectSpawnState
		{
			internal Transform Origin;
			internal Vector3 Position;
			internal Quaternion Rotation;
			internal Vector3 OriginalPosition;
		}
	}
	[HarmonyPatch(typeof(CookingStation), "IsItemDone")]
	public static class CookingStation_IsItemDone_OvercookPatch
	{
		/// <summary>
		/// Returning false skips the vanilla IsItemDone and reports __result as true, while any
		/// other name falls through to vanilla. Example: after Register("X", "X_burnt"),
		/// IsItemDone("X_burnt") is true without the vanilla check.
		/// </summary>
		[HarmonyPrefix]
		public static bool Prefix(string itemName, ref bool __result)
		{
			if (CookOvercookRegistry.IsRegisteredCustomProduct(itemName))
			{
				__result = true;
				return false;
			}
			return true;
		}
	}
	internal static class CookingStationFxOrigin
	{
		/// <summary>
		/// Keys compare by reference through RefComparer. A second registration of the same list
		/// overwrites its marker.
		/// </summary>
		private static readonly Dictionary<EffectList, Transform> Origins =
			new Dictionary<EffectList, Transform>(new RefComparer());
		private static readonly HashSet<string> Reported = new HashSet<string>();
		/// <summary>
		/// Searches the whole hierarchy, including inactive children but not the root itself, and
		/// returns the first transform in GetComponentsInChildren order whose name matches exactly.
		/// A null root or no match returns null.
		/// </summary>
		internal static Transform FindOrigin(Transform root, string exactName)
		{
			if (root == null)
				return null;
			Transform[] transforms = root.GetComponentsInChildren<Transform>(true);
			foreach (Transform transform in transforms)
			{
				if (transform == root || transform.name != exactName)
					continue;
				return transform;
			}
			return null;
		}
		/// <summary>
		/// Stations without a Piece component are skipped. count ends as the number of the four
		/// effect lists that found a marker, from 0 to 4.
		/// </summary>
		internal static void Register(CookingStation station)
		{
			if (station == null || station.GetComponent<Piece>() == null)
				return;
			int count = 0;
			count += RegisterList(station, station.m_addEffect, "fxaddorigin", "m_addEffect");
			count += RegisterList(station, station.m_doneEffect, "fxdoneorigin", "m_doneEffect");
			count += RegisterList(station, station.m_overcookedEffect, "fxovercookedorigin", "m_overcookedEffect");
			count += RegisterList(station, station.m_pickEffector, "fxpickorigin", "m_pickEffector");
			if (count > 0)
			{
				Culinary_HorizonsPlugin.LogInfo(Culinary_HorizonsPlugin.LogCategory.CookingStationOrigin,
					"[CookingStationFxOrigin] Registered '" + station.gameObject.name + "' with " +
					count + " matching effect origin(s).");
			}
		}
		/// <summary>
		/// Returns 1 when the list was mapped and 0 for a null list or a missing marker, so the sum
		/// in Register counts the mapped lists.
		/// </summary>
		private static int RegisterList(CookingStation station, EffectList list,
			string originName, string fieldName)
		{
			if (list == null)
				return 0;
			Transform origin = FindOrigin(station.transform, originName);
			if (origin == null)
			{
				return 0;
			}
			Origins[list] = origin;
			Culinary_HorizonsPlugin.LogInfo(Culinary_HorizonsPlugin.LogCategory.CookingStationOrigin,
				"[CookingStationFxOrigin] '" + station.gameObject.name + "' " + fieldName +
				" -> " + originName +
				" local=" + origin.localPosition +
				", world=" + origin.position +
				", rotation=" + origin.rotation.eulerAngles);
			return 1;
		}
		/// <summary>
		/// Also fails when the stored marker has been destroyed, because Unity's null check is true
		/// for destroyed objects. origin is set to null whenever the method returns false.
		/// </summary>
		internal static bool TryGetOrigin(EffectList list, out Transform origin)
		{
			if (list != null && Origins.TryGetValue(list, out origin) && origin != null)
				return true;
			origin = null;
			return false;
		}
		/// <summary>
		/// HashSet.Add returns false for a key it already holds, which suppresses the repeat
		/// message.
		/// </summary>
		internal static void LogOnce(string key, string message)
		{
			if (Reported.Add(key))
				Culinary_HorizonsPlugin.LogInfo(Culinary_HorizonsPlugin.LogCategory.CookingStationOrigin,
					"[CookingStationFxOrigin] " + message);
		}
		// Compares effect lists by reference identity.
		private sealed class RefComparer : IEqualityComparer<EffectList>
		{
			public bool Equals(EffectList a, EffectList b) { return ReferenceEquals(a, b); }
			/// <summary>
			/// RuntimeHelpers.GetHashCode gives the identity hash and ignores any override, which
			/// matches the reference comparison in Equals.
			/// </summary>
			public int GetHashCode(EffectList obj)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
			}
		}
	}
}
