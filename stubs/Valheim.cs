// Stand-in for Valheim's game classes, a host that is not served here. Only the members the
// plug-in calls (and the fields its patches and the managers' replacements read), with simple
// storage and no game logic beyond what a member's name says. Methods that the plug-in patches are
// kept out of inlining so that their patches run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps all game state in plain lists and dictionaries: components register themselves in static
/// fields or lists from Awake, and prefabs, items and status effects are looked up by
/// GetStableHashCode. Values written to a ZDO by one member are read back by another, such as
/// CookingStation.SetSlot and GetSlot. The hash here is FNV-1a, so its values do not match the
/// hashes Valheim itself computes.
/// </summary>
public static class StringExtensionMethods
{
    /// <summary>A hash of the text that stays the same between runs (FNV-1a).</summary>
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            uint hash = 2166136261;
            foreach (char c in str) hash = (hash ^ c) * 16777619;
            return (int)hash;
        }
    }
}

public static class Utils
{
    public static string GetPrefabName(string name)
    {
        int clone = name.IndexOf("(Clone)", StringComparison.Ordinal);
        return clone >= 0 ? name.Substring(0, clone) : name;
    }
}

public struct ZDOID
{
    public long UserID;
    public uint ID;
    public ZDOID(long userID, uint id) { UserID = userID; ID = id; }
}

public static class ZDOVars
{
    public static readonly int s_rightItem = "RightItem".GetStableHashCode();
    public static readonly int s_leftItem = "LeftItem".GetStableHashCode();
}

public class ZDO
{
    public ZDOID m_uid;
    private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();
    private readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
    public string GetString(string name, string defaultValue = "") => _strings.TryGetValue(name, out string v) ? v : defaultValue;
    public void Set(string name, string value) => _strings[name] = value;
    public int GetInt(int hash, int defaultValue = 0) => _ints.TryGetValue(hash, out int v) ? v : defaultValue;
    public void Set(int hash, int value) => _ints[hash] = value;
}

public class ZDOMan
{
    public static ZDOMan instance = new ZDOMan();
    private readonly Dictionary<ZDOID, ZDO> _objects = new Dictionary<ZDOID, ZDO>();
    private uint _nextId;
    public const long s_sessionID = 1L;

    public ZDO CreateNewZDO()
    {
        ZDO zdo = new ZDO { m_uid = new ZDOID(s_sessionID, ++_nextId) };
        _objects[zdo.m_uid] = zdo;
        return zdo;
    }

    public ZDO GetZDO(ZDOID id) => _objects.TryGetValue(id, out ZDO zdo) ? zdo : null;
}

public class ZNetView : MonoBehaviour
{
    private ZDO m_zdo;
    private void Awake() => m_zdo = ZDOMan.instance.CreateNewZDO();
    public bool IsValid() => m_zdo != null;
    /// <summary>
    /// True whenever a ZDO exists, unlike the game, which checks whether the local session owns the
    /// ZDO.
    /// </summary>
    public bool IsOwner() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();
    public readonly Dictionary<int, GameObject> m_namedPrefabs = new Dictionary<int, GameObject>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        instance = this;
        foreach (GameObject prefab in m_prefabs) m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
    }

    public GameObject GetPrefab(string name) => GetPrefab(name.GetStableHashCode());
    public GameObject GetPrefab(int hash) => m_namedPrefabs.TryGetValue(hash, out GameObject prefab) ? prefab : null;
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();
    public List<StatusEffect> m_StatusEffects = new List<StatusEffect>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake() => instance = this;

    public GameObject GetItemPrefab(string name) => GetItemPrefab(name.GetStableHashCode());
    public GameObject GetItemPrefab(int hash) => m_items.FirstOrDefault(i => i.name.GetStableHashCode() == hash);
    public StatusEffect GetStatusEffect(int nameHash) => m_StatusEffects.FirstOrDefault(s => s.NameHash() == nameHash);
}

public class Localization
{
    public static Localization instance = new Localization();
    private readonly Dictionary<string, string> m_translations = new Dictionary<string, string>();
    /// <summary>
    /// Always English in this stub, while the game returns the language the player has selected.
    /// </summary>
    public string GetSelectedLanguage() => "English";
    public void AddWord(string key, string value) => m_translations[key] = value;

    /// <summary>Replaces each $key that has a translation; others stay as they are.</summary>
    public string Localize(string text) =>
        System.Text.RegularExpressions.Regex.Replace(text ?? "", @"\$([\w.]+)",
            m => m_translations.TryGetValue(m.Groups[1].Value, out string word) ? word : m.Value);
}

public class Skills
{
    public enum SkillType { None = 0, Swords = 1, Knives = 2, Clubs = 3, Cooking = 105, Farming = 106, All = 999 }
}

public class MessageHud
{
    public enum MessageType { TopLeft = 1, Center = 2 }
}

public class EffectList
{
    public EffectData[] m_effectPrefabs = new EffectData[0];

    [Serializable]
    public class EffectData
    {
        public GameObject m_prefab;
        public bool m_enabled = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1, ZDOID spawnerID = default)
    {
        List<GameObject> spawned = new List<GameObject>();
        foreach (EffectData effect in m_effectPrefabs)
        {
            if (!effect.m_enabled || effect.m_prefab == null) continue;
            GameObject go = UnityEngine.Object.Instantiate(effect.m_prefab);
            go.transform.SetParent(baseParent, false);
            go.transform.SetPositionAndRotation(basePos, baseRot);
            spawned.Add(go);
        }
        return spawned.ToArray();
    }
}

public class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public string m_tooltip = "";
    public Character m_character;
    public int NameHash() => name.GetStableHashCode();
    public virtual string GetTooltipString() => m_tooltip;
    public virtual void UpdateStatusEffect(float dt) { }
    public StatusEffect Clone() => (StatusEffect)MemberwiseClone();
}

public class SE_Stats : StatusEffect
{
    public Skills.SkillType m_raiseSkill;
    public float m_raiseSkillModifier;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetTooltipString() => m_tooltip;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void UpdateStatusEffect(float dt) { }
}

public class SEMan
{
    public static readonly int s_statusEffectWet = "Wet".GetStableHashCode();
    public readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();
    private Character m_character;

    public SEMan(Character character) { m_character = character; }

    public bool HaveStatusEffect(int nameHash) => m_statusEffects.Any(s => s.NameHash() == nameHash);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public StatusEffect AddStatusEffect(int nameHash, bool resetTime = false, int itemLevel = 0, float skillLevel = 0f, short variant = -1)
    {
        StatusEffect template = ObjectDB.instance?.GetStatusEffect(nameHash);
        return template == null ? null : AddStatusEffect(template, resetTime, itemLevel, skillLevel, variant);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public StatusEffect AddStatusEffect(StatusEffect statusEffect, bool resetTime = false, int itemLevel = 0, float skillLevel = 0f, short variant = -1)
    {
        StatusEffect existing = m_statusEffects.FirstOrDefault(s => s.NameHash() == statusEffect.NameHash());
        if (existing != null) return existing;
        StatusEffect added = statusEffect.Clone();
        added.m_character = m_character;
        m_statusEffects.Add(added);
        return added;
    }

    public bool RemoveStatusEffect(StatusEffect se, bool quiet = false) =>
        m_statusEffects.RemoveAll(s => s.NameHash() == se.NameHash()) > 0;
}

public class ZSyncAnimation : MonoBehaviour
{
    public float m_speed = 1f;
    public void SetSpeed(float speed) => m_speed = speed;
}

public class CharacterAnimEvent : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateFreezeFrame(float dt) { }
}

public class Character : MonoBehaviour
{
    public SEMan m_seman;
    private ZSyncAnimation m_zanim;
    public float m_health = 100f;
    public float m_maxHealth = 100f;
    public float m_stamina;
    public float m_eitr;
    public float m_freezeFrame;

    protected virtual void Awake()
    {
        m_seman = new SEMan(this);
        m_zanim = GetComponent<ZSyncAnimation>();
    }

    public float GetHealth() => m_health;
    public float GetMaxHealth() => m_maxHealth;
    public void SetHealth(float health) => m_health = health;
    public void AddStamina(float v) => m_stamina += v;
    public void AddEitr(float v) => m_eitr += v;
    public SEMan GetSEMan() => m_seman;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FreezeFrame(float duration) => m_freezeFrame = duration;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Stagger(long sender, Vector3 forceDirection) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void OnDeath() { }
}

public class Attack
{
    public Humanoid m_character;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Stop() => m_character.m_currentAttack = null;
}

public class Humanoid : Character
{
    public Attack m_currentAttack;
    public ItemDrop.ItemData m_rightItem;
    protected Inventory m_inventory = new Inventory(8, 4);

    public Inventory GetInventory() => m_inventory;
    public ItemDrop.ItemData GetRightItem() => m_rightItem;
    public bool InAttack() => m_currentAttack != null;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool StartAttack(Character target, bool secondaryAttack)
    {
        if (m_currentAttack != null) return false;
        m_currentAttack = new Attack { m_character = this };
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateAttack(float dt) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CustomFixedUpdate(float fixedDeltaTime) => UpdateAttack(fixedDeltaTime);

    /// <summary>The game's hotbar use calls this with a null inventory.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UseItem(Inventory inventory, ItemDrop.ItemData item, bool fromInventoryGui)
    {
        inventory ??= m_inventory;
        if (item.m_shared.m_food > 0f && this is Player player && player.EatFood(item)) inventory.RemoveItem(item, 1);
    }

    public void UseHotbarItem(int index)
    {
        ItemDrop.ItemData item = m_inventory.GetItemAt(index - 1, 0);
        if (item != null) UseItem(null, item, false);
    }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    private static readonly List<Player> s_players = new List<Player>();
    private readonly List<Food> m_foods = new List<Food>();
    public string m_playerName = "Stranger";
    public bool m_placeMode;
    public GameObject m_hovering;
    public readonly List<string> m_messages = new List<string>();
    private ZNetView m_nview;

    public class Food
    {
        public string m_name;
        public ItemDrop.ItemData m_item;
        public float m_time;
    }

    protected override void Awake()
    {
        base.Awake();
        m_nview = GetComponent<ZNetView>();
        s_players.Add(this);
    }

    private void OnDestroy() => s_players.Remove(this);

    public static List<Player> GetAllPlayers() => s_players;
    public ZDOID GetZDOID() => m_nview != null ? m_nview.GetZDO().m_uid : default;
    public bool IsOwner() => m_nview == null || m_nview.IsOwner();
    public string GetPlayerName() => m_playerName;
    public List<Food> GetFoods() => m_foods;
    /// <summary>
    /// Always 0 in this stub, while the game returns the player's level in the given skill.
    /// </summary>
    public float GetSkillLevel(Skills.SkillType skill) => 0f;
    /// <summary>
    /// Only records the text in m_messages, unlike the game, which shows it on the HUD.
    /// </summary>
    public void Message(MessageHud.MessageType type, string msg, int amount = 0) => m_messages.Add(msg);

    public bool EatFood(ItemDrop.ItemData item)
    {
        if (m_foods.Count >= 3 || m_foods.Any(f => f.m_name == item.m_dropPrefab.name)) return false;
        m_foods.Add(new Food { m_name = item.m_dropPrefab.name, m_item = item, m_time = item.m_shared.m_foodBurnTime });
        UpdateFood(0f, true);
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateFood(float dt, bool forceUpdate)
    {
        foreach (Food food in m_foods) food.m_time -= dt;
        m_foods.RemoveAll(f => f.m_time <= 0f);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ClearFood() => m_foods.Clear();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GetTotalFoodValue(out float hp, out float stamina, out float eitr)
    {
        hp = 25f; stamina = 50f; eitr = 0f;
        foreach (Food food in m_foods)
        {
            hp += food.m_item.m_shared.m_food;
            stamina += food.m_item.m_shared.m_foodStamina;
            eitr += food.m_item.m_shared.m_foodEitr;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool InPlaceMode() => m_placeMode;

    /// <summary>Hovers the given object: a piece while in place mode, an interactable otherwise.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateHover(GameObject target) => m_hovering = InPlaceMode() ? target?.GetComponent<Piece>()?.gameObject : target?.GetComponent<Interactable>() != null ? target : null;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Interact(GameObject go, bool hold, bool alt)
    {
        if (InPlaceMode()) return;
        go?.GetComponent<Interactable>()?.Interact(this, hold, alt);
    }
}

public interface Hoverable
{
    string GetHoverText();
    string GetHoverName();
}

public interface Interactable
{
    bool Interact(Humanoid user, bool hold, bool alt);
}

public class HoverText : MonoBehaviour, Hoverable
{
    public string m_text = "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText() => Localization.instance.Localize(m_text);
    public string GetHoverName() => Localization.instance.Localize(m_text);
}

public class ItemDrop : MonoBehaviour
{
    public static readonly List<ItemDrop> s_instances = new List<ItemDrop>();
    public ItemData m_itemData = new ItemData();

    private void Awake() => s_instances.Add(this);
    private void OnDestroy() => s_instances.Remove(this);

    public static ItemDrop DropItem(ItemData item, int amount, Vector3 position, Quaternion rotation)
    {
        ItemDrop drop = UnityEngine.Object.Instantiate(item.m_dropPrefab).GetComponent<ItemDrop>();
        drop.m_itemData = item.Clone();
        drop.m_itemData.m_stack = amount;
        drop.transform.SetPositionAndRotation(position, rotation);
        return drop;
    }

    [Serializable]
    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public GameObject m_dropPrefab;
        public int m_stack = 1;
        public int m_quality = 1;
        public bool m_equipped;
        public Vector2i m_gridPos;

        public ItemData Clone()
        {
            ItemData copy = (ItemData)MemberwiseClone();
            return copy;
        }

        public string GetStatusEffectTooltip(int quality, float skillLevel) =>
            m_shared.m_equipStatusEffect != null ? m_shared.m_equipStatusEffect.GetTooltipString() : "";
        public string GetChainTooltip(int quality, float skillLevel) => "";
        public string GetSetStatusEffectTooltip(int quality, float skillLevel) => "";

        /// <summary>The item's description and, for food, its food values.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTooltip(ItemData item, int qualityLevel, bool crafting, float worldLevel, int stackOverride = -1, bool appending = false)
        {
            string text = item.m_shared.m_description;
            if (item.m_shared.m_food > 0f)
                text += $"\n$item_food_health: {item.m_shared.m_food}\n$item_food_stamina: {item.m_shared.m_foodStamina}";
            string status = item.GetStatusEffectTooltip(qualityLevel, 0f);
            if (status.Length > 0) text += "\n\n" + status;
            return text;
        }

        public string GetTooltip(int stackOverride = -1) => GetTooltip(this, m_quality, false, 0f, stackOverride);

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public int m_maxStackSize = 1;
            public float m_food;
            public float m_foodStamina;
            public float m_foodEitr;
            public float m_foodBurnTime = 1800f;
            public Skills.SkillType m_skillType;
            public StatusEffect m_equipStatusEffect;
            public EffectList m_triggerEffect = new EffectList();
            public PieceTable m_buildPieces;
        }
    }
}

public struct Vector2i
{
    public int x, y;
    public Vector2i(int x, int y) { this.x = x; this.y = y; }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    private readonly int m_width;
    private readonly int m_height;

    public Inventory(int width, int height) { m_width = width; m_height = height; }

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
    public List<ItemDrop.ItemData> GetEquippedItems() => m_inventory.Where(i => i.m_equipped).ToList();
    public ItemDrop.ItemData GetItemAt(int x, int y) => m_inventory.FirstOrDefault(i => i.m_gridPos.x == x && i.m_gridPos.y == y);
    public int CountItems(string name) => m_inventory.Where(i => i.m_shared.m_name == name).Sum(i => i.m_stack);

    /// <summary>Fills partial stacks of the same item first, then free slots; false when it does not all fit.</summary>
    public bool AddItem(ItemDrop.ItemData item)
    {
        int room = m_inventory.Where(i => i.m_shared.m_name == item.m_shared.m_name)
            .Sum(i => i.m_shared.m_maxStackSize - i.m_stack) + (m_width * m_height - m_inventory.Count) * item.m_shared.m_maxStackSize;
        if (room < item.m_stack) return false;
        int left = item.m_stack;
        foreach (ItemDrop.ItemData stack in m_inventory.Where(i => i.m_shared.m_name == item.m_shared.m_name))
        {
            int moved = Math.Min(left, stack.m_shared.m_maxStackSize - stack.m_stack);
            stack.m_stack += moved;
            left -= moved;
        }
        while (left > 0)
        {
            ItemDrop.ItemData part = item.Clone();
            part.m_stack = Math.Min(left, item.m_shared.m_maxStackSize);
            int slot = Enumerable.Range(0, m_width * m_height).First(s => GetItemAt(s % m_width, s / m_width) == null);
            part.m_gridPos = new Vector2i(slot % m_width, slot / m_width);
            m_inventory.Add(part);
            left -= part.m_stack;
        }
        return true;
    }

    public bool RemoveItem(ItemDrop.ItemData item, int amount)
    {
        if (!m_inventory.Contains(item)) return false;
        item.m_stack -= amount;
        if (item.m_stack <= 0) m_inventory.Remove(item);
        return true;
    }
}

public class PieceTable : MonoBehaviour
{
    public List<GameObject> m_pieces = new List<GameObject>();
}

public class CraftingStation : MonoBehaviour
{
    public string m_name = "";
}

public class Piece : MonoBehaviour
{
    public string m_name = "";
    public string m_category = "";
    public CraftingStation m_craftingStation;
    public Requirement[] m_resources = new Requirement[0];

    [Serializable]
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public int m_amountPerLevel = 1;
        public bool m_recover = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDestroy() { }
}

public class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public int m_amount = 1;
    public bool m_enabled = true;
    public CraftingStation m_craftingStation;
    public int m_minStationLevel = 1;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}

public class CharacterDrop : MonoBehaviour
{
    public List<Drop> m_drops = new List<Drop>();

    [Serializable]
    public class Drop
    {
        public GameObject m_prefab;
        public int m_amountMin = 1;
        public int m_amountMax = 1;
        public float m_chance = 1f;
    }
}

public class Plant : MonoBehaviour
{
    public float m_growTime = 10f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetGrowTime() => m_growTime;
}

public class Pickable : MonoBehaviour
{
    public GameObject m_itemPrefab;
    public int m_amount = 1;
    public EffectList m_bonusEffect = new EffectList();
    private ZNetView m_nview;
    private bool m_picked;

    private void Awake() => m_nview = GetComponent<ZNetView>();

    /// <summary>Drops the crop, plus the bonus, once.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Pick(long sender, int bonus)
    {
        if (m_picked || !m_nview.IsOwner()) return;
        m_picked = true;
        ItemDrop.ItemData item = m_itemPrefab.GetComponent<ItemDrop>().m_itemData.Clone();
        item.m_dropPrefab = m_itemPrefab;
        ItemDrop.DropItem(item, m_amount + bonus, transform.position, Quaternion.identity);
    }
}

public class Fermenter : MonoBehaviour
{
    public Transform m_roofCheckPoint;
    private bool m_exposed;
    private bool m_hasRoof;

    /// <summary>No world geometry stands in this stand-in, so a cover check finds no roof.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateCover(float dt, bool forceUpdate = false)
    {
        m_hasRoof = false;
        m_exposed = true;
    }

    public bool IsCovered() => m_hasRoof && !m_exposed;
}

public class CookingStation : MonoBehaviour
{
    public enum Status { NotDone, Done, Burnt }

    public Transform[] m_slots = new Transform[0];
    public bool m_useFuel;
    public ItemDrop m_fuelItem;
    public int m_maxFuel = 10;
    public ItemDrop m_overCookedItem;
    public GameObject m_cookingObject;
    public ParticleSystem[] m_donePS = new ParticleSystem[0];
    public EffectList m_addEffect = new EffectList();
    public EffectList m_doneEffect = new EffectList();
    public EffectList m_overcookedEffect = new EffectList();
    public EffectList m_pickEffector = new EffectList();
    private ParticleSystem[] m_ps = new ParticleSystem[0];
    private AudioSource[] m_as = new AudioSource[0];
    private ZNetView m_nview;
    private float m_fuel;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake() => m_nview = GetComponent<ZNetView>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetFuel() => m_fuel;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateFuel(float dt) => m_fuel = Math.Max(0f, m_fuel - dt);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateVisual(bool fireLit) => m_cookingObject?.SetActive(fireLit);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsStationFull() => Enumerable.Range(0, m_slots.Length).All(i => m_nview.GetZDO().GetString("slot" + i) != "");

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsItemDone(string itemName) => m_overCookedItem != null && itemName == m_overCookedItem.name;

    /// <summary>
    /// cookedTime always comes back as 0 and cheated as false, while the game reads the cooked time
    /// from the ZDO; SetSlot here does not store it either.
    /// </summary>
    public void GetSlot(int slot, out string itemName, out float cookedTime, out Status status, out bool cheated)
    {
        ZDO zdo = m_nview.GetZDO();
        itemName = zdo.GetString("slot" + slot);
        cookedTime = 0f;
        status = (Status)zdo.GetInt(("slotstatus" + slot).GetStableHashCode());
        cheated = false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetSlot(int slot, string itemName, float cookedTime, Status status)
    {
        ZDO zdo = m_nview.GetZDO();
        zdo.Set("slot" + slot, itemName);
        zdo.Set(("slotstatus" + slot).GetStableHashCode(), (int)status);
        SetSlotVisual(slot, itemName, cookedTime, status);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_SetSlotVisual(long sender, int slot, string item) => SetSlotVisual(slot, item, 0f, Status.NotDone);

    /// <summary>Shows the slot's item as the slot's only child.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetSlotVisual(int i, string item, float cookedTime, Status status)
    {
        Transform slot = m_slots[i];
        if (slot.childCount > 0 && slot.GetChild(0).name == item) return;
        foreach (Transform child in slot.Cast<Transform>().ToList()) UnityEngine.Object.Destroy(child.gameObject);
        GameObject prefab = string.IsNullOrEmpty(item) ? null : ObjectDB.instance.GetItemPrefab(item);
        if (prefab == null) return;
        GameObject shown = new GameObject(item);
        shown.transform.SetParent(slot, false);
    }
}

public class FejdStartup : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update() { }
}

public delegate void PopupButtonCallback();

public abstract class PopupBase
{
    public string m_header;
    public string m_text;
}

public class YesNoPopup : PopupBase
{
    public readonly PopupButtonCallback m_yes;
    public readonly PopupButtonCallback m_no;

    public YesNoPopup(string header, string text, PopupButtonCallback yesCallback, PopupButtonCallback noCallback, bool localizeText = true, bool localizeHeader = true)
    {
        m_header = header;
        m_text = text;
        m_yes = yesCallback;
        m_no = noCallback;
    }
}

public class UnifiedPopup : MonoBehaviour
{
    private static UnifiedPopup instance;
    private readonly Stack<PopupBase> popupStack = new Stack<PopupBase>();
    public Button buttonLeft;
    public Button buttonRight;
    public TextMeshProUGUI headerText;
    public TextMeshProUGUI bodyText;
    public TMP_Text buttonLeftText;
    public TMP_Text buttonRightText;

    private void Awake()
    {
        instance = this;
        buttonLeft = gameObject.AddComponent<Button>();
        buttonRight = gameObject.AddComponent<Button>();
        headerText = gameObject.AddComponent<TextMeshProUGUI>();
        bodyText = gameObject.AddComponent<TextMeshProUGUI>();
        buttonLeftText = gameObject.AddComponent<TextMeshProUGUI>();
        buttonRightText = gameObject.AddComponent<TextMeshProUGUI>();
    }

    public static bool IsAvailable() => instance != null;
    public static bool IsVisible() => instance != null && instance.popupStack.Count > 0;

    public static void Push(PopupBase popup)
    {
        instance.popupStack.Push(popup);
        instance.headerText.text = popup.m_header;
        instance.bodyText.text = popup.m_text;
        if (popup is YesNoPopup yesNo)
        {
            instance.buttonLeft.onClick.RemoveAllListeners();
            instance.buttonLeft.onClick.AddListener(() => yesNo.m_yes());
            instance.buttonRight.onClick.RemoveAllListeners();
            instance.buttonRight.onClick.AddListener(() => yesNo.m_no());
        }
    }

    public static void Pop() => instance.popupStack.Pop();
}

public class Hud : MonoBehaviour
{
    public static Hud instance;
    public GameObject[] m_pieceCategoryTabs = new GameObject[0];
    public RectTransform m_pieceHealthRoot;

    private void Awake() => instance = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdatePieceList(Player player, string category) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnLeftClickCategory(int index) { }
}

public class Terminal : MonoBehaviour
{
    public static readonly Dictionary<string, ConsoleCommand> commands = new Dictionary<string, ConsoleCommand>();
    public readonly List<string> m_chatBuffer = new List<string>();

    public delegate void ConsoleEvent(ConsoleEventArgs args);

    public class ConsoleEventArgs
    {
        public string[] Args;
        public Terminal Context;
    }

    public class ConsoleCommand
    {
        public readonly string Command;
        public readonly string Description;
        private readonly ConsoleEvent action;

        public ConsoleCommand(string command, string description, ConsoleEvent action)
        {
            Command = command.ToLower();
            Description = description;
            this.action = action;
            commands[Command] = this;
        }

        public void RunAction(ConsoleEventArgs args) => action(args);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void InitTerminal() { }

    public void AddString(string text) => m_chatBuffer.Add(text);

    public void TryRunCommand(string text)
    {
        string[] args = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (args.Length > 0 && commands.TryGetValue(args[0].ToLower(), out ConsoleCommand command))
            command.RunAction(new ConsoleEventArgs { Args = args, Context = this });
        else AddString("Unknown command: " + text);
    }
}
