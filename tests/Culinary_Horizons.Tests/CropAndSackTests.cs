/*
 * Covers crop buffs and loot sacks. Buff pieces speed plant growth and raise the bonus crop chance
 * for picks near them, crop tools raise that chance when held, and hover text, tooltips and the
 * cropbuffs and croptools commands report them. Sacks open on use, spend one per use and put loot
 * in the inventory or at the player's feet.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Culinary_Horizons.Tests;

public class CropAndSackTests
{
    /// <summary>
    /// Spawns a copy of a network scene prefab at a position.
    /// </summary>
    private static GameObject Place(string prefab, Vector3 position)
    {
        GameObject placed = Object.Instantiate(ZNetScene.instance.GetPrefab(prefab));
        placed.transform.position = position;
        return placed;
    }

    /// <summary>
    /// Runs a console command on a fresh terminal and returns everything it printed, one line per
    /// entry.
    /// </summary>
    private static string Run(string command)
    {
        Terminal terminal = new GameObject("Console").AddComponent<Terminal>();
        terminal.TryRunCommand(command);
        return string.Join("\n", terminal.m_chatBuffer);
    }

    [Fact]
    public void Plants_near_buff_pieces_grow_faster_by_the_summed_bonus_and_not_out_of_radius()
    {
        TheGame.Start();
        Plant near = new GameObject("carrot").AddComponent<Plant>();
        Plant far = new GameObject("carrot").AddComponent<Plant>();
        far.transform.position = new Vector3(100f, 0f, 0f);
        GameObject trough = Place("watertrough", new Vector3(10f, 0f, 0f));
        GameObject mill = Place("spinningmill", new Vector3(0f, 0f, 30f));
        GameObject secondTrough = Place("watertrough", new Vector3(-10f, 0f, 0f));
        try
        {
            // The near plant at the origin gets the summed bonus of the pieces in range: 10 × (1 −
            // 0.35) = 6.5 seconds, checked to four places; the far plant at x = 100 keeps the base
            // 10.
            Assert.Equal(10f * (1f - 0.35f), near.GetGrowTime(), 4);
            Assert.Equal(10f, far.GetGrowTime());
        }
        finally
        {
            Object.Destroy(trough);
            Object.Destroy(mill);
            Object.Destroy(secondTrough);
        }
        // After the pieces are destroyed the grow time is back to 10, so the bonus is looked up on
        // each call rather than kept on the plant.
        Assert.Equal(10f, near.GetGrowTime());
    }

    [Fact]
    public void Buff_pieces_show_their_buffs_on_hover_and_the_console_prints_the_totals()
    {
        TheGame.Start();
        Player player = TheGame.NewPlayer();
        GameObject mill = Place("spinningmill", new Vector3(5f, 0f, 0f));
        try
        {
            string hover = mill.GetComponent<HoverText>().GetHoverText();
            Assert.Contains($"Bonus crop yield chance: +{0.10f:P0}", hover);
            Assert.Contains($"Crop growth speed: +{0.15f:P0}", hover);
            // The console totals match the single mill, the only buff piece placed here.
            Assert.Equal($"Growth Speed: +{0.15f:P0}   Bonus Drop Chance: +{0.10f:P0}", Run("cropbuffs"));
        }
        finally { Object.Destroy(mill); }
    }

    [Fact]
    public void Picking_with_a_crop_tool_equipped_gives_the_bonus_yield()
    {
        TheGame.Start();
        Player player = TheGame.NewPlayer();
        // The equipped tool is given only through the player's network record, which the pick
        // reads.
        ZDOMan.instance.GetZDO(player.GetZDOID()).Set(ZDOVars.s_rightItem, "glaesfirscythe".GetStableHashCode());
        GameObject crop = new GameObject("Pickable_Carrot");
        crop.transform.position = new Vector3(500f, 0f, 0f);
        crop.AddComponent<ZNetView>();
        Pickable pickable = crop.AddComponent<Pickable>();
        pickable.m_itemPrefab = TheGame.Item("RawMeat");
        // A chance of 1 makes the bonus certain; finally puts back the 0.10 the other tests
        // expect.
        CropToolRegistry.Register("glaesfirscythe", new CropBuff(CropBuffType.BonusDropChance, 1f));
        try
        {
            pickable.RPC_Pick(player.GetZDOID().UserID, 0);
        }
        finally
        {
            CropToolRegistry.Register("glaesfirscythe", new CropBuff(CropBuffType.BonusDropChance, 0.10f));
        }

        ItemDrop dropped = ItemDrop.s_instances.Last(d => d.m_itemData.m_dropPrefab == pickable.m_itemPrefab);
        // With the certain bonus the drop is a stack of 2, spawned at the crop's own position.
        Assert.Equal(2, dropped.m_itemData.m_stack);
        Assert.Equal(crop.transform.position, dropped.transform.position);
    }

    [Fact]
    public void A_pick_near_a_bonus_piece_with_no_local_player_still_gives_the_bonus_yield()
    {
        TheGame.Start();
        Object.Destroy(TheGame.NewPlayer().gameObject);
        // No local player exists and the picker id is 0, so the bonus must come from the piece
        // under the crop, not from a tool.
        Player.m_localPlayer = null;
        CropBuffRegistry.Register("surebonuspiece", "test", 5f, new CropBuff(CropBuffType.BonusDropChance, 1f));
        GameObject piece = new GameObject("surebonuspiece");
        piece.transform.position = new Vector3(-500f, 0f, 0f);
        piece.AddComponent<Piece>();
        GameObject crop = new GameObject("Pickable_Carrot");
        crop.transform.position = piece.transform.position;
        crop.AddComponent<ZNetView>();
        Pickable pickable = crop.AddComponent<Pickable>();
        pickable.m_itemPrefab = TheGame.Item("RawMeat");
        try
        {
            pickable.RPC_Pick(0L, 0);
        }
        finally { Object.Destroy(piece); }

        Assert.Equal(2, ItemDrop.s_instances.Last(d => d.m_itemData.m_dropPrefab == pickable.m_itemPrefab).m_itemData.m_stack);
    }

    [Fact]
    public void Crop_tool_tooltip_and_console_show_only_bonus_drop_chance_buffs()
    {
        TheGame.Start();
        TheGame.NewPlayer();
        CropToolRegistry.Register("Coal", new CropBuff(CropBuffType.GrowthSpeed, 0.5f));

        // Only the scythe's tooltip is localized; the raw Coal tooltip must hold no cropbuff
        // token, since growth-speed buffs are not shown for tools.
        string scythe = Localization.instance.Localize(ItemDrop.ItemData.GetTooltip(TheGame.Data("glaesfirscythe"), 1, false, 0f));
        string coal = ItemDrop.ItemData.GetTooltip(TheGame.Data("Coal"), 1, false, 0f);
        string console = Run("croptools");

        Assert.Contains("Bonus crop yield chance: <color=orange>+10%</color>", scythe);
        Assert.DoesNotContain("cropbuff", coal);
        Assert.Contains("glaesfirscythe: +10", console);
        Assert.Contains("(resolved)", console);
    }

    private static ItemDrop.ItemData Sack(Player player, int stack)
    {
        // Clones the giantspouch data, sets the stack and allows ten per slot, then finds the sack
        // again in the inventory so asserts read the instance it holds.
        ItemDrop.ItemData sack = TheGame.Data("giantspouch").Clone();
        sack.m_stack = stack;
        sack.m_shared.m_maxStackSize = 10;
        player.GetInventory().AddItem(sack);
        return player.GetInventory().GetAllItems().Single(i => i.m_dropPrefab.name == "giantspouch");
    }

    [Fact]
    public void A_sack_used_from_the_inventory_or_the_hotbar_opens_takes_one_bag_and_adds_its_loot()
    {
        TheGame.Start();
        Player player = TheGame.NewPlayer();
        Inventory inventory = player.GetInventory();
        ItemDrop.ItemData sack = Sack(player, 2);

        // One use of a stack of 2 leaves 1 and adds 3–5 raw meat and 2–3 deer meat.
        player.UseItem(inventory, sack, true);
        Assert.Equal(1, sack.m_stack);
        Assert.InRange(inventory.CountItems("$item_rawmeat"), 3, 5);
        Assert.InRange(inventory.CountItems("$item_deermeat"), 2, 3);

        // Using hotbar slot 1 spends the last sack, removing it, and brings raw meat to 6–10.
        player.UseHotbarItem(1);
        Assert.DoesNotContain(sack, inventory.GetAllItems());
        Assert.InRange(inventory.CountItems("$item_rawmeat"), 6, 10);
        Assert.Contains("Opening Bag...", player.m_messages);
    }

    [Fact]
    public void Loot_that_does_not_fit_is_dropped_at_the_players_feet()
    {
        TheGame.Start();
        Player player = TheGame.NewPlayer();
        ItemDrop.ItemData sack = Sack(player, 1);
        // The sack and 31 coal stacks of 50 fill the inventory, so no loot fits in it.
        for (int i = 1; i < 32; i++)
        {
            ItemDrop.ItemData filler = TheGame.Data("Coal").Clone();
            filler.m_stack = 50;
            player.GetInventory().AddItem(filler);
        }
        int before = ItemDrop.s_instances.Count;

        player.UseItem(player.GetInventory(), sack, true);

        Assert.Equal(0, player.GetInventory().CountItems("$item_rawmeat"));
        Assert.Contains(ItemDrop.s_instances.Skip(before), d => d.m_itemData.m_dropPrefab.name == "RawMeat");
    }
}
