/*
 * Decides whether the configured pair of modifier keys is down, reading each key through BepInEx's
 * UnityInput; the right-click patch calls ModifiersHeld before it opens the split dialog.
 */
using BepInEx;
using UnityEngine;

namespace ItemSplitter
{
    // Checks whether the configured modifier keys are held. The generic
    // modifier KeyCodes (LeftShift, LeftControl, LeftAlt) mean either the
    // left or the right key; pressing the right key is not the same as
    // pressing the left key, so each side is checked on its own.
    internal static class InputHelper
    {
        public static bool ModifiersHeld()
        {
            // Both keys must be held; with both settings at None this is always true, so a plain
            // right-click opens the dialog.
            return IsHeld(Plugin.Modifier1.Value) && IsHeld(Plugin.Modifier2.Value);
        }

        private static bool IsHeld(KeyCode key)
        {
            switch (key)
            {
                // None means the key is not required, so it counts as held.
                case KeyCode.None:
                    return true;
                case KeyCode.LeftControl:
                case KeyCode.RightControl:
                    return Get(KeyCode.RightControl) || Get(KeyCode.LeftControl);
                case KeyCode.LeftShift:
                case KeyCode.RightShift:
                    return Get(KeyCode.RightShift) || Get(KeyCode.LeftShift);
                case KeyCode.LeftAlt:
                case KeyCode.RightAlt:
                    return Get(KeyCode.RightAlt) || Get(KeyCode.LeftAlt);
                default:
                    // Any other key is checked exactly as configured.
                    return Get(key);
            }
        }

        private static bool Get(KeyCode key)
        {
            return UnityInput.Current.GetKey(key);
        }
    }
}
