// Stand-in for UnityEngine.EventSystems' BaseRaycaster: a raycaster component; nothing is drawn, so nothing is hit.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class BaseRaycaster : UIBehaviour
	{
		/// <summary>Adds the hits under the pointer to resultAppendList.</summary>
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

		public abstract Camera eventCamera { get; }
	}
}
