/*
 * Harmony prefixes catch strings on their way into the game's stat-description formatting and
 * text-display methods and swap them for the result of TinyRoguesJapanesePlugin.TranslateText.
 * Each prefix takes the target method's string argument by ref and overwrites it, so the original
 * method then runs on the translated text. Null or empty strings are left unchanged.
 */
using HarmonyLib;
using TMPro;
using UI.Text;
using Stats;

namespace TinyRoguesJapanesePatch
{
    public static class Patches
    {
        /// <summary>
        /// The parameter name must match the patched method's parameter name, because Harmony binds
        /// prefix arguments by name.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(StatDescriptionUtility), "FillInDescriptionValues")]
        public static void Prefix_FillInDescriptionValues(ref string description)
        {
            // This guard means TranslateText never sees null or empty input.
            if (!string.IsNullOrEmpty(description))
            {
                description = TinyRoguesJapanesePlugin.TranslateText(description);
            }
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(StatDescriptionUtility), "FillInDescriptionValuesForStatusEffect")]
        public static void Prefix_FillInDescriptionValuesForStatusEffect(ref string description)
        {
            if (!string.IsNullOrEmpty(description))
            {
                description = TinyRoguesJapanesePlugin.TranslateText(description);
            }
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(TextMeshProxy), "SetText")]
        public static void Prefix_TextMeshProxy_SetText(ref string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                text = TinyRoguesJapanesePlugin.TranslateText(text);
            }
        }

        [HarmonyPatch(typeof(TextMeshProxy), "AddText")]
        [HarmonyPrefix]
        public static void Prefix_TextMeshProxy_AddText(ref string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                text = TinyRoguesJapanesePlugin.TranslateText(text);
            }
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(TextMeshProxy), "ApplyColorToText")]
        public static void Prefix_TextMeshProxy_ApplyColorToText(ref string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                text = TinyRoguesJapanesePlugin.TranslateText(text);
            }
        }

        /// <summary>
        /// Patching the setter of the text property catches every assignment to it on any TMP_Text
        /// instance.
        /// </summary>
        [HarmonyPatch(typeof(TMP_Text), "set_text")]
        [HarmonyPrefix]
        public static void Prefix_TMP_Text_set_text(ref string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                value = TinyRoguesJapanesePlugin.TranslateText(value);
            }
        }
    }
}
