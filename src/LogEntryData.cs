/*
 * Log entry asset exposing an icon and a localization ID through read-only Bindable properties.
 */
using UnityEngine;

namespace Landetor
{
    public class LogEntryData : DataObject
    {

		[SerializeField] Sprite m_icon;
		[SerializeField] LocID  m_locID;

		[Bindable] public Sprite icon => m_icon;
		[Bindable] public LocID  locID => m_locID;

	}
}
