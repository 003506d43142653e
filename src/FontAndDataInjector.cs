/*
 * Adds Japanese text support to the running game as a per-frame Unity component, with three timed
 * steps driven by one shared timer. Each frame, while the plugin holds no fallback font, it tries
 * to build a dynamic TMP font asset from the first installed system font it finds. Once that font
 * exists, it inserts it into the fallback list of every loaded TMP font, and rescans whenever the
 * number of font assets changes. Half a second in, a single pass rewrites the display strings of
 * many game ScriptableObject types and the KeyTags dictionary through the plugin's translator.
 * From then on, TextMeshProUGUI texts are re-translated about every 1.5 seconds, and state shared
 * with the plugin lives in its static JaFallbackFont and SoTranslated members.
 */
using System;
using System.IO;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using TMPro;
using UnityEngine;
using UnityEngine.TextCore;

namespace TinyRoguesJapanesePatch
{
    /// <summary>
    /// Manages loading and injection of Japanese Font Asset while keeping the game's original fonts
    /// as primary! Also lazily replaces text of ScriptableObjects for reliability.
    /// </summary>
    public class FontAndDataInjector : MonoBehaviour
    {
        /// <summary>
        /// Seconds counted from this component's first Update; after it first passes 2.5 it drops
        /// back to 1, so it then cycles between 1 and 2.5.
        /// </summary>
        private float timer = 0f;
        /// <summary>
        /// Number of font assets seen at the last attach scan; -1 means no scan yet, and since a
        /// real count is never negative the first scan always runs.
        /// </summary>
        private int lastFontCount = -1;

        private void Update()
        {
            // Unscaled delta time keeps these intervals running when Time.timeScale is 0 or
            // slowed.
            timer += Time.unscaledDeltaTime;

            // 1. Create and configure Japanese Font (once)
            if (TinyRoguesJapanesePlugin.JaFallbackFont == null)
            {
                // Runs every frame until a font is stored; returning without storing one (no TMP
                // fonts loaded yet, no font file found, a failure) just means another try next
                // frame.
                TryCreateFallbackFont();
            }
            else
            {
                // Ensure fallback is inserted into newly discovered game fonts once the timer passes 1.0s
                if (timer > 1.0f)
                {
                    // Reached every frame once timer passes 1, which it never drops below after
                    // the first reset; the count check inside makes most of these calls return at
                    // once.
                    AttachFallbackToAllFonts();
                }
            }

            // 2. Translate ScriptableObjects (runs once 0.5s after boot)
            if (!TinyRoguesJapanesePlugin.SoTranslated && timer > 0.5f)
            {
                // The flag lives on the plugin and is set before the pass, so the pass runs at
                // most once even if it throws; the timer alone couldn't stop it, since it never
                // falls back under 0.5.
                TinyRoguesJapanesePlugin.SoTranslated = true;
                TranslateAllScriptableObjects();
            }

            // 3. Periodically refresh currently active runtime TMP texts (every ~1.5s)
            if (timer > 2.5f)
            {
                // Resetting to 1 rather than 0 gives a period of 2.5 − 1 = 1.5 s and keeps the 0.5
                // and 1.0 checks above true.
                timer = 1f;
                RefreshActiveTexts();
            }
        }

        private void TryCreateFallbackFont()
        {
            Font rawFont = null;
            try
            {
                // Wait until TMP SDKs and fonts are fully loaded by the engine
                Il2CppArrayBase<TMP_FontAsset> fonts = Resources.FindObjectsOfTypeAll<TMP_FontAsset>();
                // No TMP font assets yet means nothing to attach to, so return and retry next
                // frame before reading any font file.
                if (fonts == null || fonts.Count == 0) return;

                // Common Japanese fonts on Windows
                string[] preferredFonts = new string[]
                {
                    @"C:\Windows\Fonts\meiryo.ttc",
                    @"C:\Windows\Fonts\YuGothM.ttc",
                    @"C:\Windows\Fonts\msgothic.ttc"
                };

                string fontPath = null;
                // The first path that exists wins, so list order decides which font is used; if
                // none exist the method returns and Update tries again every frame.
                foreach (string path in preferredFonts)
                {
                    if (File.Exists(path))
                    {
                        fontPath = path;
                        break;
                    }
                }

                if (fontPath == null)
                {
                    return;
                }

                rawFont = new Font();
                // Loads the file into the empty Font; DontDestroyOnLoad and HideAndDontSave keep
                // it alive across scene loads and out of the hierarchy, since the dynamic atlas
                // below keeps reading glyphs from it.
                Font.Internal_CreateFontFromPath(rawFont, fontPath);
                UnityEngine.Object.DontDestroyOnLoad(rawFont);
                rawFont.hideFlags = HideFlags.HideAndDontSave;

                // Dynamic population with a 2048×2048 atlas renders glyphs only when text asks for
                // them, so the large Japanese character set isn't rasterised up front; the final
                // true allows extra atlas textures when one fills.
                TMP_FontAsset fallbackFont = TMP_FontAsset.CreateFontAsset(
                    rawFont, 
                    36, // Sampling point size
                    9,  // Padding
                    UnityEngine.TextCore.LowLevel.GlyphRenderMode.SDFAA, // Standard high-quality SDF render mode
                    2048, 
                    2048, 
                    AtlasPopulationMode.Dynamic, 
                    true
                );

                // A null asset leaves JaFallbackFont unset, so the finally block destroys the raw
                // font and the next frame starts over.
                if (fallbackFont == null) return;

                fallbackFont.name = "TinyRogues_JA_Fallback";
                // Same persistence as the raw font, so the fallback survives scene changes that
                // unload ordinary assets.
                UnityEngine.Object.DontDestroyOnLoad(fallbackFont);
                fallbackFont.hideFlags = HideFlags.HideAndDontSave;

                // Rebalance metrics to fit compactly into Tiny Rogues' tight buttons and headers
                FaceInfo info = fallbackFont.faceInfo;
                info.scale = 0.78f; // Scale down relative to TMP internal pointSize (36 * 0.78 = ~28pt) to ensure they fit
                // Every metric is a fraction of pointSize; with a pointSize of 36 this gives
                // lineHeight 38.88, ascent 30.6, cap 27, mean 19.8 and descent −7.92.
                info.lineHeight = info.pointSize * 1.08f;
                info.ascentLine = info.pointSize * 0.85f;
                info.capLine = info.pointSize * 0.75f;
                info.meanLine = info.pointSize * 0.55f;
                info.descentLine = -info.pointSize * 0.22f;
                // FaceInfo is a struct, so the edits to info reach the asset only through this
                // assignment.
                fallbackFont.faceInfo = info;

                // Storing the font here stops Update from calling this method again and tells the
                // finally block to keep the raw font.
                TinyRoguesJapanesePlugin.JaFallbackFont = fallbackFont;
                TinyRoguesJapanesePlugin.LoggerInstance.LogInfo($"[TinyRoguesJapanesePatch] Created Japanese fallback TMP_FontAsset from {fontPath}");

                // Attach immediately
                AttachFallbackToAllFonts();
            }
            catch (Exception ex)
            {
                TinyRoguesJapanesePlugin.LoggerInstance.LogError($"Error creating fallback font: {ex}");
            }
            finally
            {
                // A raw font that no stored fallback uses, after a null result or an exception, is
                // destroyed, so that no try leaves one behind.
                if (rawFont != null && TinyRoguesJapanesePlugin.JaFallbackFont == null)
                {
                    UnityEngine.Object.Destroy(rawFont);
                }
            }
        }

        /// <summary>
        /// Puts the stored fallback at the front of each loaded font asset's fallback list,
        /// skipping lists that already hold it, and returns at once when there is no fallback yet.
        /// </summary>
        private void AttachFallbackToAllFonts()
        {
            if (TinyRoguesJapanesePlugin.JaFallbackFont == null) return;

            Il2CppArrayBase<TMP_FontAsset> fonts = Resources.FindObjectsOfTypeAll<TMP_FontAsset>();
            // Only the number of font assets is compared, so a scan runs only when that number
            // differs from the last scan's; for example 12 then 12 returns here, 12 then 14
            // rescans.
            if (fonts == null || fonts.Count == lastFontCount) return;

            int attachedCount = 0;
            foreach (var font in fonts)
            {
                // The fallback itself is also a loaded TMP_FontAsset and is skipped so it never
                // lists itself as its own fallback.
                if (font == null || font == TinyRoguesJapanesePlugin.JaFallbackFont) continue;

                if (font.fallbackFontAssetTable == null)
                {
                    // A font with no fallback table gets a new empty list so the insert below has
                    // somewhere to go.
                    font.fallbackFontAssetTable = new Il2CppSystem.Collections.Generic.List<TMP_FontAsset>();
                }

                // The Contains check makes rescans touch only new fonts: if 12 fonts already hold
                // it and 2 more appear, only 2 inserts happen and the log reports 2.
                if (!font.fallbackFontAssetTable.Contains(TinyRoguesJapanesePlugin.JaFallbackFont))
                {
                    // Index 0 puts the Japanese font ahead of any fallbacks the font already had,
                    // so it is searched first among them.
                    font.fallbackFontAssetTable.Insert(0, TinyRoguesJapanesePlugin.JaFallbackFont);
                    attachedCount++;
                }
            }

            // Recorded after the loop, so a scan cut short by an exception leaves the old count
            // and the next frame scans again.
            lastFontCount = fonts.Count;

            if (attachedCount > 0)
            {
                TinyRoguesJapanesePlugin.LoggerInstance.LogInfo($"[TinyRoguesJapanesePatch] Attached JA fallback font to {attachedCount} game fonts.");
            }
        }

        /// <summary>
        /// Rewrites the text of every TextMeshProUGUI the engine holds, which with
        /// FindObjectsOfTypeAll includes inactive ones, through the plugin's translator.
        /// </summary>
        private void RefreshActiveTexts()
        {
            try
            {
                Il2CppArrayBase<TextMeshProUGUI> objs = Resources.FindObjectsOfTypeAll<TextMeshProUGUI>();
                if (objs == null) return;

                foreach (TextMeshProUGUI obj in objs)
                {
                    if (obj == null || string.IsNullOrEmpty(obj.text)) continue;
                    string original = obj.text;
                    string translated = TinyRoguesJapanesePlugin.TranslateText(original);
                    // Assigning only when the string differs leaves untouched texts alone instead
                    // of setting the same value again.
                    if (translated != original)
                    {
                        obj.text = translated;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Null or empty strings come back as they are without reaching the translator; every field
        /// rewrite below goes through this.
        /// </summary>
        public static string Tr(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            return TinyRoguesJapanesePlugin.TranslateText(s);
        }

        /// <summary>
        /// Rewrites, in memory, the name and description fields of each listed ScriptableObject
        /// type, then adds translated copies of KeyTags keys.
        /// </summary>
        private void TranslateAllScriptableObjects()
        {
            try
            {
                TinyRoguesJapanesePlugin.LoggerInstance.LogInfo("[TinyRoguesJapanesePatch] Loading and translating all ScriptableObjects in memory...");

                // Load all Unity ScriptableObjects in the game
                Resources.LoadAll<ScriptableObject>("");

                // Counts objects, not fields: an Equipment whose name and description are both
                // rewritten adds 1.
                int count = 0;

                // 1. Weapons
                foreach (var w in Resources.FindObjectsOfTypeAll<Weapons.Weapon>())
                {
                    if (w != null) { w.weaponName = Tr(w.weaponName); count++; }
                }

                // 2. Weapon Enchantments
                foreach (var w in Resources.FindObjectsOfTypeAll<Weapons.Weapon_Enchantments.WeaponEnchantment>())
                {
                    if (w != null) { w.prefix = Tr(w.prefix); count++; }
                }

                // 3. Equipments & Sets
                foreach (var e in Resources.FindObjectsOfTypeAll<Combat.Equipment.Equipment>())
                {
                    if (e != null)
                    {
                        e.itemName = Tr(e.itemName);
                        e.description = Tr(e.description);
                        count++;
                    }
                }
                foreach (var e in Resources.FindObjectsOfTypeAll<Combat.Equipment.SetBonus>())
                {
                    if (e != null)
                    {
                        e.setName = Tr(e.setName);
                        e.description = Tr(e.description);
                        count++;
                    }
                }

                // 4. Consumables
                foreach (var c in Resources.FindObjectsOfTypeAll<Items.Consumables.Consumable>())
                {
                    if (c != null)
                    {
                        c.itemName = Tr(c.itemName);
                        c.description = Tr(c.description);
                        count++;
                    }
                }

                // 5. Traits
                foreach (var t in Resources.FindObjectsOfTypeAll<Traits.Trait>())
                {
                    if (t != null)
                    {
                        t.traitName = Tr(t.traitName);
                        t.description = Tr(t.description);
                        count++;
                    }
                }

                // 6. Character Classes, Abilities & Doppelganger Forms
                foreach (var pc in Resources.FindObjectsOfTypeAll<Player.PlayerClass>())
                {
                    if (pc != null) { pc.description = Tr(pc.description); count++; }
                }
                foreach (var ca in Resources.FindObjectsOfTypeAll<Player.Player_Class_Ability.ClassAbility>())
                {
                    if (ca != null)
                    {
                        ca.title = Tr(ca.title);
                        ca.description = Tr(ca.description);
                        count++;
                    }
                }
                foreach (var df in Resources.FindObjectsOfTypeAll<Player.Player_Class_Ability.DoppelgangerForm>())
                {
                    if (df != null) { df.description = Tr(df.description); count++; }
                }

                // 7. Collection Items & Compendium texts
                foreach (var ci in Resources.FindObjectsOfTypeAll<Player.Collection_Items.CollectionItem>())
                {
                    if (ci != null)
                    {
                        ci.title = Tr(ci.title);
                        ci.description = Tr(ci.description);
                        count++;
                    }
                }

                // 8. Simple & Dynamic Stats (Character Panel)
                foreach (var ss in Resources.FindObjectsOfTypeAll<Stats.SimpleStat>())
                {
                    if (ss != null)
                    {
                        ss.activeDescription = Tr(ss.activeDescription);
                        ss.informativeDescription = Tr(ss.informativeDescription);
                        count++;
                    }
                }
                foreach (var ds in Resources.FindObjectsOfTypeAll<Stats.Dynamic_Stats.DynamicStat>())
                {
                    if (ds != null)
                    {
                        ds.activeDescription = Tr(ds.activeDescription);
                        ds.informativeDescription = Tr(ds.informativeDescription);
                        count++;
                    }
                }

                // 9. Dungeon Objectives, Meta Perks & Gifts
                foreach (var wo in Resources.FindObjectsOfTypeAll<World_Progression.WorldObjective>())
                {
                    if (wo != null)
                    {
                        wo.title = Tr(wo.title);
                        wo.mainDescription = Tr(wo.mainDescription);
                        wo.conditionDescription = Tr(wo.conditionDescription);
                        wo.effectDescription = Tr(wo.effectDescription);
                        wo.unlockMessage = Tr(wo.unlockMessage);
                        count++;
                    }
                }
                foreach (var mp in Resources.FindObjectsOfTypeAll<Meta_Perk_Tree.System.MetaPerk>())
                {
                    if (mp != null) { mp.description = Tr(mp.description); count++; }
                }
                foreach (var gf in Resources.FindObjectsOfTypeAll<Gifts.Gift>())
                {
                    if (gf != null)
                    {
                        gf.giftName = Tr(gf.giftName);
                        gf.description = Tr(gf.description);
                        count++;
                    }
                }

                // 10. Rewards, Shop Offers & Cinder Modifiers
                foreach (var rw in Resources.FindObjectsOfTypeAll<Rewards.Reward>())
                {
                    if (rw != null) { rw.title = Tr(rw.title); rw.description = Tr(rw.description); count++; }
                }
                foreach (var po in Resources.FindObjectsOfTypeAll<Shops.PickupOffer>())
                {
                    if (po != null) { po.title = Tr(po.title); po.description = Tr(po.description); count++; }
                }
                foreach (var cm in Resources.FindObjectsOfTypeAll<Cinder_System.CinderModifier>())
                {
                    if (cm != null) { cm.title = Tr(cm.title); cm.description = Tr(cm.description); count++; }
                }

                // 11. Dungeon & Room Configs
                foreach (var fc in Resources.FindObjectsOfTypeAll<Dungeon_Generation.FloorConfig>())
                {
                    if (fc != null) { fc.floorTitle = Tr(fc.floorTitle); count++; }
                }
                foreach (var rc in Resources.FindObjectsOfTypeAll<Dungeon_Generation.RoomConfig>())
                {
                    if (rc != null)
                    {
                        rc.shopDescription = Tr(rc.shopDescription);
                        rc.blacksmithName = Tr(rc.blacksmithName);
                        count++;
                    }
                }

                // 12. Status Effects
                foreach (var se in Resources.FindObjectsOfTypeAll<Combat.Status_Effects.Abstract_Status_Effects.StatusEffect>())
                {
                    if (se != null)
                    {
                        se.displayName = Tr(se.displayName);
                        se.worldTextOnApply = Tr(se.worldTextOnApply);
                        count++;
                    }
                }
                // These status-effect loops and the effect loops below leave count unchanged, so
                // the logged total covers only the types above.
                foreach (var se in Resources.FindObjectsOfTypeAll<Combat.Status_Effects.DurationBasedBuffDebuffStatusEffect>())
                {
                    if (se != null) { se.activeDescription = Tr(se.activeDescription); se.informativeDescription = Tr(se.informativeDescription); }
                }
                foreach (var se in Resources.FindObjectsOfTypeAll<Combat.Status_Effects.PermanentBuffDebuffStatusEffect>())
                {
                    if (se != null) { se.activeDescription = Tr(se.activeDescription); se.informativeDescription = Tr(se.informativeDescription); se.durationDescription = Tr(se.durationDescription); }
                }
                foreach (var se in Resources.FindObjectsOfTypeAll<Combat.Status_Effects.PermanentPlayerEffectStatusEffect>())
                {
                    if (se != null) { se.description = Tr(se.description); se.durationDescription = Tr(se.durationDescription); }
                }
                foreach (var se in Resources.FindObjectsOfTypeAll<Combat.Status_Effects.RoomBasedBuffDebuffStatusEffect>())
                {
                    if (se != null) { se.activeDescription = Tr(se.activeDescription); se.informativeDescription = Tr(se.informativeDescription); }
                }
                foreach (var se in Resources.FindObjectsOfTypeAll<Combat.Status_Effects.RoomBasedPlayerEffectStatusEffect>())
                {
                    if (se != null) { se.description = Tr(se.description); }
                }
                foreach (var se in Resources.FindObjectsOfTypeAll<Combat.Status_Effects.StackAbleBuffDebuffStatusEffect>())
                {
                    if (se != null) { se.activeDescription = Tr(se.activeDescription); se.informativeDescription = Tr(se.informativeDescription); }
                }
                foreach (var se in Resources.FindObjectsOfTypeAll<Combat.Status_Effects.StackAblePermanentBuffDebuffStatusEffect>())
                {
                    if (se != null)
                    {
                        se.activeDescription = Tr(se.activeDescription);
                        se.informativeDescription = Tr(se.informativeDescription);
                        se.durationDescription = Tr(se.durationDescription);
                        se.onRemoveWorldText = Tr(se.onRemoveWorldText);
                    }
                }

                // 13. Effect System & Triggers
                foreach (var tr in Resources.FindObjectsOfTypeAll<Effect_System.Trigger_System.Trigger>())
                {
                    if (tr != null) { tr.description = Tr(tr.description); }
                }
                foreach (var ef in Resources.FindObjectsOfTypeAll<Effect_System.Effects.AttributeStatEffect>())
                {
                    if (ef != null) { ef.activeDescription = Tr(ef.activeDescription); ef.informativeDescription = Tr(ef.informativeDescription); ef.characterPanelLabel = Tr(ef.characterPanelLabel); }
                }
                foreach (var ef in Resources.FindObjectsOfTypeAll<Effect_System.Effects.SimpleDescriptionEffect>())
                {
                    if (ef != null) { ef.description = Tr(ef.description); }
                }
                foreach (var ef in Resources.FindObjectsOfTypeAll<Effect_System.Effects.DummyDescriptionEffect>())
                {
                    if (ef != null) { ef.activeDescription = Tr(ef.activeDescription); ef.informativeDescription = Tr(ef.informativeDescription); }
                }
                foreach (var ef in Resources.FindObjectsOfTypeAll<Effect_System.Effects.ConditionalEffect>())
                {
                    if (ef != null) { ef.description = Tr(ef.description); }
                }
                foreach (var ef in Resources.FindObjectsOfTypeAll<Effect_System.Effects.StatConversionEffect>())
                {
                    if (ef != null) { ef.description = Tr(ef.description); }
                }
                foreach (var ef in Resources.FindObjectsOfTypeAll<Effect_System.Effects.RegisterBonusBuffDebuffEffect>())
                {
                    if (ef != null) { ef.activeDescription = Tr(ef.activeDescription); ef.informativeDescription = Tr(ef.informativeDescription); }
                }
                foreach (var ef in Resources.FindObjectsOfTypeAll<Effect_System.Effects.DamageInfusionEffect>())
                {
                    if (ef != null) { ef.metricDescription = Tr(ef.metricDescription); }
                }

                // 14. Dynamic KeyTags Hook
                try
                {
                    // LoadDynamicKeyTags is called before Dictionary is read here.
                    UI.Text.KeyTags.LoadDynamicKeyTags();
                    if (UI.Text.KeyTags.Dictionary != null)
                    {
                        // New pairs are gathered in a separate list because adding to the
                        // dictionary while enumerating it would invalidate the enumerator.
                        var keysToAdd = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, Color>>();
                        var it = UI.Text.KeyTags.Dictionary.GetEnumerator();
                        while (it.MoveNext())
                        {
                            var kvp = it.Current;
                            string translatedKey = Tr(kvp.Key);
                            // A key whose translation is empty or equal to itself is skipped, so
                            // only keys with a different translated form get a second entry with
                            // the same colour.
                            if (!string.IsNullOrEmpty(translatedKey) && translatedKey != kvp.Key)
                            {
                                keysToAdd.Add(new System.Collections.Generic.KeyValuePair<string, Color>(translatedKey, kvp.Value));
                            }
                        }
                        foreach (var kvp in keysToAdd)
                        {
                            // The ContainsKey check keeps Add from throwing when a translated key
                            // is already present or two source keys translate to the same string;
                            // the first one added wins.
                            if (!UI.Text.KeyTags.Dictionary.ContainsKey(kvp.Key))
                            {
                                UI.Text.KeyTags.Dictionary.Add(kvp.Key, kvp.Value);
                            }
                        }
                        // The logged number is the size of keysToAdd, which includes pairs skipped
                        // above as already present.
                        TinyRoguesJapanesePlugin.LoggerInstance.LogInfo($"[TinyRoguesJapanesePatch] Added {keysToAdd.Count} Japanese keys to KeyTags.Dictionary.");
                    }
                }
                catch (Exception keyEx)
                {
                    // Catching here keeps a KeyTags failure from skipping the summary log below;
                    // the object rewrites are already done by this point.
                    TinyRoguesJapanesePlugin.LoggerInstance.LogWarning("KeyTags registration warning: " + keyEx.Message);
                }

                TinyRoguesJapanesePlugin.LoggerInstance.LogInfo($"[TinyRoguesJapanesePatch] Translated {count} ScriptableObjects in memory!");
            }
            catch (Exception ex)
            {
                // An exception stops the remaining types; fields already rewritten stay rewritten,
                // and SoTranslated is already true, so the pass is not retried.
                TinyRoguesJapanesePlugin.LoggerInstance.LogError($"Error translating ScriptableObjects: {ex}");
            }
        }
    }
}
