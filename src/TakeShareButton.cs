/*
 * The "Take 1/N" button below the chest panel. A postfix on InventoryGui.Awake makes it once, as a
 * copy of the game's take-all button, when the TakeShareButton setting is on. RefreshLabel, called
 * from Plugin.Update every frame, makes it read "Resume share" while the open chest has an
 * unfinished share. A press resumes that share, or else asks SplitMenu for the number of people.
 */
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ItemSplitter
{
    internal static class TakeShareButton
    {
        private const string TakeLabel = "Take 1/N";
        private const string ResumeLabel = "Resume share";

        private static Button _button;
        private static TMP_Text _label;

        internal static void Create(InventoryGui gui)
        {
            if (gui.m_container == null || gui.m_takeAllButton == null)
            {
                Plugin.LogWarning("Chest panel or take-all button not found, so there is no Take 1/N button");
                return;
            }

            _button = Object.Instantiate(gui.m_takeAllButton, gui.m_container);
            // A new event drops the take-all action, which the copy would otherwise keep.
            _button.onClick = new Button.ButtonClickedEvent();
            _button.onClick.AddListener(OnPress);

            // Hangs from the bottom middle of the chest panel, then moved by the nudge setting.
            var rect = (RectTransform)_button.transform;
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0f);
            rect.pivot = new Vector2(0.5f, 1f);
            rect.anchoredPosition = new Vector2(0f, -8f) + Plugin.TakeShareButtonNudge.Value;

            _label = _button.GetComponentInChildren<TMP_Text>();
            _label.text = TakeLabel;
        }

        public static void RefreshLabel()
        {
            if (_button == null) return;
            _label.text = ShareLogic.PlanFor(InventoryGui.instance.m_currentContainer) != null ? ResumeLabel : TakeLabel;
        }

        private static void OnPress()
        {
            Container chest = InventoryGui.instance.m_currentContainer;
            if (ShareLogic.PlanFor(chest) != null)
                ShowMessage(ShareLogic.Resume(chest, Player.m_localPlayer.GetInventory()));
            else
                Plugin.Menu.OpenShare(chest);
        }

        internal static void ShowMessage(string text)
        {
            if (text != null) Player.m_localPlayer.Message(MessageHud.MessageType.Center, text);
        }
    }

    [HarmonyPatch(typeof(InventoryGui), "Awake")]
    internal static class InventoryGui_Awake_Patch
    {
        private static void Postfix(InventoryGui __instance)
        {
            // Read once, when the game's inventory screen wakes: hence "requires a restart".
            if (Plugin.TakeShareButtonEnabled.Value) TakeShareButton.Create(__instance);
        }
    }
}
