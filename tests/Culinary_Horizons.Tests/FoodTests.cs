/*
 * Checks food combos and extra stats. Eating every food of a set adds that set's status effect,
 * which is removed when a member runs out or food is cleared, and whose bonus counts in food
 * totals and tooltips. Extra stat entries keyed by status effect or item name add attack speed,
 * wet immunity and eitr while their source is active, and registered combos regenerate health or
 * stamina.
 */
using HarmonyLib;
using Xunit;
using static ExtraStats;

namespace Culinary_Horizons.Tests;

public class FoodTests
{
    private const string Hunters = "foodcombo_mountains_huntersscore";

    /// <summary>
    /// Gives the food a burn time of 100 on its shared data so eaten foods last long enough for the
    /// checks.
    /// </summary>
    private static ItemDrop.ItemData Food(string name)
    {
        ItemDrop.ItemData food = TheGame.Data(name);
        food.m_shared.m_foodBurnTime = 100f;
        return food;
    }

    /// <summary>
    /// Status effects are looked up by the stable hash of their name.
    /// </summary>
    private static bool Has(Player player, string effect) => player.GetSEMan().HaveStatusEffect(effect.GetStableHashCode());

    [Fact]
    public void Eating_a_whole_set_gives_its_bonus_and_the_bonus_adds_to_food_values()
    {
        TheGame.Start();
        Player player = TheGame.NewPlayer();

        player.EatFood(Food("fenringmeatboard"));
        Assert.False(Has(player, Hunters));
        player.EatFood(Food("seasonedvegetableskewer"));
        Assert.True(Has(player, Hunters));

        player.GetTotalFoodValue(out float hp, out _, out _);
        // The set bonus must count in the total: 25 + 25 = 50 health.
        Assert.Equal(25f + 25f, hp);
    }

    [Fact]
    public void Losing_a_food_or_clearing_food_removes_the_set_bonus()
    {
        TheGame.Start();
        Player player = TheGame.NewPlayer();
        player.EatFood(Food("fenringmeatboard"));
        player.EatFood(Food("seasonedvegetableskewer"));

        player.GetFoods()[0].m_time = 1f;
        // With 1 second of burn time left, a 2-second update expires the first food, which breaks
        // the set.
        player.UpdateFood(2f, false);
        Assert.False(Has(player, Hunters));

        player.EatFood(Food("fenringmeatboard"));
        Assert.True(Has(player, Hunters));
        player.ClearFood();
        Assert.False(Has(player, Hunters));
    }

    [Fact]
    public void Food_tooltip_lists_its_set_with_the_eaten_count_and_the_bonus()
    {
        TheGame.Start();
        Player player = TheGame.NewPlayer();
        player.EatFood(Food("fenringmeatboard"));

        string tooltip = Localization.instance.Localize(ItemDrop.ItemData.GetTooltip(TheGame.Data("seasonedvegetableskewer"), 1, false, 0f));

        // One of the set's two foods has been eaten, so the count reads 1/2; members are listed in
        // grey and the bonus health is shown.
        Assert.Contains($"Food Combo: {Hunters} (1/2)", tooltip);
        Assert.Contains("<color=#999999>seasonedvegetableskewer</color>", tooltip);
        Assert.Contains("Health: <color=#f27979>+25</color>", tooltip);
    }

    [Fact]
    public void Registered_combo_regenerates_at_its_rate_and_its_tooltip_shows_the_rate()
    {
        TheGame.Start();
        Player player = TheGame.NewPlayer();
        SE_Stats doughy = (SE_Stats)player.GetSEMan().AddStatusEffect(FoodSetManager.Sets.Single(s => s.Effect.name == "foodcombo_plains_doughydelight").Effect);
        player.m_health = 95f;
        SE_Stats heart = (SE_Stats)player.GetSEMan().AddStatusEffect(FoodSetManager.Sets.Single(s => s.Effect.name == "foodcombo_ashlands_overchargedheart").Effect);

        // Half a second at the doughy combo's 4 stamina per second gives 2 stamina, matching the
        // +4/s in its tooltip; the heart combo takes health from 95 to 100 in one second.
        doughy.UpdateStatusEffect(0.5f);
        heart.UpdateStatusEffect(1f);

        Assert.Equal(2f, player.m_stamina);
        Assert.Equal(100f, player.m_health);
        Assert.Contains("Stamina regen: <color=orange>+4/s</color>", doughy.GetTooltipString());
    }

    [Fact]
    public void Attack_speed_scales_the_attack_and_freeze_frame_and_resets_on_stop_stagger_and_death()
    {
        TheGame.Start();
        ExtraStatEntry haste = new ExtraStatEntry("se_test_haste", ExtraStatType.AttackSpeed, 25f, ExtraSourceType.StatusEffect);
        ExtraStatsConfig.Add(haste);
        try
        {
            Player player = TheGame.NewPlayer();
            ZSyncAnimation anim = player.GetComponent<ZSyncAnimation>();
            SE_Stats se = FoodSetManager.CreateStatBonus("se_test_haste", "", null);
            player.GetSEMan().AddStatusEffect(se);

            player.StartAttack(null, false);
            // A 25% attack speed bonus sets the animation speed to 1.25, and a 0.15 freeze frame
            // is shortened to 0.15 / 1.25 = 0.12.
            Assert.Equal(1.25f, anim.m_speed);
            player.FreezeFrame(0.15f);
            Assert.Equal(0.12f, player.m_freezeFrame, 3);
            player.m_currentAttack.Stop();
            Assert.Equal(1f, anim.m_speed);

            player.StartAttack(null, false);
            // Stagger and death must reset the speed to 1 as a normal stop does; death is
            // triggered by calling OnDeath through reflection.
            player.RPC_Stagger(0, default);
            Assert.Equal(1f, anim.m_speed);

            player.StartAttack(null, false);
            AccessTools.Method(typeof(Character), "OnDeath").Invoke(player, null);
            Assert.Equal(1f, anim.m_speed);
        }
        finally { ExtraStatsConfig.Remove(haste); }
    }

    [Fact]
    public void Wet_immunity_keeps_wet_off_only_while_its_source_is_active()
    {
        TheGame.Start();
        ExtraStatEntry dry = new ExtraStatEntry("se_test_dry", ExtraStatType.WetImmune, 1f, ExtraSourceType.StatusEffect);
        ExtraStatsConfig.Add(dry);
        SE_Stats wet = FoodSetManager.CreateStatBonus("Wet", "", null);
        // Wet is registered in the object database so adding it by hash can find it.
        ObjectDB.instance.m_StatusEffects.Add(wet);
        try
        {
            Player player = TheGame.NewPlayer();
            SEMan seman = player.GetSEMan();
            seman.AddStatusEffect(FoodSetManager.CreateStatBonus("se_test_dry", "", null));

            // While the immunity's source is active, wet is refused and AddStatusEffect returns
            // null.
            Assert.Null(seman.AddStatusEffect(SEMan.s_statusEffectWet));
            Assert.False(seman.HaveStatusEffect(SEMan.s_statusEffectWet));

            // A new instance with the same name is enough to remove the source effect.
            seman.RemoveStatusEffect(FoodSetManager.CreateStatBonus("se_test_dry", "", null));
            seman.AddStatusEffect(SEMan.s_statusEffectWet);
            Assert.True(seman.HaveStatusEffect(SEMan.s_statusEffectWet));
        }
        finally
        {
            ExtraStatsConfig.Remove(dry);
            ObjectDB.instance.m_StatusEffects.Remove(wet);
        }
    }

    [Fact]
    public void Item_extras_show_before_its_effect_in_the_tooltip_and_count_while_equipped()
    {
        TheGame.Start();
        ExtraStatEntry eitr = new ExtraStatEntry("Resin", ExtraStatType.Eitr, 10f, ExtraSourceType.ItemDrop);
        ExtraStatEntry haste = new ExtraStatEntry("Resin", ExtraStatType.AttackSpeed, 20f, 15f, ExtraSourceType.ItemDrop);
        ExtraStatsConfig.AddRange(new[] { eitr, haste });
        ItemDrop.ItemData resin = TheGame.Data("Resin");
        resin.m_shared.m_equipStatusEffect = FoodSetManager.CreateStatBonus("se_test_sticky", "Sticky hands", null);
        try
        {
            string tooltip = Localization.instance.Localize(ItemDrop.ItemData.GetTooltip(resin, 1, false, 0f));
            // The item's extras come before a blank line and its equip effect name, with the
            // attack speed entry shown as +15%.
            Assert.EndsWith("\nEitr: <color=#8686ee>+10</color>\nAttack speed: <color=orange>+15%</color>\n\nSticky hands", tooltip);

            Player player = TheGame.NewPlayer();
            ItemDrop.ItemData worn = resin.Clone();
            worn.m_equipped = true;
            player.GetInventory().AddItem(worn);
            player.GetTotalFoodValue(out _, out _, out float total);
            // A worn copy adds its 10 eitr to the total.
            Assert.Equal(10f, total);
        }
        finally
        {
            ExtraStatsConfig.Remove(eitr);
            ExtraStatsConfig.Remove(haste);
            resin.m_shared.m_equipStatusEffect = null;
        }
    }
}
