/*
 * The plugin's dialog window, drawn with Unity's immediate-mode GUI on the plugin's own GameObject.
 * OpenSplit shows the split dialog for one stack and OpenShare the Take 1/N dialog for a chest;
 * while either is open, IsOpen makes the InventoryGrid prefixes swallow clicks on the grids.
 */
using System;
using UnityEngine;

namespace ItemSplitter
{
    internal class SplitMenu : MonoBehaviour
    {
        private const int WindowId = 0x5911;

        private Rect _window = new Rect(400f, 200f, 300f, 0f);
        private Inventory _inventory;
        private ItemDrop.ItemData _item;
        private Container _chest;
        // The slider's value: the number of stacks, or of people.
        private int _count;

        public bool IsOpen => _item != null || _chest != null;

        public void OpenSplit(Inventory inventory, ItemDrop.ItemData item)
        {
            Close();
            _inventory = inventory;
            _item = item;
            _count = 2;
        }

        public void OpenShare(Container chest)
        {
            Close();
            _chest = chest;
            _count = 2;
        }

        private void Close()
        {
            _inventory = null;
            _item = null;
            _chest = null;
        }

        private void OnGUI()
        {
            if (!IsOpen) return;
            _window = GUILayout.Window(WindowId, _window, DrawWindow, _item != null ? "Split stack" : "Take 1/N");
        }

        private void DrawWindow(int id)
        {
            if (_item != null) DrawSplit(); else DrawShare();
        }

        private void DrawSplit()
        {
            GUILayout.Label($"{Localization.instance.Localize(_item.m_shared.m_name)} x{_item.m_stack}");
            _count = Slider(SplitLogic.MaxStacks(_inventory, _item));
            GUILayout.Label(SplitLogic.Preview(_item.m_stack, _count));
            // The checkbox is the setting itself, so ticking it is remembered.
            bool inChest = _inventory != Player.m_localPlayer.GetInventory();
            Plugin.SplitInPlace.Value = GUILayout.Toggle(Plugin.SplitInPlace.Value, inChest ? "Split into the chest" : "Split into the inventory");

            if (GUILayout.Button("Split"))
            {
                if (Plugin.SplitInPlace.Value)
                {
                    SplitLogic.Split(_inventory, _item, _count);
                }
                else
                {
                    // One share goes onto the cursor as the game's dragged item; the rest stays.
                    InventoryGui.instance.SetupDragItem(_item, _inventory, SplitLogic.ComputeAmounts(_item.m_stack, _count)[0]);
                }
                Close();
            }
            if (GUILayout.Button("Cancel")) Close();
        }

        private void DrawShare()
        {
            _count = Slider(Plugin.MaxSharePeople.Value);
            GUILayout.Label($"Take 1/{_count} of every item type");
            if (GUILayout.Button("Take"))
            {
                TakeShareButton.ShowMessage(ShareLogic.StartShare(_chest, Player.m_localPlayer.GetInventory(), _count));
                Close();
            }
            if (GUILayout.Button("Cancel")) Close();
        }

        // A whole-number slider from 2 up to max.
        private int Slider(int max)
        {
            return (int)Math.Round(GUILayout.HorizontalSlider(_count, 2f, max));
        }
    }
}
