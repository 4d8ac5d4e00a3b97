// Stand-in for UnityEngine.UI's GraphicRaycaster: the UI raycaster of a canvas; plain, nothing is drawn, so its raycasts hit nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		[SerializeField] private bool m_IgnoreReversedGraphics = true;

		public bool ignoreReversedGraphics
		{
			get { return m_IgnoreReversedGraphics; }
			set { m_IgnoreReversedGraphics = value; }
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
		}

		/// <summary>The canvas camera, or none for an overlay canvas.</summary>
		public override Camera eventCamera
		{
			get
			{
				Canvas canvas = GetComponent<Canvas>();
				if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
					return null;
				return canvas.worldCamera;
			}
		}
	}
}
