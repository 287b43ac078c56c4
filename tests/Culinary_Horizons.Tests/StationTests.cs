/*
 * Builds bare CookingStation objects wired the way a prefab would wire them and checks station
 * behaviour once the plug-in is loaded: burnt products, effect placement, fuel, slot visuals,
 * fullness and fermenter cover. Each test calls TheGame.Start first, so the plug-in, ObjectDB and
 * ZNetScene exist before Station looks up the Coal and RoundLog prefabs. Station fills private
 * fields through Traverse, and Slot reads back only the item name of a slot.
 */
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace Culinary_Horizons.Tests;

public class StationTests
{
    /// <summary>A station as its prefab sets it up: slots with their effects, a marker, the game's burnt item.</summary>
    private static CookingStation Station(int slots = 2, bool processor = false, bool piece = true)
    {
        GameObject go = new GameObject("test_station");
        go.AddComponent<ZNetView>();
        // Leaving out the Piece makes the station a non-building object, which the effect test
        // uses as its second case.
        if (piece) go.AddComponent<Piece>();
        // The marker sits at local (1,2,3) under a root at the origin, so its world position is
        // also (1,2,3), the value the effect test expects.
        GameObject marker = new GameObject("fxaddorigin");
        marker.transform.SetParent(go.transform, false);
        marker.transform.localPosition = new Vector3(1f, 2f, 3f);
        CookingStation station = go.AddComponent<CookingStation>();
        station.m_slots = Enumerable.Range(0, slots).Select(i =>
        {
            GameObject slot = new GameObject("slot" + i);
            slot.transform.SetParent(go.transform, false);
            slot.AddComponent<ParticleSystem>();
            slot.AddComponent<AudioSource>();
            return slot.transform;
        }).ToArray();
        // m_ps and m_as are filled from each slot's own ParticleSystem and AudioSource, so the
        // processor test can read the same components back from m_slots.
        Traverse.Create(station).Field("m_ps").SetValue(station.m_slots.Select(s => s.GetComponent<ParticleSystem>()).ToArray());
        Traverse.Create(station).Field("m_as").SetValue(station.m_slots.Select(s => s.GetComponent<AudioSource>()).ToArray());
        // m_donePS adds one more particle system per slot, which the processor test expects
        // enabled only once a slot is Done.
        station.m_donePS = station.m_slots.Select(s => s.gameObject.AddComponent<ParticleSystem>()).ToArray();
        station.m_overCookedItem = TheGame.Item("Coal").GetComponent<ItemDrop>();
        // A processor gets m_useFuel set and no fuel item, while a fired station takes RoundLog as
        // its fuel; the fuel, visual and fullness tests depend on this split.
        station.m_useFuel = processor;
        station.m_fuelItem = processor ? null : TheGame.Item("RoundLog").GetComponent<ItemDrop>();
        station.m_cookingObject = new GameObject("working");
        return station;
    }

    /// <summary>
    /// Discards cook time, status and the remaining out values, keeping only the item name.
    /// </summary>
    private static string Slot(CookingStation station, int slot)
    {
        station.GetSlot(slot, out string item, out _, out _, out _);
        return item;
    }

    [Fact]
    public void A_registered_product_burns_into_its_own_charred_item_and_others_into_the_games()
    {
        TheGame.Start();
        CookingStation station = Station();
        // Both slots first hold finished food, then both are burnt with Coal; only slot 0 holds a
        // registered product.
        station.SetSlot(0, "roastedloxmeat", 10f, CookingStation.Status.Done);
        station.SetSlot(1, "CookedMeat", 10f, CookingStation.Status.Done);

        station.SetSlot(0, "Coal", 20f, CookingStation.Status.Burnt);
        station.SetSlot(1, "Coal", 20f, CookingStation.Status.Burnt);

        // The registered roastedloxmeat is expected to turn into charredloxmeat, while CookedMeat
        // keeps the game's Coal.
        Assert.Equal("charredloxmeat", Slot(station, 0));
        Assert.Equal("Coal", Slot(station, 1));
        // The charred item counts as finished output and the roasted product does not.
        Assert.True(station.IsItemDone("charredloxmeat"));
        Assert.False(station.IsItemDone("roastedloxmeat"));
    }

    [Fact]
    public void Station_effects_spawn_at_their_marker_only_on_pieces()
    {
        TheGame.Start();
        GameObject fx = ZNetScene.instance.GetPrefab("vfx_grinderadd");
        // The same effect is spawned once with a Piece and once without, to compare both
        // placements.
        foreach (bool piece in new[] { true, false })
        {
            CookingStation station = Station(piece: piece);
            station.m_addEffect.m_effectPrefabs = new[] { new EffectList.EffectData { m_prefab = fx } };

            // Creating at the origin yields exactly one instance, whose position and parent are
            // then compared.
            GameObject spawned = station.m_addEffect.Create(Vector3.zero, Quaternion.identity).Single();

            // With a Piece the effect is expected at the marker's (1,2,3) and parented to it;
            // without one it stays at zero with no parent.
            Assert.Equal(piece ? new Vector3(1f, 2f, 3f) : Vector3.zero, spawned.transform.position);
            Assert.Equal(piece ? "fxaddorigin" : null, spawned.transform.parent?.name);
        }
    }

    [Fact]
    public void A_processor_needs_no_fuel_while_a_fired_station_burns_it()
    {
        TheGame.Start();
        CookingStation processor = Station(processor: true);
        CookingStation fired = Station();
        // The fired station starts at 5 fuel and is expected to hold 4 after a one-second step.
        Traverse.Create(fired).Field("m_fuel").SetValue(5f);

        processor.UpdateFuel(1f);
        fired.UpdateFuel(1f);

        // The processor is expected to report its full m_maxFuel after the same step, without any
        // fuel item.
        Assert.Equal(processor.m_maxFuel, processor.GetFuel());
        Assert.Equal(4f, fired.GetFuel());
    }

    [Fact]
    public void Processor_slot_effects_follow_the_status_and_the_working_object_follows_the_fire()
    {
        TheGame.Start();
        CookingStation station = Station(processor: true);
        ParticleSystem cookFx = station.m_slots[0].GetComponent<ParticleSystem>();
        AudioSource sound = station.m_slots[0].GetComponent<AudioSource>();

        // While NotDone, the slot's cook effect runs and its sound is audible, and the done effect
        // is off.
        station.SetSlotVisual(0, "roastedloxmeat", 0f, CookingStation.Status.NotDone);
        Assert.True(cookFx.emission.enabled);
        Assert.False(sound.mute);
        Assert.False(station.m_donePS[0].emission.enabled);

        // Switching to Done flips all three: the cook effect stops, the sound is muted and the
        // done effect starts.
        station.SetSlotVisual(0, "roastedloxmeat", 0f, CookingStation.Status.Done);
        Assert.False(cookFx.emission.enabled);
        Assert.True(sound.mute);
        Assert.True(station.m_donePS[0].emission.enabled);

        GameObject working = station.m_cookingObject;
        // The working object follows the fire flag and is expected to be the same object
        // afterwards, not a replacement.
        station.UpdateVisual(false);
        Assert.False(working.activeSelf);
        station.UpdateVisual(true);
        Assert.True(working.activeSelf);
        Assert.Same(working, station.m_cookingObject);
    }

    [Fact]
    public void Slot_visual_gets_an_attach_point_and_an_item_missing_from_ObjectDB_is_skipped()
    {
        TheGame.Start();
        CookingStation station = Station();

        // Slot 1 names an item that ObjectDB lacks, so it must be skipped without an error.
        station.SetSlotVisual(0, "roastedloxmeat", 0f, CookingStation.Status.NotDone);
        station.SetSlotVisual(1, "no_such_item", 0f, CookingStation.Status.NotDone);

        // The product prefab is expected to gain an attach_cook child, and only slot 0 gets a
        // visual child.
        Assert.NotNull(TheGame.Item("roastedloxmeat").transform.Find("attach_cook"));
        Assert.Equal(1, station.m_slots[0].childCount);
        Assert.Equal(0, station.m_slots[1].childCount);
    }

    [Fact]
    public void A_processor_is_full_once_its_max_fuel_slots_are_taken_while_one_is_processing()
    {
        TheGame.Start();
        CookingStation station = Station(slots: 3, processor: true);
        // The processor's max fuel of 2 acts as its slot cap: one busy slot is not full, two are,
        // even with a third slot still free.
        station.m_maxFuel = 2;

        station.SetSlot(0, "roastedloxmeat", 0f, CookingStation.Status.NotDone);
        station.UpdateVisual(true);
        Assert.False(station.IsStationFull());

        station.SetSlot(1, "roastedloxmeat", 0f, CookingStation.Status.NotDone);
        station.UpdateVisual(true);
        Assert.True(station.IsStationFull());
    }

    [Fact]
    public void A_fermenter_without_a_roof_check_point_counts_as_covered()
    {
        TheGame.Start();
        // Both fermenters are bare; only checkedRoof has a roof check point, set to its own
        // transform.
        Fermenter open = new GameObject("fermenter").AddComponent<Fermenter>();
        Fermenter checkedRoof = new GameObject("fermenter").AddComponent<Fermenter>();
        checkedRoof.m_roofCheckPoint = checkedRoof.transform;

        open.UpdateCover(1f);
        checkedRoof.UpdateCover(1f);

        // Without a check point the fermenter counts as covered; with one it is expected
        // uncovered.
        Assert.True(open.IsCovered());
        Assert.False(checkedRoof.IsCovered());
    }
}
