// The start: does BepInEx's part, and no more. It points BepInEx's config folder at this machine,
// puts the plug-in on a game object so its Awake runs, then lets the game start through the
// stand-ins and prints what the plug-in registered, from where the game keeps it.
using BepInEx;
using Culinary_Horizons;
using UnityEngine;

Paths.ConfigPath = Path.Combine(AppContext.BaseDirectory, "BepInEx", "config");
Directory.CreateDirectory(Paths.ConfigPath);
new GameObject("BepInEx_Manager").AddComponent<Culinary_HorizonsPlugin>();

GameObject game = new GameObject("_GameMain");
game.AddComponent<UnifiedPopup>();
game.AddComponent<FejdStartup>();
game.AddComponent<ZNetScene>();
game.AddComponent<ObjectDB>();
Terminal.InitTerminal();
game.SendMessage("Update");
MonoBehaviour.RunFrame();

List<GameObject> prefabs = ZNetScene.instance.m_prefabs;
Console.WriteLine($"Items: {ObjectDB.instance.m_items.Count}");
Console.WriteLine($"Recipes: {ObjectDB.instance.m_recipes.Count}");
Console.WriteLine($"Pieces: {prefabs.Count(p => p.GetComponent<Piece>() != null)}");
Console.WriteLine($"Effect prefabs: {prefabs.Count(p => p.GetComponent<Piece>() == null && p.GetComponent<ItemDrop>() == null)}");
Console.WriteLine($"Console commands: {string.Join(", ", Terminal.commands.Keys)}");
ItemDrop.ItemData food = ObjectDB.instance.GetItemPrefab("fenringmeatboard").GetComponent<ItemDrop>().m_itemData;
Console.WriteLine(Localization.instance.Localize(ItemDrop.ItemData.GetTooltip(food, 1, false, 0f)));
Console.WriteLine($"Start screen popup: {game.GetComponent<UnifiedPopup>().headerText.text}");
