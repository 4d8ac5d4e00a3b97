// Stand-in for UnityEngine.Rendering's SortingGroup: the sorting layer and order a group of renderers shares; it draws nothing.
namespace UnityEngine.Rendering
{
	public sealed class SortingGroup : Behaviour
	{
		[SerializeField] private int m_SortingLayerID;
		[SerializeField] private int m_SortingOrder;

		public int sortingLayerID
		{
			get { return m_SortingLayerID; }
			set { m_SortingLayerID = SortingLayerTable.IsValid(value) ? value : 0; }
		}

		public string sortingLayerName
		{
			get { return SortingLayerTable.IDToName(m_SortingLayerID); }
			set { m_SortingLayerID = SortingLayerTable.NameToID(value); }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}
	}
}
