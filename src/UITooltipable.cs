using UnityEngine;
using UnityEngine.EventSystems;

namespace Landetor
{
	/// <summary>
	/// Gives the UI object it sits on a tooltip: while the pointer is over it, TooltipManager shows
	/// m_tooltipPrefab for it. What the tooltip shows comes from the ITooltipable on the same object
	/// (a HUD panel, a list item); with nothing to show (no data and no LocID) no tooltip opens.
	/// </summary>
	public class UITooltipable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField]
		private Tooltip m_tooltipPrefab;

		private ITooltipable mSource;

		public Tooltip TooltipPrefab { get { return m_tooltipPrefab; } }

		public DataObject Data { get { return Source != null ? Source.Data : null; } }

		public LocID LocID { get { return Source != null ? Source.LocID : Localizer.InvalidLocID; } }

		public int Level { get { return Source != null ? Source.Level : 0; } }

		public bool Sticky { get { return Source != null && Source.Sticky; } }

		private ITooltipable Source { get { return mSource ?? (mSource = GetComponent<ITooltipable>()); } }

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (Data != null || LocID != Localizer.InvalidLocID)
			{
				Game.Instance.TooltipManager.ShowTooltip(this);
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			Game.Instance.TooltipManager.CloseTooltip(this);
		}

		private void OnDisable()
		{
			if (Game.Instance != null && Game.Instance.TooltipManager != null)
			{
				Game.Instance.TooltipManager.CloseTooltip(this);
			}
		}
	}
}
