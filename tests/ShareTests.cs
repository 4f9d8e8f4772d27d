/*
 * Drives the Take 1/N share along the player's path: Share presses the button below the chest,
 * then sets the dialog's slider to the number of people and presses Take. Each test builds a
 * World, fills the chest and sometimes the player's inventory, and checks three things: the stacks
 * that arrive, the centre message written to Output, and the button's label. FullInventory leaves
 * a share unfinished, so the resume and write-off tests start from a chest that still owes wood.
 */
using ItemSplitter;
using Xunit;

namespace Tests
{
    public class ShareTests
    {
        private static void Share(World world, int people)
        {
            // The press opens the dialog only when the shown chest has no unfinished share;
            // otherwise it resumes that share at once.
            world.ShareButton.onClick.Invoke();
            world.Press("Take", slider: people);
        }

        // 3 stacks of 2 wood among 2 people, with one free slot: 2 of the 3 wood owed arrive.
        private static World FullInventory()
        {
            var world = new World();
            for (int i = 0; i < 7; i++) World.Add(world.Player, "$item_stone" + i, 1);
            // Only one stack of 2 fits the player's single free slot, so 1 of the 3 wood owed
            // stays owed.
            for (int i = 0; i < 3; i++) World.Add(world.Chest.m_inventory, "$item_wood", 2, max: 2);
            Share(world, 2);
            Assert.Equal(new[] { 2 }, World.Stacks(world.Player, "$item_wood"));
            return world;
        }

        [Fact]
        public void TakeOneThirdHandsOverOneShareOfEachTypeWithEnough()
        {
            using var world = new World();
            World.Add(world.Chest.m_inventory, "$item_wood", 7);
            World.Add(world.Chest.m_inventory, "$item_stone", 8);
            World.Add(world.Chest.m_inventory, "$item_flint", 2);
            Assert.Equal("Take 1/N", world.ShareLabel());

            // Worked through: 7 wood / 3 gives 2 and 8 stone / 3 gives 2, with the remainders
            // staying in the chest; flint has 2, fewer than 3, so none is taken and it is counted
            // as left.
            Share(world, 3);
            Assert.Equal(new[] { 2 }, World.Stacks(world.Player, "$item_wood"));
            Assert.Equal(new[] { 2 }, World.Stacks(world.Player, "$item_stone"));
            Assert.Empty(World.Stacks(world.Player, "$item_flint"));
            Assert.Contains("[Center] Took your 1/3 share\n1 item type(s) had fewer than 3 and were left", world.Output.ToString());
            Assert.False(world.DialogOpen());
        }

        [Fact]
        public void AFullInventoryLeavesTheRestOwedUntilResumed()
        {
            using var world = FullInventory();
            Assert.Contains("Inventory full. Still owed: 1 $item_wood", world.Output.ToString());
            Assert.Equal("Resume share", world.ShareLabel());
            // The unfinished share belongs to the chest it was started on: another chest shows the
            // plain label, and showing the first chest again brings back the resume.
            world.Gui.Show(world.NewChest());
            Assert.Equal("Take 1/N", world.ShareLabel());
            world.Gui.Show(world.Chest);

            // Frees the stone at (0,0), so the resume has one slot for the last owed wood, which
            // becomes a new stack of 1 next to the stack of 2; the share is then done and the
            // label goes back.
            world.Player.RemoveItem(world.Player.GetItemAt(0, 0), 1);
            world.ShareButton.onClick.Invoke();
            Assert.Equal(new[] { 2, 1 }, World.Stacks(world.Player, "$item_wood"));
            Assert.Contains("Took your 1/2 share", world.Output.ToString());
            Assert.Equal("Take 1/N", world.ShareLabel());
        }

        [Fact]
        public void WhatLeftTheChestBeforeTheResumeIsWrittenOff()
        {
            using var world = FullInventory();
            // With the chest emptied, the owed wood is written off rather than kept, and the
            // finished share clears the resume label.
            world.Chest.m_inventory.m_inventory.Clear();
            world.ShareButton.onClick.Invoke();
            Assert.Contains("Nothing taken: what you were owed is no longer in the chest\nNo longer in the chest: 1 $item_wood", world.Output.ToString());
            Assert.Equal("Take 1/N", world.ShareLabel());
        }

        [Fact]
        public void NothingToShareWhenEveryTypeHasTooFew()
        {
            using var world = new World();
            World.Add(world.Chest.m_inventory, "$item_flint", 2);
            Share(world, 3);
            Assert.Contains("Nothing to share: every item type has fewer than 3", world.Output.ToString());
        }

        [Fact]
        public void NoButtonWhenTheSettingIsOff()
        {
            // The setting is read only in the InventoryGui.Awake postfix, so it must be off before
            // the inventory screen wakes for the button to be missing.
            using var world = new World(() => Plugin.TakeShareButtonEnabled.Value = false);
            Assert.Null(world.ShareButton);
        }
    }
}
