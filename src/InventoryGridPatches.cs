/*
 * Two Harmony prefixes decide how mouse clicks on the inventory grid are handled. A right-click
 * with the modifiers held on a splittable stack opens the split dialog through Plugin.Menu. While
 * that dialog is open, left and right clicks are swallowed, because a prefix that returns false
 * skips the game's own handler.
 */
using HarmonyLib;
using UnityEngine;

namespace ItemSplitter
{
    // Right-click without modifiers keeps the vanilla behaviour: equip,
    // use, drop. With the modifier keys held, the item under the cursor
    // opens the split dialog instead.
    [HarmonyPatch(typeof(InventoryGrid), "OnRightDown")]
    internal static class InventoryGrid_OnRightDown_Patch
    {
        private static bool Prefix(InventoryGrid __instance, UIInputHandler element)
        {
            if (!Plugin.Enabled.Value) return true;
            // An open dialog blocks every right-click, and this check runs before the modifier
            // check, so a second dialog cannot be opened over the first.
            if (Plugin.Menu.IsOpen) return false;
            if (!InputHelper.ModifiersHeld()) return true;

            InventoryGui gui = InventoryGui.instance;
            if (gui != null && gui.m_dragItem != null) return true; // dropping a held item, not a click on one

            Inventory inventory = __instance.GetInventory();
            if (inventory == null || element == null) return true;

            // Maps the clicked slot's GameObject back to grid coordinates so the stack there can
            // be looked up.
            Vector2i pos = __instance.GetButtonPos(element.gameObject);
            ItemDrop.ItemData item = inventory.GetItemAt(pos.x, pos.y);
            if (!SplitLogic.CanSplit(item)) return true; // nothing under the cursor, or not stackable

            Plugin.Menu.OpenSplit(inventory, item);
            return false;
        }
    }

    // Left-clicks on the grid are ignored while the split dialog is open.
    [HarmonyPatch(typeof(InventoryGrid), "OnLeftDown")]
    internal static class InventoryGrid_OnLeftDown_Patch
    {
        private static bool Prefix()
        {
            return !Plugin.Menu.IsOpen;
        }
    }
}
