/*
 * Tests TranslateText and the dictionary loader with a small set of rows, each test loading them
 * through Host.WithDictionary, which puts the shipped file back afterwards. The rows cover a
 * lower-case twin of a key, an empty key, a value with a tab, padded text and an escaped newline.
 * They also cover keys with markup or parentheses, a value equal to its key and a 46-character
 * key. The tests check how these fill the exact, any-case and phrase tables and how lookups handle
 * case, markers, spaces, separate lines, numbers and "Key: value" lines.
 */
using System.Linq;
using Xunit;
using static TinyRoguesJapanesePatch.TinyRoguesJapanesePlugin;

namespace TinyRoguesJapanesePatch.Tests
{
    public class TranslateTextTests
    {
        private const string Rows =
            "Attack\t攻撃\n" +
            "attack\tアタック\n" +
            "Effect\t効果\n" +
            "Add random effect\tランダムな効果を追加\n" +
            "Max HP\t最大HP\n" +
            "\tNo key\n" +
            "Tabbed\tA\tB\n" +
            " Padded \t 詰め \n" +
            "Welcome!\\nGood luck.\tようこそ！\\n幸運を。\n" +
            "Go\t行け\n" +
            "Hit\t命中\n" +
            "Burn (x)\t燃焼\n" +
            "<b>Bold</b>\t太字\n" +
            "Same\tSame\n" +
            "An unusually long phrase that has forty-six ch\t長い\n";

        [Fact]
        public void DictionaryRowsFillTheTables()
        {
            Host.WithDictionary(Rows, () =>
            {
                // 15 rows give 15 entries: the empty-key row is dropped, and " Padded " adds both
                // its padded and its trimmed form.
                Assert.Equal(15, ExactDict.Count);
                Assert.Equal("アタック", ExactDict["attack"]);
                // The any-case table is expected to hold the value from the first row, Attack, and
                // not from attack.
                Assert.Equal("攻撃", LowerDict["ATTACK"]);
                // Only the first tab splits a row, so the rest of the value keeps its tab.
                Assert.Equal("A\tB", ExactDict["Tabbed"]);
                Assert.DoesNotContain("No key", ExactDict.Values);
                // The padded row is kept as written, and again with key and value trimmed.
                Assert.Equal(" 詰め ", ExactDict[" Padded "]);
                Assert.Equal("詰め", ExactDict["Padded"]);
                // The two characters \n in the file become a real newline in both key and value.
                Assert.Equal("ようこそ！\n幸運を。", ExactDict["Welcome!\nGood luck."]);
                var phrases = PhraseList.Select(kv => kv.Key).ToList();
                // Nine keys become phrases. The multi-line key, Go, Burn (x), <b>Bold</b>, Same
                // and the 46-character key are left out, while the three-letter Hit stays.
                Assert.Equal(
                    new[] { " Padded ", "Add random effect", "Attack", "Effect", "Hit", "Max HP", "Padded", "Tabbed", "attack" },
                    phrases.OrderBy(k => k, System.StringComparer.Ordinal));
                // The list must run longest key first, e.g. Add random effect (17) before Attack
                // (6); keys of equal length may come in any order.
                Assert.Equal(phrases.OrderByDescending(k => k.Length).Select(k => k.Length), phrases.Select(k => k.Length));
            });
        }

        [Fact]
        public void LookupsTryExactAnyCaseMarkersTrimmedAndLines()
        {
            Host.WithDictionary(Rows, () =>
            {
                Assert.Equal("攻撃", TranslateText("Attack"));
                Assert.Equal("アタック", TranslateText("attack"));
                Assert.Equal("攻撃", TranslateText("ATTACK"));
                // Leading ## and trailing // are expected to be dropped, with only the translation
                // returned.
                Assert.Equal("攻撃", TranslateText("##Attack//"));
                // Spaces around the text are kept around the translated core.
                Assert.Equal("  攻撃 ", TranslateText("  Attack "));
                // Each line is looked up on its own, and the \r\n and \n breaks come back
                // unchanged; a line with no entry stays English.
                Assert.Equal("攻撃\r\n最大HP\nNothing", TranslateText("Attack\r\nMax HP\nNothing"));
                Assert.Equal("Nothing here", TranslateText("Nothing here"));
                // Text with no entry and no letters comes back unchanged.
                Assert.Equal("12 !", TranslateText("12 !"));
                Assert.Null(TranslateText(null));
            });
        }

        [Fact]
        public void NumberPatternsTranslateTheWordsAndKeepTheNumbers()
        {
            Host.WithDictionary(Rows, () =>
            {
                // The words change while the numbers are kept as written, here for two patterns in
                // one line.
                Assert.Equal("フロア 11, 部屋 603", TranslateText("Floor 11, Room 603"));
                Assert.Equal("レベル 8", TranslateText("Level 8"));
                // The number can move: it follows the Japanese level word here.
                Assert.Equal("最大レベル10まで", TranslateText("Up to level 10"));
                // A lower-case cinder matches too.
                Assert.Equal("シンダー 33", TranslateText("cinder 33"));
                Assert.Equal("(現在 12 / 最大 24%)", TranslateText("(12 currently, up to 24%)"));
                Assert.Equal("(現在合計 38)", TranslateText("(38 total currently)"));
                Assert.Equal("(現在各 6.52)", TranslateText("(6.52 each currently)"));
                Assert.Equal("(現在 185%)", TranslateText("(185% currently)"));
                Assert.Equal("(クールダウン 6秒)", TranslateText("(6 seconds cooldown)"));
                // Number-like tokens such as 01p are copied as they stand.
                Assert.Equal("[残り使用回数: 01p / 06p]", TranslateText("[Uses left: 01p / 06p]"));
            });
        }

        [Fact]
        public void KeyValueLinesTranslateAKnownKeyAndItsValue()
        {
            Host.WithDictionary(Rows, () =>
            {
                // The key and the value are each looked up and joined again with ": ".
                Assert.Equal("効果: ランダムな効果を追加", TranslateText("Effect: Add random effect"));
                // A leading bullet is kept in front.
                Assert.Equal("• 効果: ランダムな効果を追加", TranslateText("• Effect: Add random effect"));
                // An unknown key leaves the whole line as it is, even though the value Attack has
                // an entry.
                Assert.Equal("Unknown: Attack", TranslateText("Unknown: Attack"));
                // A key wrapped in markup is not matched, so the line stays English.
                Assert.Equal("<b>Effect</b>: Attack", TranslateText("<b>Effect</b>: Attack"));
            });
        }
    }
}
