/*
 * Loads an English-to-Japanese table from a tab-separated file next to the plugin assembly and
 * translates game strings through it. Load fills the shared static dictionaries before Harmony
 * patches and the injector component are registered. TranslateText and its helper try
 * progressively looser lookups: an exact match, a case-insensitive match, a match with markers
 * stripped, a match with whitespace trimmed, then a per-line pass. Number-bearing phrases are
 * rewritten with regular expressions, and "Key: value" lines are split so each half is translated
 * separately.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using BepInEx;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;
using TMPro;

namespace TinyRoguesJapanesePatch
{
    [BepInPlugin("com.antigravity.tinyrogues.japanese", "Tiny Rogues Japanese Patch", "1.0.0")]
    public class TinyRoguesJapanesePlugin : BasePlugin
    {
        /// <summary>
        /// Ordinal lookup; for a duplicated source line the last row in the file wins.
        /// </summary>
        public static Dictionary<string, string> ExactDict = new Dictionary<string, string>(StringComparer.Ordinal);
        /// <summary>
        /// Ignores case when comparing keys but stores them as written; for keys that differ only
        /// in case, the first row read wins.
        /// </summary>
        public static Dictionary<string, string> LowerDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Candidate phrases, filtered and sorted by descending key length in LoadDictionary.
        /// </summary>
        public static List<KeyValuePair<string, string>> PhraseList = new List<KeyValuePair<string, string>>();
        public static ManualLogSource LoggerInstance;
        public static TMP_FontAsset JaFallbackFont = null;
        public static bool SoTranslated = false;

        public override void Load()
        {
            // Must be set before LoadDictionary, whose error and info messages go through
            // LoggerInstance, including inside its catch block.
            LoggerInstance = Log;
            Log.LogInfo("[TinyRoguesJapanesePatch] Initializing...");

            LoadDictionary();

            // Uses the same identifier string as the BepInPlugin attribute.
            var harmony = new Harmony("com.antigravity.tinyrogues.japanese");
            // Runs after the dictionary is loaded, so patched methods start with populated tables.
            harmony.PatchAll(typeof(Patches));

            AddComponent<FontAndDataInjector>();

            Log.LogInfo("[TinyRoguesJapanesePatch] Harmony patches applied & component registered.");
        }

        public static void LoadDictionary()
        {
            try
            {
                // Resolves the file relative to the plugin DLL, not the game's working directory.
                string dllDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string tsvPath = Path.Combine(dllDir, "tinyrogues_ja_master.tsv");
                // With no file, every table stays empty and translations return their input
                // unchanged.
                if (!File.Exists(tsvPath))
                {
                    LoggerInstance.LogError($"Dictionary not found at: {tsvPath}");
                    return;
                }

                var lines = File.ReadAllLines(tsvPath, Encoding.UTF8);
                foreach (var line in lines)
                {
                    if (string.IsNullOrEmpty(line)) continue;
                    // Splits on the first tab only, so any later tabs stay in the Japanese text; a
                    // line beginning with a tab gives index 0 and is skipped.
                    int tabIdx = line.IndexOf('\t');
                    if (tabIdx > 0)
                    {
                        // Turns the two-character escape backslash-n into a real newline, so
                        // multi-line game strings can be keyed on one TSV row.
                        string en = line.Substring(0, tabIdx).Replace("\\n", "\n");
                        string ja = line.Substring(tabIdx + 1).Replace("\\n", "\n");
                        if (!string.IsNullOrEmpty(en) && !string.IsNullOrEmpty(ja))
                        {
                            ExactDict[en] = ja;
                            // ExactDict overwrites, but this guard keeps the first
                            // case-insensitive entry.
                            if (!LowerDict.ContainsKey(en))
                            {
                                LowerDict[en] = ja;
                            }

                            // Also store trimmed version
                            string trimmed = en.Trim();
                            string jaTrimmed = ja.Trim();
                            // A trimmed alias never replaces an existing key, so an explicit row
                            // for the trimmed text takes priority whatever its order.
                            if (trimmed.Length > 0 && !ExactDict.ContainsKey(trimmed))
                            {
                                ExactDict[trimmed] = jaTrimmed;
                                if (!LowerDict.ContainsKey(trimmed))
                                {
                                    LowerDict[trimmed] = jaTrimmed;
                                }
                            }
                        }
                    }
                }

                // Pre-filter short/medium phrases for substring replacement (length between 3 and 45)
                foreach (var kv in ExactDict)
                {
                    // Keeps keys of 3 to 45 characters without newlines, parentheses or rich-text
                    // tags, and skips identity entries whose value equals the key.
                    if (kv.Key.Length >= 3 && kv.Key.Length <= 45 && 
                        !kv.Key.Contains("\n") && 
                        !kv.Key.Contains("(") && 
                        !kv.Key.Contains("<") &&
                        kv.Key != kv.Value)
                    {
                        PhraseList.Add(kv);
                    }
                }

                // Sort phrase list descending by length so longest phrases match first
                PhraseList.Sort((a, b) => b.Key.Length.CompareTo(a.Key.Length));

                LoggerInstance.LogInfo($"[TinyRoguesJapanesePatch] Loaded {ExactDict.Count} exact entries ({PhraseList.Count} phrases).");
            }
            catch (Exception ex)
            {
                // An exception mid-file leaves whatever entries were already added in place.
                LoggerInstance.LogError($"Error loading dictionary: {ex}");
            }
        }

        /// <summary>
        /// Tests single UTF-16 chars against the hiragana, katakana and CJK unified ranges;
        /// characters outside these blocks return false.
        /// </summary>
        public static bool ContainsJapanese(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if ((c >= 0x3040 && c <= 0x309F) || // hiragana
                    (c >= 0x30A0 && c <= 0x30FF) || // katakana
                    (c >= 0x4E00 && c <= 0x9FFF))  // kanji
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only ASCII A–Z and a–z count; accented Latin letters do not.
        /// </summary>
        public static bool HasAsciiLetters(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'))
                {
                    return true;
                }
            }
            return false;
        }

        public static string TranslateText(string input)
        {
            // Strings without ASCII letters, such as numbers or already-Japanese text, return the
            // same instance untranslated.
            if (string.IsNullOrEmpty(input) || !HasAsciiLetters(input)) return input;

            // 1. Exact match check (Case-Sensitive first!)
            if (ExactDict.TryGetValue(input, out string translated))
            {
                return translated;
            }

            // 2. Exact match check (Case-Insensitive fallback)
            if (LowerDict.TryGetValue(input, out translated))
            {
                return translated;
            }

            // 3. Strip ##highlight markers and try again
            // The markers are removed only for the lookup; a hit returns the plain translation
            // without them.
            if (input.Contains("//") || input.Contains("##"))
            {
                // Removes every "//" and "##" occurrence, not just those at the ends.
                string noHashes = input.Replace("//", "").Replace("##", "");
                if (ExactDict.TryGetValue(noHashes, out translated))
                {
                    return translated;
                }
                if (LowerDict.TryGetValue(noHashes, out translated))
                {
                    return translated;
                }
            }

            // 4. Trim whitespace on ends, look up core token, and re-append whitespace
            string tCore = input.Trim();
            // Runs only when trimming removed something. Example: "  Sword " trims to "Sword" at
            // index 2 and returns "  " + translation + " ".
            if (tCore.Length > 0 && tCore.Length != input.Length)
            {
                if (ExactDict.TryGetValue(tCore, out string coreTranslated) || LowerDict.TryGetValue(tCore, out coreTranslated))
                {
                    int start = input.IndexOf(tCore, StringComparison.Ordinal);
                    return input.Substring(0, start) + coreTranslated + input.Substring(start + tCore.Length);
                }
            }

            // 5. If multiline, translate line by line
            if (input.Contains("\n"))
            {
                // Each line gets its own exact, trimmed, regex and key-value pass.
                var lines = input.Split('\n');
                bool anyChanged = false;
                for (int i = 0; i < lines.Length; i++)
                {
                    string t = TranslateSingleLine(lines[i]);
                    if (t != lines[i])
                    {
                        lines[i] = t;
                        anyChanged = true;
                    }
                }
                // If no line changed, control falls through and the whole multi-line string is
                // tried once more as a single line.
                if (anyChanged) return string.Join("\n", lines);
            }

            // 6. Single-line translation
            return TranslateSingleLine(input);
        }

        private static string TranslateSingleLine(string line)
        {
            if (string.IsNullOrEmpty(line) || !HasAsciiLetters(line)) return line;

            // 1. Exact or trimmed exact (Case-Sensitive first!)
            if (ExactDict.TryGetValue(line, out string translated))
            {
                return translated;
            }
            if (LowerDict.TryGetValue(line, out translated))
            {
                return translated;
            }

            // An all-whitespace line trims to empty and skips this lookup.
            string trimmed = line.Trim();
            if (trimmed.Length > 0)
            {
                if (ExactDict.TryGetValue(trimmed, out translated) || LowerDict.TryGetValue(trimmed, out translated))
                {
                    int start = line.IndexOf(trimmed, StringComparison.Ordinal);
                    return line.Substring(0, start) + translated + line.Substring(start + trimmed.Length);
                }
            }

            // The replacements below run in sequence on this string, each seeing the previous
            // results.
            string current = line;

            // 2. Default regex patterns (Format combinations)
            // Floor 11
            current = System.Text.RegularExpressions.Regex.Replace(
                current, 
                @"\bFloor\s+(\d+)\b", 
                "フロア $1", 
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );
            // Room 603
            current = System.Text.RegularExpressions.Regex.Replace(
                current, 
                @"\bRoom\s+(\d+)\b", 
                "部屋 $1", 
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );
            // Up to level 10
            current = System.Text.RegularExpressions.Regex.Replace(
                current,
                @"\bUp to level\s+(\d+)\b",
                "最大レベル$1まで",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );
            // Level 8
            current = System.Text.RegularExpressions.Regex.Replace(
                current,
                @"\bLevel\s+(\d+)\b",
                "レベル $1",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );
            // Cinder 33
            current = System.Text.RegularExpressions.Regex.Replace(
                current,
                @"\bCinder\s+(\d+)\b",
                "シンダー $1",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );

            // (12 currently, up to 24)
            current = System.Text.RegularExpressions.Regex.Replace(
                current,
                @"\(([+\-]?\d+(?:\.\d+)?%?)\s+currently,\s*up to\s+([+\-]?\d+(?:\.\d+)?%?)\)",
                "(現在 $1 / 最大 $2)",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );
            // (38 total currently)
            current = System.Text.RegularExpressions.Regex.Replace(
                current,
                @"\(([+\-]?\d+(?:\.\d+)?%?)\s+total currently\)",
                "(現在合計 $1)",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );
            // (6.52 each currently)
            current = System.Text.RegularExpressions.Regex.Replace(
                current,
                @"\(([+\-]?\d+(?:\.\d+)?%?)\s+each currently\)",
                "(現在各 $1)",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );
            // (185% currently)
            current = System.Text.RegularExpressions.Regex.Replace(
                current,
                @"\(([+\-]?\d+(?:\.\d+)?%?)\s+currently\)",
                "(現在 $1)",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );
            // (6 seconds cooldown)
            current = System.Text.RegularExpressions.Regex.Replace(
                current,
                @"\((\d+(?:\.\d+)?)\s+seconds?\s+cooldown\)",
                "(クールダウン $1秒)",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );
            // [Uses left: 01p / 06p]
            current = System.Text.RegularExpressions.Regex.Replace(
                current,
                @"\[Uses left:\s*(.+?)\]",
                "[残り使用回数: $1]",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );

            // 3. Key:Value splitting (e.g. Effect: Add random effect)
            int idx = current.IndexOf(':');
            // Splits at the first colon. A colon in first or last position, or a key containing
            // "<", skips splitting so tag attributes are not treated as keys.
            if (idx > 0 && idx < current.Length - 1 && !current.Substring(0, idx).Contains("<"))
            {
                string key = current.Substring(0, idx);
                string val = current.Substring(idx + 1);

                // Only leading spaces, bullets and tabs are stripped, so "Effect :" keeps its
                // trailing space and must be keyed that way.
                string keyTrim = key.TrimStart(' ', '•', '\t').Replace("##", "").Replace("//", "");
                if (ExactDict.TryGetValue(keyTrim, out string keyTranslated) || LowerDict.TryGetValue(keyTrim, out keyTranslated))
                {
                    // Searches the original key case-insensitively to recover a leading prefix
                    // such as "• ". If markers sat inside the key, the search fails and the prefix
                    // is dropped.
                    int keyIdx = key.IndexOf(keyTrim, StringComparison.OrdinalIgnoreCase);
                    string prefix = keyIdx >= 0 ? key.Substring(0, keyIdx) : "";
                    // The value is translated recursively. Each call gets a shorter substring, so
                    // the recursion ends. Example: "• Effect: Add random effect" becomes "• " +
                    // translated key + ":" + translated " Add random effect".
                    current = prefix + keyTranslated + ":" + TranslateSingleLine(val);
                }
            }

            // When no key matches, the regex-rewritten line is still returned, with English words
            // outside the patterns left as they were.
            return current;
        }
    }
}
