using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Sets the sorting order of every Renderer on this object and its children (inactive ones
	/// included), so an effect without a SpriteRenderer can be drawn in line with a sprite.
	/// </summary>
	public class RendererLayerSetter : MonoBehaviour
	{
		private int mSortingOrder;

		public int SortingOrder
		{
			get { return mSortingOrder; }
			set
			{
				mSortingOrder = value;
				foreach (Renderer element in GetComponentsInChildren<Renderer>(true))
				{
					element.sortingOrder = mSortingOrder;
				}
			}
		}
	}
}
