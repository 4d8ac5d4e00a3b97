/*
 * Localized text for a world-space TextMeshPro component, forwarding every text, colour, size and
 * formatting call of LocalizedText to it.
 */
using UnityEngine;
using TMPro;

namespace Landetor
{
    [RequireComponent(typeof(TextMeshPro))]
    public class LocalizedWorldText : LocalizedText
    {
        /// <summary>
        /// Set in Awake, so the accessors below need Awake to have run first.
        /// </summary>
        TextMeshPro m_text;

        protected override void Awake()
        {
            base.Awake();
            m_text = GetComponent<TextMeshPro>();
        }

		public override void FormatText( string text, float   arg0 )					 { m_text.SetText( text, arg0 ); }
		public override void FormatText( string text, float   arg0, float   arg1 )		 { m_text.SetText( text, arg0, arg1 ); }
		public override void FormatText( string text, float   arg0, float   arg1, float arg2 )	{ m_text.SetText( text, arg0, arg1, arg2 ); }

        protected override string   GetText()                     { return m_text.text; }
        protected override void     SetText( string text )        { m_text.text = text; }
        protected override Color    GetColor()                    { return m_text.color; }
        protected override void     SetColor( Color color )       { m_text.color = color; }
        protected override float    GetFontSize()                 { return m_text.fontSize; }
        protected override void     SetFontSize(float fontSize)   { m_text.fontSize = fontSize; }
        protected override int      GetMaxVisibleCharacters()                { return m_text.maxVisibleCharacters; }
        protected override void     SetMaxVisibleCharacters( int max )       { m_text.maxVisibleCharacters = max; }
        /// <summary>
        /// Size comes from the preferred layout values for the current text, computed without
        /// forcing a mesh update; unlike the UI variant, empty text gets no special case.
        /// </summary>
        protected override Vector2  GetSize()                                { return m_text.GetPreferredValues( m_text.text ); }
    }
}
