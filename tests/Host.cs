/*
 * Builds one game state that every test shares. It makes font assets, three assets, a scene label
 * and KeyTags entries, then loads the plug-in in the DLL's folder while no font file exists. It
 * runs frames in steps and records values between them. Everything written to the console during
 * that run is kept as Log, which tests search for the plug-in's messages. WithDictionary swaps in
 * a test's own dictionary rows and reloads the tables, then restores the shipped file and tables.
 * The assembly attribute turns off parallel tests because this state, the working folder, the
 * console writer and the dictionary file are all shared.
 */
using System;
using System.IO;
using Combat.Equipment;
using Combat.Status_Effects;
using Items.Consumables;
using TinyRoguesJapanesePatch;
using TMPro;
using UI.Text;
using UnityEngine;
using Weapons;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TinyRoguesJapanesePatch.Tests
{
    /// <summary>
    /// Plays the host's part once for the whole run: the game's state, Load() as the loader calls
    /// it, then about three seconds of frames, noting what the game shows on the way.
    /// </summary>
    internal sealed class Host
    {
        public const string FontFile = @"C:\Windows\Fonts\meiryo.ttc";

        /// <summary>
        /// Lazy runs the constructor once, on the first read of Game, and its default mode makes
        /// concurrent first reads wait for that one run.
        /// </summary>
        private static readonly Lazy<Host> instance = new Lazy<Host>(() => new Host());

        public static Host Game => instance.Value;

        /// <summary>
        /// The folder of the plug-in's assembly: the dictionary file is read there and the font
        /// file is written there.
        /// </summary>
        public static string DllDir => Path.GetDirectoryName(typeof(TinyRoguesJapanesePlugin).Assembly.Location);

        public readonly TMP_FontAsset MainFont = new TMP_FontAsset { name = "Main" };
        public readonly TMP_FontAsset TitleFont;
        /// <summary>
        /// Not readonly because it is assigned inside the lambda in the constructor, where a
        /// readonly field cannot be set.
        /// </summary>
        public TMP_FontAsset LateFont;
        public readonly Weapon Sword = new Weapon { weaponName = "Iron Sword" };
        public readonly Equipment Armor = new Equipment { itemName = "Leather Armor", description = "" };
        public readonly DurationBasedBuffDebuffStatusEffect Burn = new DurationBasedBuffDebuffStatusEffect { displayName = "Burning", worldTextOnApply = "You are on fire!", activeDescription = "Take {0} damage each second." };
        public readonly TextMeshProUGUI SceneText = new TextMeshProUGUI { text = "Start Game" };
        /// <summary>
        /// Two distinct colours let tests tell which English key a Japanese entry took its colour
        /// from.
        /// </summary>
        public readonly Color Red = new Color(1f, 0f, 0f);
        public readonly Color Orange = new Color(1f, 0.5f, 0f);

        public readonly string Log;
        public bool FontMadeWithoutFile;
        public string SwordBeforeHalfSecond;
        public string SceneTextBeforeRefresh;

        private Host()
        {
            // Title's table already holds Main, so tests can check that the fallback goes ahead of
            // an existing entry.
            TitleFont = new TMP_FontAsset { name = "Title", fallbackFontAssetTable = new Il2CppSystem.Collections.Generic.List<TMP_FontAsset> { MainFont } };
            // Burning and Fire share red, while 燃焼 is already present in orange, which tests
            // expect to stay.
            KeyTags.Dictionary = new Il2CppSystem.Collections.Generic.Dictionary<string, Color> { ["Burning"] = Red, ["燃焼"] = Orange, ["Fire"] = Red };
            Directory.SetCurrentDirectory(DllDir);
            // Starts with no font file, so the first frames run without one.
            File.Delete(FontFile);
            Log = Capture(() =>
            {
                // Runs Load(), then 0.4 s of frames before the half-second mark, then creates the
                // font file, then 1.0 s more. A late font asset follows, then 0.9 s more (2.3 s
                // in) and a reading of the scene text, then 0.7 s to reach about 3.0 s.
                new TinyRoguesJapanesePlugin().Load();
                FrameLoop.Run(0.4f);
                SwordBeforeHalfSecond = Sword.weaponName;
                // True here would mean a font asset was made while no file existed.
                FontMadeWithoutFile = TinyRoguesJapanesePlugin.JaFallbackFont != null;
                File.WriteAllBytes(FontFile, Array.Empty<byte>());
                FrameLoop.Run(1.0f);
                LateFont = new TMP_FontAsset { name = "Late" };
                FrameLoop.Run(0.9f);
                SceneTextBeforeRefresh = SceneText.text;
                FrameLoop.Run(0.7f);
            });
            // Removes the file again so a later run starts without one.
            File.Delete(FontFile);
        }

        /// <summary>
        /// Returns what the body writes to the console.
        /// </summary>
        public static string Capture(Action body)
        {
            // The old writer is put back in finally, so the console is restored even if the body
            // throws; in that case the captured text is not returned.
            var previous = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                body();
            }
            finally
            {
                Console.SetOut(previous);
            }
            return writer.ToString();
        }

        /// <summary>
        /// Runs the body with the tables loaded from the given rows beside the DLL (no file when
        /// null), then puts the shipped dictionary back. Returns what was logged.
        /// </summary>
        public static string WithDictionary(string rows, Action body)
        {
            // Builds the shared run first, so Load() and its frames use the shipped dictionary,
            // not these rows.
            _ = Game;
            string path = Path.Combine(DllDir, "tinyrogues_ja_master.tsv");
            // Keeps the shipped bytes so the finally block can write them back even if the body
            // fails.
            byte[] shipped = File.ReadAllBytes(path);
            try
            {
                File.Delete(path);
                // Null rows leave no file at all, which is how the missing-dictionary case is set
                // up.
                if (rows != null)
                {
                    File.WriteAllText(path, rows);
                }
                return Capture(() =>
                {
                    Reload();
                    body();
                });
            }
            finally
            {
                // Restores the shipped file and reloads the tables from it; Capture keeps that
                // reload's messages out of the test's log.
                File.WriteAllBytes(path, shipped);
                Capture(Reload);
            }
        }

        private static void Reload()
        {
            // Empties all three tables before LoadDictionary runs, so rows from the previous file
            // do not stay in them.
            TinyRoguesJapanesePlugin.ExactDict.Clear();
            TinyRoguesJapanesePlugin.LowerDict.Clear();
            TinyRoguesJapanesePlugin.PhraseList.Clear();
            TinyRoguesJapanesePlugin.LoadDictionary();
        }
    }
}
