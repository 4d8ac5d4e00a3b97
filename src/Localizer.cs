/*
 * Singleton that loads localized strings from a CSV text resource into a dictionary keyed by the
 * hash of each row's key, then resolves LocID values against it, falling back to each ID's inline
 * text. Load picks the language, reads the font map, rebuilds LocStrings and raises OnReloaded,
 * which LocalizedText components use to refresh. GetMappedFont and GetMappedMaterial return
 * per-language replacements when the font map resource loaded. The language can default to the one
 * reported by Steam.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System.Collections.Generic;
using TMPro;
using MBS.Shared;
using Steamworks;

namespace Landetor
{
    [ExecuteInEditMode]
    public class Localizer
    {
        static Localizer m_instance;
        public static Localizer instance
        {
            get
            {
                // Created on first access; outside play mode it loads English at once, while in
                // play mode LocStrings stay empty until Load is called.
                if( m_instance == null ) {
                    m_instance = new Localizer();
                    if( !Application.isPlaying ) {
                        m_instance.Load( LanguageType.English );
                    }
                }
                return m_instance;
            }
        }

        public enum LanguageType
        {
            English,
            Portuguese,
            German,
            Spanish,
            French,
            Chinese,
            Japanese,
            Korean,
            Russian
        }

        /// <summary>
        /// Display names in LanguageType order, so a language's enum value indexes its name.
        /// </summary>
        public static string[] sLanguageNames = new string[]
        {
            "English",
            "Português",
            "Deutsch",
            "Español",
            "Français",
            "中文",
            "日本語",
            "한국어",
            "Русский",
        };

        public class LocData
        {
            public int      id;
            public long     timestamp;
            public string   hash;
        }
        
        public LocMapData LocMap { get; set; }
        public LanguageType Language { get; private set; }
        public LanguageType DefaultLanguage
        {
            get
            {
                // Without an initialized Steam client the default is English, and any unlisted
                // Steam language code also falls back to English.
                string steamLanguage = "english";
                if( SteamManager.Initialized ) {
                    steamLanguage = SteamApps.GetCurrentGameLanguage();
                }

                switch( steamLanguage ) {
                case "english":                     return LanguageType.English;
                case "portuguese": case "brazilian":return LanguageType.Portuguese;
                case "german":                      return LanguageType.German;
                case "spanish":    case "latam":    return LanguageType.Spanish;
                case "french":                      return LanguageType.French;
                case "schinese":   case "tchinese": return LanguageType.Chinese;
                case "japanese":                    return LanguageType.Japanese;
                case "koreana":                     return LanguageType.Korean;
                case "russian":                     return LanguageType.Russian;
                default:                            return LanguageType.English;
                }
            }
        }
        FontMapData mFontMap;

        static StringBuilder sStringBuilder = new StringBuilder();
        static List<string>  sParsedValues = new List<string>( 40 );
        public Dictionary<int, string>  LocStrings { get; } = new Dictionary<int, string>( 2000 );

        /// <summary>
        /// Raised at the end of each Load.
        /// </summary>
        public System.Action OnReloaded;

		public static LocID InvalidLocID = new LocID();

        public TMP_FontAsset GetMappedFont( TMP_FontAsset font )
        {
            if( mFontMap != null ) {
                return mFontMap.GetMappedFont( Language, font );
            }
            return font;
        }

        public Material GetMappedMaterial( Material material )
        {
            if( mFontMap != null ) {
                return mFontMap.GetMappedMaterial( Language, material );
            }
            return material;
        }

        /// <summary>
        /// Checks the ID before any LocMap remapping, unlike GetLocString.
        /// </summary>
        public string GetDebugString( LocID locID )
        {
            if( locID != InvalidLocID ) {
                return GetLocString( locID );
            }
            return string.Empty;
        }

        /// <summary>
        /// Resolution order: the ID is first remapped through LocMap if one is set; the invalid ID
        /// yields its inline text or an empty string; a found entry wins; otherwise the inline text
        /// is used, and only then the literal "Missing Loc!".
        /// </summary>
        public string GetLocString( LocID locID )
        {
            if( LocMap != null ) {
            	locID = LocMap.Map( locID );
            }
            if( locID == InvalidLocID) {
            	if( !string.IsNullOrEmpty( locID.Text.Value ) ) {
            		return locID.Text.Value;
            	}
            	return string.Empty;
            }
            string locTxt;
            if( LocStrings.TryGetValue( locID, out locTxt ) ) {
                return locTxt;
            }
            if( !string.IsNullOrEmpty( locID.Text.Value ) ) {
            	return locID.Text.Value;
            }
            return "Missing Loc!";
        }

        /// <summary>
        /// Unlike GetLocString, the invalid ID returns empty without trying inline text, and
        /// arguments are applied only to strings found in LocStrings; inline fallback text is
        /// returned unformatted.
        /// </summary>
        public string FormatLocString(LocID locID, params object[] args)
        {
            if (LocMap != null)
            {
                locID = LocMap.Map(locID);
            }
            if (locID == InvalidLocID)
            {
                return string.Empty;
            }
            string locTxt;
            if (LocStrings.TryGetValue(locID, out locTxt))
            {
                if (args.Length > 0)
                {
                    return string.Format(locTxt, args);
                }
                return locTxt;
            }
            if (!string.IsNullOrEmpty(locID.Text.Value))
            {
                return locID.Text.Value;
            }
            return "Missing Loc!";
        }

        public void Load( LanguageType language )
        {
            mFontMap = Resources.Load<FontMapData>( "Fonts & Materials/FontMap" );

            // Passing -1 cast to LanguageType selects DefaultLanguage.
            if( language == (LanguageType)(-1) ) {
                language = DefaultLanguage;
            }
            Language = language;

            LocStrings.Clear();
            // Load resets the dictionary and the static scratch buffers, so a second Load replaces
            // strings rather than merging them; the invalid ID is seeded with an empty string.
            LocStrings.Add( InvalidLocID, string.Empty );
            sStringBuilder.Length = 0;
            sParsedValues.Clear();

            var locDB = Resources.Load( "Localization/LocDB" ) as TextAsset;
            using( StringReader sr = new StringReader( locDB.text ) ) {
                string line;
                int     index  = 0;
                bool    parsingText = false;
                // Hand-written CSV scan: a comma outside quotes ends a field, a quote toggles
                // quoted mode, and a line break inside quotes is kept as '\n'. A record ends at
                // its 13th unquoted comma, not at the end of a line.
                while( (line = sr.ReadLine()) != null ) {
                    for( int i = 0; i < line.Length; i++ ) {
                        if( line[i] == ',' ) {
                            if( parsingText ) {
                                sStringBuilder.Append( line[i] );
                                continue;
                            }
                            sParsedValues.Add( sStringBuilder.ToString() );
                            sStringBuilder.Length = 0;
                            // At 13 fields, column 0 is the key and the language's column is its
                            // enum value plus 4, so English reads column 4 and Russian (8) reads
                            // column 12. The key string's GetHashCode becomes the dictionary key.
                            if( ( ++index ) > 12 ) {
                                try
                                {
                                    int locID = sParsedValues[0].GetHashCode();
                                    string locTxt = sParsedValues[(int)Language + 4];
                                    if( !string.IsNullOrEmpty( locTxt ) ) {
                                        // Empty cells are skipped, so lookups fall back to inline
                                        // text; the two characters backslash-n become a real line
                                        // break. A duplicate key makes Add throw, and the catch
                                        // logs it and skips that row.
                                        LocStrings.Add( locID, locTxt.Replace( "\\n", System.Environment.NewLine ) );
                                    }
                                } catch( System.Exception e ) {
                                    Debug.Log( e.Message );
                                }
                                // The field buffer is cleared even after a failure, so one bad row
                                // does not shift the rows that follow.
                                sParsedValues.Clear();
                                index = 0;
                            }
                        }
                        else if( line[i] == '"' ) {
                            // Inside quoted text, a doubled quote appends one quote and steps i
                            // past the second.
                            if( parsingText && i + 1 < line.Length && line[i+1] == '"' ) {
                                sStringBuilder.Append( line[i++] );
                            }
                            else {
                                parsingText = !parsingText;
                            }
                        }
                        else {
                            sStringBuilder.Append( line[i] );
                            continue;
                        }
                    }
                    if( parsingText ) {
                        sStringBuilder.Append( '\n' );
                    }
                }
            }
            Debug.LogFormat( "Successfully loaded {0} {1} LocIDs into the LocDB", LocStrings.Count, Language );
            OnReloaded?.Invoke();
        }
    }
}
