// The host's part, as the example plays it: loads the plug-in, opens the inventory with a chest,
// holds keys, clicks and runs frames. Output collects what the game and the plug-in print.
using System;
using System.IO;
using System.Linq;
using BepInEx;
using ItemSplitter;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Sets up the whole scene in its constructor, and in Dispose destroys the plug-in, releases
    /// every held key and restores Console.Out. Because it swaps Console.Out and writes static
    /// input state, the assembly runs its tests one at a time.
    /// </summary>
    public sealed class World : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can put the console back.
        /// </summary>
        private readonly TextWriter _console = Console.Out;
        public readonly StringWriter Output = new StringWriter();
        public readonly GameObject PluginObject = new GameObject("plugin");
        public readonly Inventory Player = new Inventory(4, 2);
        public readonly Container Chest;
        public readonly InventoryGui Gui;

        public World(Action afterLoad = null)
        {
            // Output is redirected before the plug-in loads, so its load message is captured.
            Console.SetOut(Output);
            PluginObject.AddComponent<Plugin>();
            // afterLoad runs once the plug-in is added but before the player, chest and GUI exist.
            afterLoad?.Invoke();
            // global:: is needed because the Player field hides the Player type inside this class.
            global::Player.m_localPlayer = new GameObject("player").AddComponent<global::Player>();
            global::Player.m_localPlayer.m_inventory = Player;
            Chest = NewChest();
            Gui = new GameObject("gui").AddComponent<InventoryGui>();
            Gui.Show(Chest);
            // Both keys start held, so a right-click passes the key check unless a test releases
            // them.
            UnityInput.Current.Held.UnionWith(new[] { KeyCode.LeftControl, KeyCode.LeftShift });
        }

        public Container NewChest()
        {
            var chest = new GameObject("chest").AddComponent<Container>();
            chest.m_inventory = new Inventory(4, 2);
            return chest;
        }

        public static ItemDrop.ItemData Add(Inventory inventory, string name, int stack, int max = 50)
        {
            inventory.AddItem(new ItemDrop.ItemData { m_stack = stack, m_shared = { m_name = name, m_maxStackSize = max } });
            // Returns the last listed item, taken as the one just added.
            return inventory.GetAllItems().Last();
        }

        public static int[] Stacks(Inventory inventory, string name) => inventory.GetAllItems().Where(i => i.m_shared.m_name == name).Select(i => i.m_stack).ToArray();

        // Presses the control with this label, after dragging the slider when given, in a frame.
        public void Press(string label, float? slider = null)
        {
            // A null label presses nothing, so only the slider moves.
            GUILayout.Press = label;
            GUILayout.Slide = slider;
            MonoBehaviour.RunFrame();
        }

        public bool DialogOpen()
        {
            // A frame runs first so Drawn reflects the dialog's current state.
            MonoBehaviour.RunFrame();
            return GUILayout.Drawn.Count > 0;
        }

        /// <summary>
        /// This is the second Button under the container, or null when there are fewer than two.
        /// </summary>
        public Button ShareButton => Gui.m_container.GetComponentsInChildren<Button>().Skip(1).FirstOrDefault();

        public string ShareLabel()
        {
            MonoBehaviour.RunFrame();
            return ShareButton.GetComponentInChildren<TMPro.TMP_Text>().text;
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(PluginObject);
            UnityInput.Current.Held.Clear();
            Console.SetOut(_console);
        }
    }
}
