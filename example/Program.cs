/*
 * Runs the plug-in outside the game and prints the results. It sets up font assets, sample assets,
 * a text label and keyword colours, and makes sure a file exists at the fallback font path. It
 * then calls Load() on TinyRoguesJapanesePlugin and feeds text through TextMeshProxy, the
 * TMP_Text.text setter and StatDescriptionUtility. Next it runs three seconds of frames in two
 * halves, with one more font asset made between them. Finally it prints the fallback font's
 * metrics, every game font's fallback table, the asset fields, the KeyTags entries and the scene
 * text.
 */
using System;
using System.IO;
using System.Linq;
using Combat.Equipment;
using Combat.Status_Effects;
using Items.Consumables;
using Stats;
using TMPro;
using UI.Text;
using UnityEngine;
using Weapons;

namespace TinyRoguesJapanesePatch.Example
{
    /// <summary>
    /// Plays the host's part: makes a little game state, loads the plug-in as the loader does,
    /// runs about three seconds of frames and prints what the game would show.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // Sets the working folder to the program's own folder, so the font path below is
            // created and found there even where it is only a plain file name.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);

            // The game's side, before the plug-in loads.
            var regularFont = new TMP_FontAsset { name = "GameFont-Regular" };
            // The title font already has the regular font as a fallback, so the printout at the
            // end shows how a table that is not empty changes.
            var titleFont = new TMP_FontAsset { name = "GameFont-Title", fallbackFontAssetTable = new Il2CppSystem.Collections.Generic.List<TMP_FontAsset> { regularFont } };
            var sword = new Weapon { weaponName = "Iron Sword" };
            var enchantment = new Weapons.Weapon_Enchantments.WeaponEnchantment { prefix = "Flaming" };
            var armor = new Equipment { itemName = "Leather Armor", description = "A sturdy armor." };
            // An empty description is a case with nothing to translate; it is printed in quotes at
            // the end so an empty result stays visible.
            var potion = new Consumable { itemName = "Health Potion", description = "" };
            var burning = new DurationBasedBuffDebuffStatusEffect { displayName = "Burning", worldTextOnApply = "You are on fire!", activeDescription = "Take {0} damage each second." };
            // Made before Load(), so its printed text shows whether text already on screen changes
            // during the frame loop.
            var sceneText = new TextMeshProUGUI { text = "Start Game" };
            // Replaces the static keyword table outright, so the plug-in reads this very instance
            // with its three English keys.
            KeyTags.Dictionary = new Il2CppSystem.Collections.Generic.Dictionary<string, Color>
            {
                ["Fire"] = new Color(1f, 0.3f, 0f),
                ["Poison"] = new Color(0.2f, 0.8f, 0.2f),
                ["Gold"] = new Color(1f, 0.85f, 0f)
            };

            // The Windows font folder: on Linux the path is a plain file name in this folder.
            const string fontFile = @"C:\Windows\Fonts\meiryo.ttc";
            // Font.Internal_CreateFontFromPath here only takes the file name and reads no bytes,
            // so an empty file is enough.
            if (!File.Exists(fontFile))
            {
                File.WriteAllBytes(fontFile, Array.Empty<byte>());
            }

            // The loader's side.
            new TinyRoguesJapanesePlugin().Load();

            // The game's calls.
            var label = new TextMeshProUGUI();
            var proxy = new TextMeshProxy(label);
            // Each proxy call writes through the label's text setter, so the printed value is what
            // reached the label after any patch on these methods ran.
            proxy.SetText("Attack");
            Console.WriteLine($"SetText(\"Attack\")            -> {label.text}");
            proxy.AddText(" Defense");
            Console.WriteLine($"AddText(\" Defense\")          -> {label.text}");
            // The colour becomes a hex tag: 0.3 × 255 is about 76.5, which truncates to 76 (4C),
            // so the word is wrapped in "<color=#FF4C00>".
            proxy.ApplyColorToText("Fire", new Color(1f, 0.3f, 0f));
            Console.WriteLine($"ApplyColorToText(\"Fire\")     -> {label.text}");
            // Set directly rather than through the proxy; the printout replaces the newline with "
            // / " so both lines fit on one console line.
            label.text = "Welcome to the dungeon!\nGood luck.";
            Console.WriteLine($"TMP_Text.text (two lines)    -> {label.text.Replace("\n", " / ")}");
            // The 4 is formatted with the invariant culture, so it prints the same whatever the
            // machine's locale.
            Console.WriteLine($"FillInDescriptionValues      -> {StatDescriptionUtility.FillInDescriptionValues("Take {0} damage each second.", 4)}");
            Console.WriteLine($"FillInDescriptionValuesForStatusEffect(\"\") -> \"{StatDescriptionUtility.FillInDescriptionValuesForStatusEffect("", 2)}\"");

            // The engine's side: three seconds of frames, with one more game font loaded half way.
            FrameLoop.Run(1.5f);
            // Exists only from the second half on, so its fallback table below shows whether a
            // font that appears later is reached too.
            var damageFont = new TMP_FontAsset { name = "GameFont-Damage" };
            FrameLoop.Run(1.5f);

            Console.WriteLine();
            TMP_FontAsset ja = TinyRoguesJapanesePlugin.JaFallbackFont;
            var face = ja.faceInfo;
            Console.WriteLine($"Fallback font {ja.name}: pointSize {face.pointSize}, scale {face.scale}, lineHeight {face.lineHeight}, ascent {face.ascentLine}, cap {face.capLine}, mean {face.meanLine}, descent {face.descentLine}");
            foreach (var font in new[] { regularFont, titleFont, damageFont })
            {
                // Lists each game font's fallback table by name and in order, so the place of the
                // Japanese font in each table is visible.
                Console.WriteLine($"  {font.name} fallbacks: {string.Join(", ", font.fallbackFontAssetTable.Select(f => f.name))}");
            }

            Console.WriteLine("Assets:");
            Console.WriteLine($"  Weapon: {sword.weaponName}; enchantment: {enchantment.prefix}");
            Console.WriteLine($"  Equipment: {armor.itemName} - {armor.description}");
            Console.WriteLine($"  Consumable: {potion.itemName} - \"{potion.description}\"");
            Console.WriteLine($"  Status effect: {burning.displayName} - {burning.worldTextOnApply} - {burning.activeDescription}");

            Console.WriteLine("KeyTags:");
            // Printed after the frames, so any keys added beside the three English ones show with
            // their colours.
            foreach (var tag in KeyTags.Dictionary)
            {
                Console.WriteLine($"  {tag.Key}: ({tag.Value.r}, {tag.Value.g}, {tag.Value.b})");
            }

            // Compare with the "Start Game" set at the top to see whether the refresh changed text
            // already on screen.
            Console.WriteLine($"Scene text after the refresh: {sceneText.text}");
        }
    }
}
