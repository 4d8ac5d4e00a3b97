/*
 * Shows one row of the input-remapping list: a localized action name followed by up to Max
 * InputButtons, one slot per binding. An axis action is split into a positive row and a negative
 * row, each showing its own pole's name. The name turns red while no button in the row holds a
 * binding.
 */
using Rewired;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
	public class InputActionItem : MonoBehaviour
	{
		[SerializeField] private LocalizedText m_nameText;
		[SerializeField] private LayoutGroup m_layout;
		[SerializeField] private InputButton m_template;

		public InputAction Action { get; private set; }
		public Pole Axis { get; private set; }
		public string Category { get; private set; }
		public int Max { get; private set; }
		public List<InputButton> Buttons { get { return mButtons; } }

		List<InputButton> mButtons = new List<InputButton>();

		private void LateUpdate()
		{
			// Re-checked every frame, because buttons are rebound or cleared from outside this
			// row.
			m_nameText.Color = (mButtons.Find(element => element.ActionElementMap != null) == null) ? Color.red : Color.white;
		}

		public void Initialize(InputAction action, Pole axis, string category, int max)
		{
			gameObject.SetActive(true);
			Action = action;
			Axis = axis;
			Category = category;
			Max = max;

			switch (action.type)
			{
				case InputActionType.Button:
					m_nameText.LocID = action.descriptiveName;
					break;

				case InputActionType.Axis:
					m_nameText.LocID = (axis == Pole.Positive) ? action.positiveDescriptiveName : action.negativeDescriptiveName;
					break;
			}
		}

		public void AddActionElementMap(ActionElementMap actionElementMap, Controller controller)
		{
			if (mButtons.Count < Max)
			{
				// The first slot reuses the template button itself, and later slots are clones
				// placed in the layout. Calls made after Max is reached are dropped.
				InputButton button = (mButtons.Count > 0) ? Instantiate<InputButton>(m_template, m_layout.transform) : m_template;
				button.Setup(actionElementMap, controller);
				mButtons.Add(button);
			}
		}
	}
}
