/*
 * Abstract base for localized text components. A serialized LocID is resolved through Localizer
 * into Text, and subclasses map the abstract getters and setters onto a concrete text component.
 * Start applies the ID once, and Reload reapplies it each time the Localizer reports a reload.
 */
using UnityEngine;

namespace Landetor
{
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    public abstract class LocalizedText : MonoBehaviour
    {
		public System.Action OnTextChanged;
		public System.Action OnReload;

        [SerializeField]
        LocID m_locID = new LocID();
        [Bindable]
        public LocID   LocID           { get { return m_locID; } set { m_locID = value; Text = Localizer.instance.GetLocString( m_locID ); } }
        [Bindable]
        public string  Text            { get { return GetText(); } set { SetText(value); OnTextChanged?.Invoke(); } }
        [Bindable]
        public Color   Color           { get { return GetColor(); } set { SetColor(value); } }
        public float   FontSize        { get { return GetFontSize(); } set { SetFontSize(value); } }
        [Bindable]
        public int     MaxVisibleCharacters { get { return GetMaxVisibleCharacters(); } set { SetMaxVisibleCharacters(value); } }
		public Vector2 Size            { get { return GetSize(); } }

        protected virtual void Awake()
        {
            // The handler is added here and removed in OnDestroy, so the Localizer holds a
            // reference to this component only while it exists.
            Localizer.instance.OnReloaded += Reload;
        }

        protected virtual void OnDestroy()
        {
            Localizer.instance.OnReloaded -= Reload;
        }

		protected virtual void Start()
        {
			// Components left with the invalid ID keep the text they already show instead of being
			// cleared.
			if( m_locID != Localizer.InvalidLocID ) {
				LocID = m_locID;
			}
        }

		public virtual void Reload()
		{
			if( m_locID != Localizer.InvalidLocID ) {
				Text = Localizer.instance.GetLocString( m_locID );
			}
		}

		/// <summary>
		/// Each overload passes a format string and one to three float values to the text
		/// component.
		/// </summary>
		public abstract void FormatText(string text, float   arg0);
		public abstract void FormatText(string text, float   arg0, float arg1);
		public abstract void FormatText(string text, float   arg0, float arg1, float arg2);

        protected abstract string GetText();
        protected abstract void SetText(string text);
        protected abstract Color GetColor();
        protected abstract void SetColor(Color color);
        protected abstract float GetFontSize();
        protected abstract void SetFontSize(float fontSize);
        protected abstract int GetMaxVisibleCharacters();
        protected abstract void SetMaxVisibleCharacters(int max);
        protected abstract Vector2 GetSize();
    }
}
