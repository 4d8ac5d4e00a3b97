// Stand-in for UnityEngine.UI's Scrollbar: a 0..1 value (optionally in steps) reporting changes through onValueChanged; plain, no handle is moved.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		public enum Direction
		{
			LeftToRight = 0,
			RightToLeft = 1,
			BottomToTop = 2,
			TopToBottom = 3
		}

		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		[SerializeField] private Direction m_Direction = Direction.LeftToRight;
		[SerializeField] private float m_Value;
		[SerializeField] private float m_Size = 0.2f;
		[SerializeField] private int m_NumberOfSteps;
		[SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

		public Direction direction
		{
			get { return m_Direction; }
			set { m_Direction = value; }
		}

		/// <summary>The position, 0..1, snapped to the steps when there are more than one.</summary>
		public float value
		{
			get
			{
				float result = m_Value;
				if (m_NumberOfSteps > 1)
					result = Mathf.Round(result * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
				return result;
			}
			set { Set(value, true); }
		}

		/// <summary>The handle's share of the bar, 0..1.</summary>
		public float size
		{
			get { return m_Size; }
			set { m_Size = Mathf.Clamp01(value); }
		}

		public int numberOfSteps
		{
			get { return m_NumberOfSteps; }
			set
			{
				m_NumberOfSteps = value;
				Set(m_Value, true);
			}
		}

		public ScrollEvent onValueChanged
		{
			get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollEvent()); }
			set { m_OnValueChanged = value; }
		}

		public virtual void SetValueWithoutNotify(float input)
		{
			Set(input, false);
		}

		private void Set(float input, bool sendCallback)
		{
			float currentValue = m_Value;
			m_Value = Mathf.Clamp01(input);
			if (currentValue == value)
				return;
			if (sendCallback)
				onValueChanged.Invoke(value);
		}
	}
}
