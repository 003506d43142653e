// Stand-in for the one overload of the loader's Harmony fork that the plug-in calls and
// Lib.Harmony lacks; the patching itself is Lib.Harmony's.
using System;

namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        /// <summary>
        /// Applies the patch methods of one class.
        /// </summary>
        public static void PatchAll(this Harmony harmony, Type type)
        {
            harmony.CreateClassProcessor(type).Patch();
        }
    }
}
