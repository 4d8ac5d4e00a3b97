// Stand-in for UnityEngine.UI's Mask and RectMask2D: clipping settings for a UI subtree; plain, nothing is clipped or drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	public class Mask : UIBehaviour
	{
		[SerializeField] private bool m_ShowMaskGraphic = true;

		public bool showMaskGraphic
		{
			get { return m_ShowMaskGraphic; }
			set { m_ShowMaskGraphic = value; }
		}

		public Graphic graphic
		{
			get { return GetComponent<Graphic>(); }
		}

	}

	[DisallowMultipleComponent]
	public class RectMask2D : UIBehaviour
	{
		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}
}
