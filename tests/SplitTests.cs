/*
 * Drives the item-splitting plug-in through World. Each test builds a fresh world, right-clicks
 * grid slots with keys held, and checks the printed output, the dialog's drawn text and the
 * inventories. A click the plug-in declines reaches the game, which prints "game: uses".
 */
using ItemSplitter;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SplitTests
    {
        [Fact]
        public void LoadingPatchesTheGridAndUnloadingRestoresIt()
        {
            using var world = new World();
            World.Add(world.Chest.m_inventory, "$item_wood", 10);
            Assert.Contains("ItemSplitter 0.1.2 loaded", world.Output.ToString());

            // The constructor holds LeftControl and LeftShift, so this click opens the dialog and
            // the game's handler stays silent.
            world.Gui.m_containerGrid.RightClick(0, 0);
            Assert.True(world.DialogOpen());
            Assert.DoesNotContain("game: uses", world.Output.ToString());

            // Destroying the plug-in's object must undo its patch, so the same click now falls
            // through to the game.
            Object.Destroy(world.PluginObject);
            world.Gui.m_containerGrid.RightClick(0, 0);
            Assert.Contains("game: uses $item_wood", world.Output.ToString());
        }

        [Fact]
        public void RightClickOpensTheDialogOnlyWithTheKeysOnASplittableStack()
        {
            using var world = new World();
            World.Add(world.Player, "$item_wood", 10);
            World.Add(world.Player, "$item_coin", 1);
            World.Add(world.Player, "$item_sword", 2, max: 1);
            var grid = world.Gui.m_playerGrid;
            // These four clicks should each reach the game: a single coin, a sword whose max stack
            // is 1, wood with the plug-in disabled, and wood with LeftShift released.
            grid.RightClick(1, 0);
            grid.RightClick(2, 0);
            Plugin.Enabled.Value = false;
            grid.RightClick(0, 0);
            Plugin.Enabled.Value = true;
            BepInEx.UnityInput.Current.Held.Remove(KeyCode.LeftShift);
            grid.RightClick(0, 0);
            Assert.False(world.DialogOpen());
            // Splitting on the marker gives one more piece than there are matches, hence the minus
            // one.
            Assert.Equal(4, world.Output.ToString().Split("game: uses").Length - 1);

            // The right-hand key counts as the left one, and None is not required.
            BepInEx.UnityInput.Current.Held.Add(KeyCode.RightShift);
            grid.RightClick(0, 0);
            Assert.True(world.DialogOpen());
            world.Press("Cancel");
            // With both modifiers set to None, the click opens the dialog with no key held.
            BepInEx.UnityInput.Current.Held.Clear();
            Plugin.Modifier1.Value = Plugin.Modifier2.Value = KeyCode.None;
            grid.RightClick(0, 0);
            Assert.True(world.DialogOpen());
        }

        [Fact]
        public void SplitInPlaceDividesTheStackIntoEmptySlots()
        {
            using var world = new World();
            World.Add(world.Chest.m_inventory, "$item_wood", 10);
            for (int i = 0; i < 5; i++) World.Add(world.Chest.m_inventory, "$item_stone" + i, 1);
            world.Gui.m_containerGrid.RightClick(0, 0);

            // Two empty slots allow no more than 3 stacks.
            world.Press(null, slider: 5);
            // Six of the chest's eight slots are full, so only two new stacks fit beside the
            // original. 10 over 3 stacks is 3 with 1 left over, which gives 3-4.
            Assert.Contains("3 stacks of 3-4", GUILayout.Drawn);
            Assert.Contains("[x] Split into the chest", GUILayout.Drawn);
            world.Press("Split");
            Assert.Equal(new[] { 4, 3, 3 }, World.Stacks(world.Chest.m_inventory, "$item_wood"));
            Assert.False(world.DialogOpen());
        }

        [Fact]
        public void WithTheCheckboxClearedOneShareGoesOnTheCursor()
        {
            using var world = new World();
            var wood = World.Add(world.Player, "$item_wood", 10);
            world.Gui.m_playerGrid.RightClick(0, 0);

            // Pressing the checkbox's label clears it in the same frame that sets the slider to 3.
            world.Press("Split into the inventory", slider: 3);
            Assert.False(Plugin.SplitInPlace.Value);
            world.Press("Split");
            // The shares of 10 are 4, 3 and 3. The cursor holds the wood item itself with 4 as its
            // amount, while the slot still counts all 10.
            Assert.Same(wood, world.Gui.m_dragItem);
            Assert.Equal(4, world.Gui.m_dragAmount);
            Assert.Equal(10, wood.m_stack);
        }

        [Fact]
        public void TheOpenDialogHoldsTheGridUntilCancel()
        {
            using var world = new World();
            World.Add(world.Player, "$item_wood", 10);
            world.Gui.m_playerGrid.RightClick(0, 0);
            // While the dialog is open the grid ignores this click, so nothing is picked up.
            world.Gui.m_playerGrid.LeftClick(0, 0);
            Assert.Null(world.Gui.m_dragItem);

            world.Press("Cancel");
            Assert.False(world.DialogOpen());
            world.Gui.m_playerGrid.LeftClick(0, 0);
            Assert.NotNull(world.Gui.m_dragItem);
        }
    }
}
