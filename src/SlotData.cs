/*
 * Slot asset linking a slot string to its localization ID, an icon and a colour that defaults to
 * white, all exposed read-only.
 */
using FMODUnity;
using UnityEngine;

namespace Landetor
{
    public class SlotData : DataObject
    {
		[Slot]
        [SerializeField] string m_slot;
		[SerializeField] LocID m_locID;
		[SerializeField] Color m_color = Color.white;
		[SerializeField] Sprite m_icon;
		
        public string Slot => m_slot;
        public LocID LocID => m_locID;
        public Color Color => m_color;
        public Sprite Icon => m_icon;
	}
}
