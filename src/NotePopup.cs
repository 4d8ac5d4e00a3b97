/*
 * Reuses TalkPopupBase unchanged, adding no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class NotePopup : TalkPopupBase
    {
    }
}
