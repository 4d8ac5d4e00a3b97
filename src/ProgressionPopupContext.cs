/*
 * Popup context that adds nothing beyond PopupContext's own behaviour.
 */
using UnityEngine;
using Rewired;

namespace Landetor
{
    public class ProgressionPopupContext : PopupContext
    {
    }
}
