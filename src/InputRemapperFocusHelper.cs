/*
 * Acts as an invisible selectable placed at an edge of the remapping list. When it gains focus,
 * the next LateUpdate passes focus on to the last input button (direction up) or the first one
 * (direction down). Any other direction does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landetor
{
	public class InputRemapperFocusHelper : Selectable
	{
		[SerializeField] private Vector2Int m_direction;
		[SerializeField] private InputRemapper m_inputRemapper;

		private bool mNeedsUpdate;

		public override void OnSelect(BaseEventData eventData)
		{
			// Only a flag is set here, and the actual redirect happens in LateUpdate.
			mNeedsUpdate = true;
		}

		private void LateUpdate()
		{
			if (mNeedsUpdate)
			{
				mNeedsUpdate = false;
				if (m_direction == Vector2Int.up)
				{
					EventSystem.current.SetSelectedGameObject(m_inputRemapper.LastInputButton.gameObject);
				}
				else if (m_direction == Vector2Int.down)
				{
					EventSystem.current.SetSelectedGameObject(m_inputRemapper.FirstInputButton.gameObject);
				}
			}
		}
	}
}
