/*
 * A UIButton with an icon and a text label. Pointer hover selects it in the EventSystem and
 * leaving clears the selection, so mouse hover and navigation selection share the same selected
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
	public class ItemButton : UIButton
	{
		[SerializeField] private Image m_icon;
		[SerializeField] private LocalizedText m_text;

		public Image Icon { get { return m_icon; } }
		public LocalizedText Text { get { return m_text; } }

		public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
		{
			base.OnPointerEnter(eventData);
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
		{
			base.OnPointerExit(eventData);
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
		}
	}
}
