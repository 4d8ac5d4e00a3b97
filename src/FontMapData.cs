/*
 * Per-language substitution table for TextMesh Pro fonts and font materials: each lookup returns
 * the output mapped for a given language and input asset, or the input itself when no entry
 * matches, so text keeps its authored font unless a language overrides it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using TMPro;

namespace Landetor
{
    public class FontMapData : ScriptableObject
    {
        #region Types

        [Serializable]
        public struct FontMap
        {
            public Localizer.LanguageType language;
            public TMP_FontAsset input;
            public TMP_FontAsset output;
        }

        [Serializable]
        public struct FontMaterialMap
        {
            public Localizer.LanguageType language;
            public Material input;
            public Material output;
        }

        #endregion

        #region Data

        [SerializeField]
        private List<FontMap> m_fontMap = null;

        [SerializeField]
        private List<FontMaterialMap> m_materialMap = null;

        #endregion

        #region API

        /// <summary>
        /// Scans in list order and returns the first entry matching both the language and the input
        /// font; the material lookup below works the same way on its own list.
        /// </summary>
        public TMP_FontAsset GetMappedFont(Localizer.LanguageType language, TMP_FontAsset input)
        {
            foreach (FontMap map in m_fontMap)
            {
                if (map.language == language && map.input == input)
                {
                    return map.output;
                }
            }
            return input;
        }

        public Material GetMappedMaterial(Localizer.LanguageType language, Material input)
        {
            foreach (FontMaterialMap map in m_materialMap)
            {
                if (map.language == language && map.input == input)
                {
                    return map.output;
                }
            }
            return input;
        }

        #endregion
    }
}
