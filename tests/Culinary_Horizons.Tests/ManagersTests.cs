/*
 * Checks that registered content reaches the game's own lists (item prefab, recipe, creature drop
 * and build piece) and that a locked server config reverts a local change.
 */
using BepInEx.Configuration;
using HarmonyLib;
using ServerSync;
using Xunit;

namespace Culinary_Horizons.Tests;

public class ManagersTests
{
    [Fact]
    public void Registered_item_recipe_drop_and_piece_are_where_the_game_looks()
    {
        TheGame.Start();

        Assert.NotNull(TheGame.Item("dokkbornscrap"));
        Assert.NotNull(ZNetScene.instance.GetPrefab("dokkbornscrap"));

        // The null-conditional skips recipes that have no item.
        Recipe recipe = ObjectDB.instance.m_recipes.Single(r => r.m_item?.name == "dokkbornscrap");
        Assert.Equal("theworkshop", recipe.m_craftingStation.name);
        Assert.Equal(1, recipe.m_minStationLevel);
        Assert.Equal(new[] { ("IronScrap", 2), ("Bronze", 1) }, recipe.m_resources.Select(r => (r.m_resItem.name, r.m_amount)));

        // Trolls get a 50% chance to drop one or two sacks.
        CharacterDrop.Drop drop = ZNetScene.instance.GetPrefab("Troll").GetComponent<CharacterDrop>().m_drops.Single(d => d.m_prefab.name == "giantspouch");
        Assert.Equal((0.5f, 1, 2), (drop.m_chance, drop.m_amountMin, drop.m_amountMax));

        Piece piece = ZNetScene.instance.GetPrefab("spicetable").GetComponent<Piece>();
        Assert.Contains(piece.gameObject, TheGame.Item("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces);
        Assert.Equal("Culinary Horizons", piece.m_category);
        Assert.Equal("piece_workbench", piece.m_craftingStation.name);
        Assert.Contains(piece.m_resources, r => r.m_resItem.name == "RoundLog" && r.m_amount == 15);
    }

    [Fact]
    public void Lock_puts_back_a_local_change_of_a_synced_entry()
    {
        TheGame.Start();
        // The sync object is read from a static field through reflection.
        ConfigSync sync = (ConfigSync)AccessTools.Field(typeof(Culinary_HorizonsPlugin), "ConfigSync").GetValue(null);
        ConfigEntry<Culinary_HorizonsPlugin.Toggle> locked = TheGame.Plugin.Config.Bind("General", "Lock Configuration", Culinary_HorizonsPlugin.Toggle.On, "");

        // Server values lock the config; a local edit of the synced entry is then put back to the
        // server's On.
        sync.ApplyServerValues(new Dictionary<string, string> { ["General/Lock Configuration"] = "On" });
        locked.Value = Culinary_HorizonsPlugin.Toggle.Off;

        Assert.Equal(Culinary_HorizonsPlugin.Toggle.On, locked.Value);
    }
}
