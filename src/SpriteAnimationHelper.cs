/*
 * Adjusts an entity's sorting group every LateUpdate by adding the rounded order offset to the
 * group's current sorting order. It picks the layer "Dynamic" when the float hint is exactly zero
 * and "DynamicFX" otherwise. Awake logs the owning Entity's name and disables the component when
 * no group is assigned.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Landetor
{
	public class SpriteAnimationHelper : MonoBehaviour
	{
		public float SortingOrderOffset { get { return m_sortingOrderOffset; } }
		public float SortingLayerNameHint { get { return m_sortingLayerNameHint; } }

		void Awake()
		{
			if (m_sortingGroup == null)
			{
				Debug.LogError(string.Format("Unable to find Sorting Group on {0}", GetComponentInParent<Entity>().gameObject.name));
				enabled = false;
			}
		}
		
		void LateUpdate()
		{
			m_sortingGroup.sortingOrder += Mathf.RoundToInt(m_sortingOrderOffset);
			m_sortingGroup.sortingLayerName = (m_sortingLayerNameHint == 0.0f) ? "Dynamic" : "DynamicFX";
		}

		[SerializeField]
		private UnityEngine.Rendering.SortingGroup	m_sortingGroup;
		[SerializeField]
		private float								m_sortingOrderOffset;
		[SerializeField]
		private float								m_sortingLayerNameHint;

	}
}
