/*
 * Checks the build menu that the Feaster item opens: its recipe and piece table, how category tabs
 * are restyled while it is held, that place mode still allows interaction, and where the piece
 * health bar sits. Each test starts with TheGame.Start(), builds its own objects and reads their
 * fields back.
 */
using TMPro;
using UnityEngine;
using Xunit;

namespace Culinary_Horizons.Tests;

public class BuildMenuTests
{
    /// <summary>
    /// Minimal interactable that counts its uses; Interact always returns true, because Pulls is at
    /// least 1 after the increment.
    /// </summary>
    private class Lever : MonoBehaviour, Interactable
    {
        public int Pulls;
        public bool Interact(Humanoid user, bool hold, bool alt) => ++Pulls > 0;
    }

    /// <summary>
    /// Advances the game loop by a fixed number of frames; the tab checks read results only after
    /// two frames, so restyling can land after the call that triggers it.
    /// </summary>
    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++) MonoBehaviour.RunFrame();
    }

    [Fact]
    public void Feaster_recipe_is_added_once_and_the_food_pieces_are_in_its_table()
    {
        TheGame.Start();

        // Single also proves the recipe was added exactly once; a second copy would make it throw.
        Recipe recipe = ObjectDB.instance.m_recipes.Single(r => r.name == "Recipe_Feaster_CulinaryHorizons");
        Assert.Equal("Feaster", recipe.m_item.name);
        Assert.Equal("piece_workbench", recipe.m_craftingStation.name);
        Assert.Equal(new[] { ("FineWood", 15), ("Bronze", 5) }, recipe.m_resources.Select(r => (r.m_resItem.name, r.m_amount)));

        List<GameObject> feaster = TheGame.Data("Feaster").m_shared.m_buildPieces.m_pieces;
        Piece food = TheGame.Item("seasonedcookedboarmeat").GetComponent<Piece>();
        Assert.Contains(food.gameObject, feaster);
        Assert.Equal("Enhanced Foods", food.m_category);
        // The food piece costs one of its own item, marked recoverable, so removing it gives that
        // item back.
        Assert.Equal(("seasonedcookedboarmeat", 1, true), (food.m_resources[0].m_resItem.name, food.m_resources[0].m_amount, food.m_resources[0].m_recover));
        Assert.DoesNotContain(food.gameObject, TheGame.Data("Hammer").m_shared.m_buildPieces.m_pieces);
    }

    [Fact]
    public void Long_tab_names_autosize_while_the_Feaster_is_held_and_are_restored_after()
    {
        TheGame.Start();
        Player player = TheGame.NewPlayer();
        GameObject hudObject = new GameObject("Hud");
        Hud hud = hudObject.AddComponent<Hud>();
        TextMeshProUGUI longTab = new GameObject("tab").AddComponent<TextMeshProUGUI>();
        longTab.text = "Forgotten Recipes";
        TextMeshProUGUI shortTab = new GameObject("tab").AddComponent<TextMeshProUGUI>();
        shortTab.text = "Misc";
        hud.m_pieceCategoryTabs = new[] { longTab.gameObject, shortTab.gameObject };

        player.m_rightItem = TheGame.Data("Feaster");
        // "Forgotten Recipes" is long enough to be autosized between 8 and 18 with overflow, while
        // "Misc" keeps its fixed style.
        hud.UpdatePieceList(player, "Enhanced Foods");
        Frames(2);
        Assert.True(longTab.enableAutoSizing);
        Assert.Equal((8f, 18f, TextOverflowModes.Overflow), (longTab.fontSizeMin, longTab.fontSizeMax, longTab.overflowMode));
        Assert.False(shortTab.enableAutoSizing);

        player.m_rightItem = TheGame.Data("Hammer");
        // Switching to the Hammer and clicking a tab puts the long tab back to a fixed 18 with
        // truncation.
        hud.OnLeftClickCategory(0);
        Frames(2);
        Assert.False(longTab.enableAutoSizing);
        Assert.Equal((18f, TextOverflowModes.Truncate), (longTab.fontSize, longTab.overflowMode));
    }

    [Fact]
    public void In_place_mode_the_player_still_hovers_and_interacts_with_interactables()
    {
        TheGame.Start();
        Player player = TheGame.NewPlayer();
        player.m_placeMode = true;
        GameObject target = new GameObject("lever");
        Lever lever = target.AddComponent<Lever>();

        player.UpdateHover(target);
        player.Interact(target, false, false);

        Assert.Same(target, player.m_hovering);
        Assert.Equal(1, lever.Pulls);
        Assert.True(player.InPlaceMode());
    }

    [Fact]
    public void Piece_health_bar_is_raised_from_its_resting_place_only_while_shown()
    {
        TheGame.Start();
        Hud hud = new GameObject("Hud").AddComponent<Hud>();
        hud.m_pieceHealthRoot = new GameObject("PieceHealth").AddComponent<RectTransform>();
        hud.m_pieceHealthRoot.anchoredPosition = new Vector2(0f, -100f);

        // Two Update calls leave the bar at -80, not -60, so the raise of 20 is not added again on
        // each frame.
        hud.Update();
        hud.Update();
        Assert.Equal(new Vector2(0f, -80f), hud.m_pieceHealthRoot.anchoredPosition);

        hud.m_pieceHealthRoot.anchoredPosition = new Vector2(0f, -100f);
        // With the bar hidden, Update leaves the reset resting position untouched.
        hud.m_pieceHealthRoot.gameObject.SetActive(false);
        hud.Update();
        Assert.Equal(new Vector2(0f, -100f), hud.m_pieceHealthRoot.anchoredPosition);
    }
}
