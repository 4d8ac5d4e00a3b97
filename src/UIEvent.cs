/*
 * UI message types: a base holding the kind, with nested classes for focus changes (no data) and
 * closed popups (carrying the Popup).
 */
using System;

namespace Landetor
{
    public abstract class UIEvent
    {
        public enum EventType
        {
            FocusChanged,
            Closed,
            Confirmed,
            /// <summary>
            /// Confirmed has no nested class in this type, and Count is 3.
            /// </summary>
            Count
        };

        public UIEvent (EventType type) { Type = type; }

        public EventType Type;

        public class FocusChanged : UIEvent
        {
            public FocusChanged () : base (EventType.FocusChanged)
            {
            }
        }

        public class Closed : UIEvent
        {
            public Closed (Popup popup) : base (EventType.Closed)
            {
                Popup = popup;
            }

            public Popup Popup;
        }
    }
}
