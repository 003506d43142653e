/*
 * Checks what the game would show after one shared Host run, in which the plug-in loads and about
 * three seconds of frames pass. Text written through TextMeshProxy, the TMP_Text.text setter and
 * StatDescriptionUtility must arrive in Japanese. The fallback font must have scaled metrics and
 * sit first in each game font's table, and a font file or font asset that appears late must still
 * be handled. Assets must be translated once after half a second, and KeyTags and scene text
 * updated. Each test only reads state that Host built once, so the results do not depend on test
 * order.
 */
using System.Text.RegularExpressions;
using Stats;
using TMPro;
using UI.Text;
using UnityEngine;
using Xunit;

namespace TinyRoguesJapanesePatch.Tests
{
    public class GameTests
    {
        /// <summary>
        /// The first read of Host.Game runs the whole shared setup; every later read reuses it.
        /// </summary>
        private readonly Host game = Host.Game;

        [Fact]
        public void GameTextArrivesTranslated()
        {
            var label = new TextMeshProUGUI();
            var proxy = new TextMeshProxy(label);

            proxy.SetText("Attack");
            Assert.Equal("攻撃", label.text);
            proxy.AddText(" Defense");
            Assert.Equal("攻撃 防御", label.text);
            proxy.ApplyColorToText("Fire", new Color(1f, 0f, 0f));
            // Red 1, 0, 0 gives FF, 00, 00 in the tag, and only the word inside the tag is
            // expected to change.
            Assert.Equal("<color=#FF0000>炎</color>", label.text);
            label.text = "Welcome to the dungeon!\nGood luck.";
            Assert.Equal("ダンジョンへようこそ！\n幸運を。", label.text);
            Assert.Equal("毎秒3ダメージを受ける。", StatDescriptionUtility.FillInDescriptionValues("Take {0} damage each second.", 3));
            Assert.Equal("怒りを2スタック得る。", StatDescriptionUtility.FillInDescriptionValuesForStatusEffect("Gain {0} stacks of Rage.", 2));
            // Empty input is expected back as empty, not as null or a translation of an empty key.
            Assert.Equal("", StatDescriptionUtility.FillInDescriptionValuesForStatusEffect("", 2));
            // Null sent through the proxy must reach the label as null without an exception.
            proxy.SetText(null);
            Assert.Null(label.text);
        }

        [Fact]
        public void FallbackFontIsMadeWithCompactMetricsAndPutFirstInEveryGameFont()
        {
            TMP_FontAsset ja = TinyRoguesJapanesePlugin.JaFallbackFont;

            Assert.Equal("TinyRogues_JA_Fallback", ja.name);
            Assert.Equal(36, ja.faceInfo.pointSize);
            Assert.Equal(0.78f, ja.faceInfo.scale);
            // Each expected line is pointSize times a fixed ratio: 36 × 1.08 = 38.88, 36 × 0.85 =
            // 30.6, 36 × 0.75 = 27, 36 × 0.55 = 19.8 and 36 × −0.22 = −7.92. They are compared to
            // 3 decimals because the products are floats.
            Assert.Equal(38.88f, ja.faceInfo.lineHeight, 3);
            Assert.Equal(30.6f, ja.faceInfo.ascentLine, 3);
            Assert.Equal(27f, ja.faceInfo.capLine, 3);
            Assert.Equal(19.8f, ja.faceInfo.meanLine, 3);
            Assert.Equal(-7.92f, ja.faceInfo.descentLine, 3);
            // Main had no table, so the fallback becomes its only entry; Title already held Main,
            // and the fallback is expected ahead of it.
            Assert.Equal(new[] { ja }, game.MainFont.fallbackFontAssetTable);
            Assert.Equal(new[] { ja, game.MainFont }, game.TitleFont.fallbackFontAssetTable);
            Assert.Null(ja.fallbackFontAssetTable);
            Assert.Contains(@"Created Japanese fallback TMP_FontAsset from C:\Windows\Fonts\meiryo.ttc", game.Log);
        }

        [Fact]
        public void FallbackFontWaitsForAFontFileAndReachesAFontThatLoadsLater()
        {
            // Host ran 0.4 seconds of frames before any font file existed, so no fallback font may
            // be made before that.
            Assert.False(game.FontMadeWithoutFile);
            // Late was made only after the file existed and after the first fallback was set up,
            // yet it must still get the fallback.
            Assert.Equal(new[] { TinyRoguesJapanesePlugin.JaFallbackFont }, game.LateFont.fallbackFontAssetTable);
        }

        [Fact]
        public void AssetsAreTranslatedOnceHalfASecondAfterStart()
        {
            // Host read this at 0.4 seconds, before the half-second mark, so the name must still
            // be English.
            Assert.Equal("Iron Sword", game.SwordBeforeHalfSecond);
            Assert.Equal("鉄の剣", game.Sword.weaponName);
            Assert.Equal("革の鎧", game.Armor.itemName);
            Assert.Equal("", game.Armor.description);
            Assert.Equal("燃焼", game.Burn.displayName);
            Assert.Equal("炎上した！", game.Burn.worldTextOnApply);
            Assert.Equal("毎秒{0}ダメージを受ける。", game.Burn.activeDescription);
            // The count must be 3, for Sword, Armor and Burn, and the pattern with any count must
            // match once, so the pass ran only once in about three seconds.
            Assert.Single(Regex.Matches(game.Log, @"Translated 3 ScriptableObjects in memory!"));
            Assert.Single(Regex.Matches(game.Log, @"Translated \d+ ScriptableObjects"));
        }

        [Fact]
        public void KeyTagsGetTheJapaneseKeysInTheEnglishColoursButKeepOnesAlreadyThere()
        {
            // Host seeded Burning and Fire in red and 燃焼 in orange. 炎 is added in Fire's red,
            // while 燃焼 keeps its orange instead of taking Burning's red, so the count goes from 3
            // to 4.
            Assert.Equal(game.Red, KeyTags.Dictionary["炎"]);
            Assert.Equal(game.Orange, KeyTags.Dictionary["燃焼"]);
            Assert.Equal(4, KeyTags.Dictionary.Count);
        }

        [Fact]
        public void SceneTextIsTranslatedByTheRefresh()
        {
            // Host read this after 0.4 + 1.0 + 0.9 = 2.3 seconds of frames, so the refresh is
            // expected between then and the end at 3.0.
            Assert.Equal("Start Game", game.SceneTextBeforeRefresh);
            Assert.Equal("ゲーム開始", game.SceneText.text);
        }
    }
}
