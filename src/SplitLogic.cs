/*
 * Splits one inventory stack into several. CanSplit and MaxStacks decide whether a stack can be
 * split and into how many. ComputeAmounts divides the amount, and Preview describes the result.
 * Split clones the original into empty slots, taking each new amount off the original so the total
 * is unchanged.
 */
using System;

namespace ItemSplitter
{
    internal static class SplitLogic
    {
        // The amounts each new stack gets when a stack of `total` is split
        // into `count`: as close to equal as the numbers allow, with the
        // earlier stacks one larger so nothing is left over.
        public static int[] ComputeAmounts(int total, int count)
        {
            if (count < 1) throw new ArgumentOutOfRangeException(nameof(count));
            // More stacks than items would leave some empty, so each stack gets at least one:
            // total 2 with count 5 gives [1, 1].
            if (count > total) count = total;

            var amounts = new int[count];
            int baseAmount = total / count;
            int extra = total % count;
            for (int i = 0; i < count; i++)
            {
                // With total 10 and count 3, base is 3 and extra is 1, giving [4, 3, 3].
                amounts[i] = baseAmount + (i < extra ? 1 : 0);
            }
            return amounts;
        }

        public static string Preview(int total, int count)
        {
            int[] amounts = ComputeAmounts(total, count);
            // The first amount is the largest and the last the smallest, so 10 split into 3 reads
            // "3 stacks of 3-4".
            int largest = amounts[0];
            int smallest = amounts[amounts.Length - 1];
            return largest == smallest
                ? $"{amounts.Length} stacks of {largest}"
                : $"{amounts.Length} stacks of {smallest}-{largest}";
        }

        public static bool CanSplit(ItemDrop.ItemData item)
        {
            return item != null && item.m_stack > 1 && item.m_shared.m_maxStackSize > 1;
        }

        // Each new stack needs an empty slot, and the one the original keeps
        // also counts.
        public static int MaxStacks(Inventory inventory, ItemDrop.ItemData item)
        {
            if (inventory == null || !CanSplit(item)) return 1;
            // A stack of 20 with 3 empty slots allows 4 stacks; a stack of 2 is capped at 2.
            return Math.Min(item.m_stack, inventory.GetEmptySlots() + 1);
        }

        // Splits the stack in place. Each extra stack goes into an empty
        // slot of the grid.
        public static int Split(Inventory inventory, ItemDrop.ItemData item, int count)
        {
            count = Math.Min(count, MaxStacks(inventory, item));
            if (count < 2) return 1;

            int[] amounts = ComputeAmounts(item.m_stack, count);
            int made = 1;
            // Starts at 1 because amounts[0] stays with the original, which ends at that size
            // after each new stack is taken off it.
            for (int i = 1; i < amounts.Length; i++)
            {
                Vector2i slot = inventory.FindEmptySlot(inventory.TopFirst(item));
                if (slot.x < 0 || slot.y < 0) break; // grid ran out after all

                PlaceNewStack(inventory, item, amounts[i], slot);
                made++;
            }
            return made;
        }

        private static void PlaceNewStack(Inventory inventory, ItemDrop.ItemData item, int amount, Vector2i slot)
        {
            // The new stack is a clone of the original with its own amount
            // and slot.
            ItemDrop.ItemData created = item.Clone();
            created.m_stack = amount;
            created.m_gridPos = slot;
            created.m_equipped = false;
            inventory.m_inventory.Add(created);

            inventory.RemoveItem(item, amount);
        }
    }
}
