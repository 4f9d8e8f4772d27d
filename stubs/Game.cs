/*
 * Stand-in for the game's own classes that the plug-in uses: the inventory and its items, chests,
 * the network ids that tell chests apart, the local player, localization and the inventory
 * screen with its two grids. Members marked "stand-in only" are the host's: fill a grid, click a slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public struct Vector2i
{
    public int x, y;

    public Vector2i(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

public class ItemDrop : MonoBehaviour
{
    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        public int m_quality = 1;
        public Vector2i m_gridPos;
        public bool m_equipped;

        public ItemData Clone() => (ItemData)MemberwiseClone();

        public class SharedData
        {
            public string m_name = "";
            public int m_maxStackSize = 1;
        }
    }
}

// A width x height grid; each item holds one slot.
public class Inventory
{
    public List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    private readonly int m_width, m_height;

    public Inventory(int w, int h)
    {
        m_width = w;
        m_height = h;
    }

    public int GetWidth() => m_width;
    public int GetHeight() => m_height;
    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
    public ItemDrop.ItemData GetItemAt(int x, int y) => m_inventory.FirstOrDefault(i => i.m_gridPos.x == x && i.m_gridPos.y == y);
    public int GetEmptySlots() => m_width * m_height - m_inventory.Count;

    // Stand-in: items have no kinds here, so every item fills the grid from the top.
    public bool TopFirst(ItemDrop.ItemData item) => true;

    public Vector2i FindEmptySlot(bool topFirst)
    {
        for (int row = 0; row < m_height; row++)
        {
            int y = topFirst ? row : m_height - 1 - row;
            for (int x = 0; x < m_width; x++)
                if (GetItemAt(x, y) == null) return new Vector2i(x, y);
        }
        return new Vector2i(-1, -1);
    }

    public bool CanAddItem(ItemDrop.ItemData item, int stack = -1)
    {
        if (stack <= 0) stack = item.m_stack;
        int room = GetEmptySlots() * item.m_shared.m_maxStackSize + SameKind(item).Sum(i => item.m_shared.m_maxStackSize - i.m_stack);
        return stack <= room;
    }

    // Tops up stacks of the same item first, then fills empty slots; adds what fits when not all does.
    public bool AddItem(ItemDrop.ItemData item)
    {
        int left = item.m_stack;
        foreach (ItemDrop.ItemData same in SameKind(item))
        {
            int add = Math.Min(left, item.m_shared.m_maxStackSize - same.m_stack);
            same.m_stack += add;
            left -= add;
        }
        while (left > 0)
        {
            Vector2i slot = FindEmptySlot(TopFirst(item));
            if (slot.x < 0) return false;
            ItemDrop.ItemData added = item.Clone();
            added.m_stack = Math.Min(left, item.m_shared.m_maxStackSize);
            added.m_gridPos = slot;
            m_inventory.Add(added);
            left -= added.m_stack;
        }
        return true;
    }

    public bool RemoveItem(ItemDrop.ItemData item, int amount)
    {
        item.m_stack -= amount;
        if (item.m_stack <= 0) m_inventory.Remove(item);
        return true;
    }

    private List<ItemDrop.ItemData> SameKind(ItemDrop.ItemData item)
    {
        return m_inventory.Where(i => i.m_shared.m_name == item.m_shared.m_name && i.m_quality == item.m_quality).ToList();
    }
}

public struct ZDOID
{
    public long UserID;
    public uint ID;
}

public class ZDO
{
    public ZDOID m_uid;
}

public class ZNetView : MonoBehaviour
{
    // Stand-in only: the network object, set by the host; none means not valid.
    public ZDO m_zdo;

    public bool IsValid() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
}

public class Container : MonoBehaviour
{
    public ZNetView m_nview;
    // Stand-in only: set by the host.
    public Inventory m_inventory;

    public Inventory GetInventory() => m_inventory;
}

public class MessageHud
{
    public enum MessageType
    {
        Center = 2,
    }
}

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;
    // Stand-in only: set by the host.
    public Inventory m_inventory;

    public Inventory GetInventory() => m_inventory;

    public void Message(MessageHud.MessageType type, string msg) => Console.WriteLine($"[{type}] {msg}");
}

// Stand-in: the game's word lists are not here, so a $token reads as itself.
public class Localization
{
    public static Localization instance { get; } = new Localization();

    public string Localize(string text) => text;
}

public class UIInputHandler : MonoBehaviour { }

public class InventoryGrid : MonoBehaviour
{
    private Inventory m_inventory;
    private readonly List<UIInputHandler> m_elements = new List<UIInputHandler>();

    public Inventory GetInventory() => m_inventory;

    public Vector2i GetButtonPos(GameObject go)
    {
        int i = m_elements.FindIndex(e => e.gameObject == go);
        return new Vector2i(i % m_inventory.GetWidth(), i / m_inventory.GetWidth());
    }

    // Stand-in only: shows an inventory with one slot element per cell.
    public void SetInventory(Inventory inventory)
    {
        m_inventory = inventory;
        m_elements.Clear();
        for (int i = 0; i < inventory.GetWidth() * inventory.GetHeight(); i++)
            m_elements.Add(new GameObject("slot").AddComponent<UIInputHandler>());
    }

    // Stand-in only: the host clicks the slot at x, y.
    public void RightClick(int x, int y) => OnRightDown(m_elements[y * m_inventory.GetWidth() + x]);
    public void LeftClick(int x, int y) => OnLeftDown(m_elements[y * m_inventory.GetWidth() + x]);

    // The game uses the item: here it says so.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnRightDown(UIInputHandler element)
    {
        ItemDrop.ItemData item = ItemAt(element);
        if (item != null) Console.WriteLine($"game: uses {item.m_shared.m_name}");
    }

    // The game picks the whole stack up onto the cursor.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnLeftDown(UIInputHandler element)
    {
        ItemDrop.ItemData item = ItemAt(element);
        if (item != null) InventoryGui.instance.SetupDragItem(item, m_inventory, item.m_stack);
    }

    private ItemDrop.ItemData ItemAt(UIInputHandler element)
    {
        Vector2i pos = GetButtonPos(element.gameObject);
        return m_inventory.GetItemAt(pos.x, pos.y);
    }
}

public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance { get; private set; }

    public ItemDrop.ItemData m_dragItem;
    public int m_dragAmount;
    public Container m_currentContainer;
    public RectTransform m_container;
    public Button m_takeAllButton;
    public InventoryGrid m_playerGrid;
    public InventoryGrid m_containerGrid;

    // Builds what the game's scene holds: the two grids and the chest panel with its take-all button.
    private void Awake()
    {
        instance = this;
        m_playerGrid = new GameObject("player grid").AddComponent<InventoryGrid>();
        m_containerGrid = new GameObject("container grid").AddComponent<InventoryGrid>();
        m_container = (RectTransform)new GameObject("container").transform;
        m_takeAllButton = new GameObject("take all", typeof(Button)).GetComponent<Button>();
        m_takeAllButton.transform.SetParent(m_container);
        var label = new GameObject("text", typeof(TMP_Text));
        label.GetComponent<TMP_Text>().text = "Take all";
        label.transform.SetParent(m_takeAllButton.transform);
    }

    public void Show(Container container)
    {
        m_currentContainer = container;
        m_playerGrid.SetInventory(Player.m_localPlayer.GetInventory());
        if (container != null) m_containerGrid.SetInventory(container.GetInventory());
    }

    public void SetupDragItem(ItemDrop.ItemData item, Inventory inventory, int amount)
    {
        m_dragItem = item;
        m_dragAmount = amount;
    }
}
