/*
 * Localized text for a TextMeshProUGUI component. Besides the text, it swaps the font and shared
 * material for the current language through the Localizer's font map, both on Awake and on every
 * reload.
 */
using UnityEngine;
using TMPro;

namespace Landetor
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class LocalizedUIText : LocalizedText
    {
        [SerializeField]
        bool m_dynamicFont = true;

        TextMeshProUGUI mTextField;
        /// <summary>
        /// Looked up on first use, so the accessors work even when called before Awake.
        /// </summary>
        TextMeshProUGUI TextField{ get { return mTextField ?? (mTextField = GetComponent<TextMeshProUGUI>()); } }
        TMP_FontAsset    mFont;
        Material         mSharedMaterial;

        protected override void Awake()
        {
            base.Awake();
            TextField.enableKerning = false;
            // The authored font and material are kept so that each reload maps from them, not from
            // a font already replaced for an earlier language.
            mFont           = TextField.font;
            mSharedMaterial = TextField.fontSharedMaterial;
            ReloadFont();
        }

		public override void Reload()
		{
			// The base class refreshes the text first, then the font is remapped.
			base.Reload();
            ReloadFont();
		}

		public override void FormatText( string text, float   arg0 )					 { TextField.SetText( text, arg0 ); }
		public override void FormatText( string text, float   arg0, float   arg1 )		 { TextField.SetText( text, arg0, arg1 ); }
		public override void FormatText( string text, float   arg0, float   arg1, float arg2 )	{ TextField.SetText( text, arg0, arg1, arg2 ); }

        protected override string   GetText()                     { return TextField.text; }
        protected override void     SetText( string text )        { TextField.text = text; }
        protected override Color    GetColor()                    { return TextField.color; }
        protected override void     SetColor( Color color )       { TextField.color = color; }
        protected override float    GetFontSize()                 { return TextField.fontSize; }
        protected override void     SetFontSize(float fontSize)   { TextField.fontSize = fontSize; }
        protected override int      GetMaxVisibleCharacters()                { return TextField.maxVisibleCharacters; }
        protected override void     SetMaxVisibleCharacters( int max )       { TextField.maxVisibleCharacters = max; }
        /// <summary>
        /// Null or empty text reports zero size without building a mesh; otherwise ForceMeshUpdate
        /// makes the rendered width and height reflect the current text rather than the last
        /// rendered frame.
        /// </summary>
        protected override Vector2  GetSize()
        {
            if( string.IsNullOrEmpty( TextField.text ) ) {
                return Vector2.zero;
            }
            TextField.ForceMeshUpdate();
            return new Vector2( TextField.renderedWidth, TextField.renderedHeight );
        }

        void ReloadFont()
        {
            // Runs only in play mode, so in edit mode the component keeps its authored font; it
            // never runs when m_dynamicFont is off.
            if( Application.isPlaying && m_dynamicFont ) {
            TextField.font                  = Localizer.instance.GetMappedFont( mFont );
            TextField.fontSharedMaterial    = Localizer.instance.GetMappedMaterial( mSharedMaterial );
            }
        }
    }
}
