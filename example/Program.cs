// Plays the mod loader's and the game's part: loads the plug-in, opens the inventory with a chest,
// then does one split and one Take 1/N as a player would, printing what happens.
using System;
using System.Linq;
using BepInEx;
using ItemSplitter;
using UnityEngine;

// AddComponent runs the plug-in's Awake at once; keeping it on its own GameObject lets the Destroy
// at the end send it OnDestroy.
var pluginObject = new GameObject("BepInEx_Manager");
pluginObject.AddComponent<Plugin>();

// The player and its inventory must exist before the InventoryGui is shown, since Show reads the
// local player's inventory.
Player.m_localPlayer = new GameObject("player").AddComponent<Player>();
Player.m_localPlayer.m_inventory = new Inventory(4, 2);
var chest = new GameObject("chest").AddComponent<Container>();
chest.m_nview = chest.gameObject.AddComponent<ZNetView>();
// A ZDO makes the chest's ZNetView valid here; without one IsValid is false.
chest.m_nview.m_zdo = new ZDO { m_uid = new ZDOID { UserID = 1, ID = 42 } };
chest.m_inventory = new Inventory(4, 2);
// With a stack limit of 50, each Add makes one stack in the first free slot from the top: wood at
// (0,0), stone at (1,0), flint at (2,0).
Add(chest.m_inventory, "Wood", 10);
Add(chest.m_inventory, "Stone", 8);
Add(chest.m_inventory, "Flint", 2);
var gui = new GameObject("InventoryGui").AddComponent<InventoryGui>();
gui.Show(chest);
Frame("Inventory opened with the chest");

Console.WriteLine("\n> Hold LeftControl + LeftShift, right-click the wood in the chest");
UnityInput.Current.Held.UnionWith(new[] { KeyCode.LeftControl, KeyCode.LeftShift });
// The wood is at (0,0), the first slot filled.
gui.m_containerGrid.RightClick(0, 0);
Frame("Split dialog");
// Slide and Press act on the next frame's slider and button, so they are set before Frame runs
// that frame.
GUILayout.Slide = 3;
GUILayout.Press = "Split";
Frame("Slider set to 3 and Split pressed");
UnityInput.Current.Held.Clear();

Console.WriteLine("\n> Press the button below the chest");
// Last() picks the copied Take 1/N button: GetComponentsInChildren lists the panel's own
// components, then its children in the order they were parented, and the copy was parented after
// the game's take-all button.
gui.m_container.GetComponentsInChildren<UnityEngine.UI.Button>().Last().onClick.Invoke();
Frame("Share dialog");
GUILayout.Slide = 3;
GUILayout.Press = "Take";
Frame("Take pressed with 3 people");
UnityEngine.Object.Destroy(pluginObject);

void Frame(string title)
{
    // RunFrame empties GUILayout.Drawn first, so only this frame's controls are printed.
    MonoBehaviour.RunFrame();
    Console.WriteLine($"\n--- {title}");
    foreach (string line in GUILayout.Drawn) Console.WriteLine("  | " + line);
    Console.WriteLine("  chest:  " + Describe(chest.GetInventory()));
    Console.WriteLine("  player: " + Describe(Player.m_localPlayer.GetInventory()));
    // As with the buttons, the last TMP_Text under the chest panel is the copied button's label,
    // not the take-all one.
    Console.WriteLine("  button below the chest: " + gui.m_container.GetComponentsInChildren<TMPro.TMP_Text>().Last().text);
}

static string Describe(Inventory inventory) => string.Join(", ", inventory.GetAllItems().Select(i => $"{i.m_shared.m_name} x{i.m_stack}"));

static void Add(Inventory inventory, string name, int stack)
{
    inventory.AddItem(new ItemDrop.ItemData { m_stack = stack, m_shared = { m_name = name, m_maxStackSize = 50 } });
}
