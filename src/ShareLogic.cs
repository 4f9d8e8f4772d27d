/*
 * Runs the chest's Take 1/N share as a single remembered plan. StartShare groups the chest's items
 * by name and quality, records the owed amount per group in Active, and passes the plan to Take,
 * which moves what fits into the player's inventory and lowers each owed amount. When room runs
 * out the plan stays in Active, and Resume, through PlanFor, continues it only for the same chest
 * and the same local player. A plan is cleared once nothing is owed; only one plan exists at a
 * time, so starting a share elsewhere replaces it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ItemSplitter
{
    // "Take 1/N" under a chest panel: every item type in the chest counts for
    // an equal share for each of N people, and one of those shares is taken.
    // What has been taken is remembered per chest, so pressing the button
    // again hands over what the inventory had no room for.
    internal static class ShareLogic
    {
        private const int MaxNamesInMessage = 4;

        /// <summary>
        /// One entry per item type. Amount counts down as items are handed over, and it reaches
        /// zero when the type is done or when the chest no longer has the items.
        /// </summary>
        internal sealed class OwedItem
        {
            public string Name;
            public int Quality;
            public string DisplayName;
            public int Amount;
        }

        internal sealed class SharePlan
        {
            // The chest is recognised by its network object, or the component
            // when it has no ZNetView.
            public object ContainerKey;
            public Player Player;
            public int People;
            public List<OwedItem> Owed = new List<OwedItem>();

            public int TotalOwed => Owed.Sum(o => o.Amount);
        }

        public static SharePlan Active { get; private set; }

        // The unfinished share of this chest, or null when there is none.
        public static SharePlan PlanFor(Container container)
        {
            SharePlan plan = Active;
            if (plan == null || container == null) return null;
            // Equals compares boxed ZDO ids by value and components by reference, so a different
            // chest never matches.
            if (!Equals(plan.ContainerKey, KeyOf(container))) return null;
            // A plan that belongs to another player, or one already paid out, counts as no plan.
            if (plan.Player != Player.m_localPlayer || plan.TotalOwed == 0) return null;
            return plan;
        }

        private static object KeyOf(Container container)
        {
            ZNetView view = container.m_nview;
            if (view == null || !view.IsValid()) return container;
            ZDO zdo = view.GetZDO();
            return zdo != null ? zdo.m_uid : (object)container;
        }

        // "Take 1/N": every item type in the chest counts for an equal share
        // for each of N people; one of those shares is taken. Item types with
        // fewer than N among them are left alone.
        public static string StartShare(Container chest, Inventory player, int people)
        {
            Inventory container = chest != null ? chest.GetInventory() : null;
            if (container == null || player == null || people < 2) return null;

            var plan = new SharePlan { ContainerKey = KeyOf(chest), Player = Player.m_localPlayer, People = people };
            int left = 0;
            foreach (var group in container.GetAllItems().GroupBy(i => (Name: i.m_shared.m_name, Quality: i.m_quality)))
            {
                // Integer division of the group's total across all its stacks: 7 wood among 3
                // people gives 2, while 2 wood gives 0 and that type is left.
                int share = group.Sum(i => i.m_stack) / people;
                if (share == 0) { left++; continue; }
                plan.Owed.Add(new OwedItem { Name = group.Key.Name, Quality = group.Key.Quality, DisplayName = Localize(group.Key.Name), Amount = share });
            }
            // Any earlier plan is dropped here, even when nothing turns out to be owed.
            Active = plan;
            if (plan.Owed.Count == 0)
            {
                Active = null;
                return $"Nothing to share: every item type has fewer than {people}";
            }

            string result = Take(plan, container, player);
            if (left > 0) result += $"\n{left} item type(s) had fewer than {people} and were left";
            return result;
        }

        // Continues a share that the inventory had no room for.
        public static string Resume(Container chest, Inventory player)
        {
            SharePlan plan = PlanFor(chest);
            // Reads the chest's current inventory, so items put in or taken out since the last
            // press are taken into account.
            return plan == null ? null : Take(plan, chest.GetInventory(), player);
        }

        public static string DescribeOwed(SharePlan plan)
        {
            return Describe(plan.Owed.Where(o => o.Amount > 0).Select(o => (o.DisplayName, o.Amount)).ToList());
        }

        private static string Take(SharePlan plan, Inventory container, Inventory player)
        {
            var gone = new List<(string Name, int Amount)>();
            int taken = 0;

            foreach (OwedItem owed in plan.Owed)
            {
                if (owed.Amount == 0) continue;

                // Set when the player's inventory, not the chest, stops the transfer; it decides
                // below whether the rest stays owed or is written off.
                bool stuck = false;
                // Smallest stacks first.
                foreach (ItemDrop.ItemData item in container.GetAllItems().Where(i => i.m_shared.m_name == owed.Name && i.m_quality == owed.Quality).OrderBy(i => i.m_stack).ToList())
                {
                    if (owed.Amount == 0) break;

                    int amount = Math.Min(owed.Amount, item.m_stack);
                    int fits = MaxThatFits(player, item, amount);
                    if (fits > 0)
                    {
                        int moved = MoveToPlayer(container, player, item, fits);
                        owed.Amount -= moved;
                        taken += moved;
                        // Fewer items arrived than CanAddItem allowed, so the inventory is treated
                        // as full.
                        if (moved < fits) { stuck = true; break; }
                    }
                    // Leaves the rest of this type owed for a resume; later types are still tried
                    // by the outer loop.
                    if (fits < amount) { stuck = true; break; }
                }

                // Reaching here without being stuck means every matching stack was taken; zeroing
                // the entry makes TotalOwed ignore the shortfall.
                if (!stuck && owed.Amount > 0)
                {
                    // The rest is no longer there.
                    gone.Add((owed.DisplayName, owed.Amount));
                    owed.Amount = 0;
                }
            }

            var lines = new List<string>();
            // Any item moved during this press selects the success message, even if some entries
            // were written off.
            if (plan.TotalOwed == 0)
            {
                Active = null;
                lines.Add(taken > 0 ? $"Took your 1/{plan.People} share" : "Nothing taken: what you were owed is no longer in the chest");
            }
            else
            {
                lines.Add("Inventory full. Still owed: " + DescribeOwed(plan));
                lines.Add("Make room and press \"Resume share\"");
            }
            if (gone.Count > 0) lines.Add("No longer in the chest: " + Describe(gone));
            return string.Join("\n", lines);
        }

        // How much of this stack the player can take on top of what they have.
        // CanAddItem only answers yes or no, so search for the largest amount
        // that still fits.
        private static int MaxThatFits(Inventory player, ItemDrop.ItemData item, int wanted)
        {
            if (player.CanAddItem(item, wanted)) return wanted;

            // Binary search for the largest amount that CanAddItem accepts, assuming a smaller
            // amount fits whenever a larger one does: for wanted 10 where 6 fit, mid goes 5 (yes),
            // 7 (no), 6 (yes), and 6 is returned.
            int lo = 0, hi = wanted - 1;
            while (lo < hi)
            {
                int mid = (lo + hi + 1) / 2;
                if (player.CanAddItem(item, mid)) lo = mid; else hi = mid - 1;
            }
            return lo;
        }

        // Adds to the player and only removes what was actually added.
        private static int MoveToPlayer(Inventory container, Inventory player, ItemDrop.ItemData item, int amount)
        {
            // Counting before and after, rather than trusting AddItem, finds how many items
            // actually landed, even when only part of the clone was taken.
            int before = CountOf(player, item);

            ItemDrop.ItemData clone = item.Clone();
            clone.m_stack = amount;
            clone.m_equipped = false;
            player.AddItem(clone);

            // Clamped to the range 0 through amount, so the chest never loses more than was
            // requested.
            int moved = Math.Min(amount, Math.Max(0, CountOf(player, item) - before));
            if (moved > 0) container.RemoveItem(item, moved);
            return moved;
        }

        private static int CountOf(Inventory inventory, ItemDrop.ItemData like)
        {
            return inventory.GetAllItems().Where(i => i.m_shared.m_name == like.m_shared.m_name && i.m_quality == like.m_quality).Sum(i => i.m_stack);
        }

        private static string Describe(List<(string Name, int Amount)> items)
        {
            string names = string.Join(", ", items.Take(MaxNamesInMessage).Select(i => $"{i.Amount} {i.Name}"));
            int extra = items.Count - MaxNamesInMessage;
            return extra > 0 ? $"{names} and {extra} more" : names;
        }

        private static string Localize(string token)
        {
            return Localization.instance != null ? Localization.instance.Localize(token) : token;
        }
    }
}
