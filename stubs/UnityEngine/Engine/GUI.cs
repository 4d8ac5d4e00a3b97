// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUIStyle, GUISkin, GUIUtility, Event): styles and the clipboard are kept; nothing is drawn and no event arrives.
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8,
		DragUpdated = 9,
		DragPerform = 10,
		Ignore = 11,
		Used = 12,
		ContextClick = 16,
		MouseEnterWindow = 20,
		MouseLeaveWindow = 21
	}

	/// <summary>The GUI event being handled. With no input, OnGUI only ever sees repaints.</summary>
	public sealed class Event
	{
		static Event sCurrent;

		public static Event current
		{
			get { return sCurrent ?? (sCurrent = new Event()); }
			set { sCurrent = value; }
		}

		public EventType type { get; set; } = EventType.Repaint;
		public Vector2 mousePosition { get; set; }
		public int button { get; set; }
		public char character { get; set; }

		public void Use() { type = EventType.Used; }
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	public sealed class GUIStyle
	{
		public GUIStyle()
		{
			normal = new GUIStyleState();
			name = "";
		}

		/// <summary>A copy of other.</summary>
		public GUIStyle(GUIStyle other) : this()
		{
			if (other == null) return;
			name = other.name;
			fontSize = other.fontSize;
			wordWrap = other.wordWrap;
			richText = other.richText;
			normal.textColor = other.normal.textColor;
			normal.background = other.normal.background;
		}

		public string name { get; set; }
		public GUIStyleState normal { get; set; }
		public int fontSize { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; } = true;
	}

	public sealed class GUISkin : ScriptableObject
	{
		GUIStyle mLabel = new GUIStyle { name = "label" };
		GUIStyle mTextArea = new GUIStyle { name = "textarea", wordWrap = true };

		public GUIStyle label { get { return mLabel; } set { mLabel = value; } }
		public GUIStyle textArea { get { return mTextArea; } set { mTextArea = value; } }
	}

	public static class GUI
	{
		static GUISkin sSkin;

		public static GUISkin skin
		{
			get { return sSkin ?? (sSkin = ScriptableObject.CreateInstance<GUISkin>()); }
			set { sSkin = value; }
		}

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
	}

	public static class GUIUtility
	{
		/// <summary>A clipboard inside the program; the system clipboard is not touched.</summary>
		public static string systemCopyBuffer { get; set; } = "";
	}
}
