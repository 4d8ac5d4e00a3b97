/*
 * Pushes this object's renderer behind its peers: on Start it sets sorting order -1 and the
 * sorting layer whose name matches the serialized SortingLayerType value.
 */
using UnityEngine;

namespace Landetor
{
	public class DebrisView : MonoBehaviour
	{
		[SerializeField]
		private VisualExt.SortingLayerType m_layer;

		// Cache Helper
		private Renderer mRenderer = null;
		private Renderer Renderer { get { return mRenderer ?? (mRenderer = GetComponent<Renderer>()); } }
		
		// Use this for initialization
		void Start()
		{
			Renderer.sortingOrder = -1;
			Renderer.sortingLayerName = System.Enum.GetName(typeof(VisualExt.SortingLayerType), m_layer);
		}
		
	}
}
