// Stand-in for TextMeshPro: font assets with their fallback tables, and text components that hold
// their text. Nothing is drawn.
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.TextCore;
using UnityEngine.TextCore.LowLevel;

namespace TMPro
{
    public enum AtlasPopulationMode
    {
        Static,
        Dynamic
    }

    public class TMP_FontAsset : ScriptableObject
    {
        public FaceInfo faceInfo { get; set; }

        public Il2CppSystem.Collections.Generic.List<TMP_FontAsset> fallbackFontAssetTable { get; set; }

        /// <summary>
        /// Makes a font asset for the font, sampled at the given point size.
        /// </summary>
        public static TMP_FontAsset CreateFontAsset(Font font, int samplingPointSize, int atlasPadding, GlyphRenderMode renderMode, int atlasWidth, int atlasHeight, AtlasPopulationMode atlasPopulationMode, bool enableMultiAtlasSupport)
        {
            return new TMP_FontAsset
            {
                name = font.name,
                faceInfo = new FaceInfo { pointSize = samplingPointSize, scale = 1f }
            };
        }
    }

    public class TMP_Text : MonoBehaviour
    {
        private string m_text;

        public string text
        {
            get => m_text;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => m_text = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
