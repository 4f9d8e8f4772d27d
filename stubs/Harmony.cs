/*
 * Stand-in for the one member of HarmonyX (the Harmony fork that the mod loader ships) that the
 * plug-in calls and Lib.Harmony lacks: UnpatchSelf removes every patch applied under this
 * instance's own id.
 */
namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        public static void UnpatchSelf(this Harmony harmony)
        {
            harmony.UnpatchAll(harmony.Id);
        }
    }
}
