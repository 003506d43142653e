/*
 * Checks start-up. In the shared Host run, the log must show Load() initialising, reading the
 * shipped dictionary beside the DLL and starting the in-memory asset pass, with six methods
 * patched and one FontAndDataInjector alive. With no dictionary file, the tests expect an error
 * giving the full path and all three tables left empty, so text comes back unchanged.
 */
using System.IO;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace TinyRoguesJapanesePatch.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoadReadsTheDictionaryBesideTheDllPatchesAndAddsTheUpdatedInjector()
        {
            string log = Host.Game.Log;

            Assert.Contains("[Info   :Tiny Rogues Japanese Patch] [TinyRoguesJapanesePatch] Initializing...", log);
            Assert.Contains("Loaded 17 exact entries (16 phrases).", log);
            Assert.Equal("鉄の剣", TinyRoguesJapanesePlugin.TranslateText("Iron Sword"));
            // Harmony's list covers the whole process; six matches the text methods the tests see
            // translated: two in StatDescriptionUtility, three in TextMeshProxy and the
            // TMP_Text.text setter.
            Assert.Equal(6, Harmony.GetAllPatchedMethods().Count());
            // Exactly one live injector, so Load() added it once.
            Assert.Equal(1, Resources.FindObjectsOfTypeAll<FontAndDataInjector>().Count);
            Assert.Contains("Loading and translating all ScriptableObjects in memory...", log);
        }

        [Fact]
        public void MissingDictionaryLogsAnErrorAndLeavesTheTablesEmpty()
        {
            string log = Host.WithDictionary(null, () =>
            {
                Assert.Empty(TinyRoguesJapanesePlugin.ExactDict);
                Assert.Empty(TinyRoguesJapanesePlugin.LowerDict);
                Assert.Empty(TinyRoguesJapanesePlugin.PhraseList);
                // With empty tables an English word comes back as given.
                Assert.Equal("Attack", TinyRoguesJapanesePlugin.TranslateText("Attack"));
            });

            string path = Path.Combine(Host.DllDir, "tinyrogues_ja_master.tsv");
            Assert.Contains("[Error  :Tiny Rogues Japanese Patch] Dictionary not found at: " + path, log);
        }
    }
}
