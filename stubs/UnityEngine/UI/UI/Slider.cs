// Stand-in for UnityEngine.UI's Slider: a value kept between minValue and maxValue (whole numbers if asked), reporting changes through onValueChanged; plain, no fill or handle is moved.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// A move along the slider's axis steps the value (by 1 for whole numbers, else a tenth of the
	/// range) unless navigation names a neighbour that way.
	/// </summary>
	public class Slider : Selectable
	{
		public enum Direction
		{
			LeftToRight = 0,
			RightToLeft = 1,
			BottomToTop = 2,
			TopToBottom = 3
		}

		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField] private Direction m_Direction = Direction.LeftToRight;
		[SerializeField] private float m_MinValue = 0f;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private bool m_WholeNumbers;
		[SerializeField] protected float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

		public Direction direction
		{
			get { return m_Direction; }
			set { m_Direction = value; }
		}

		public float minValue
		{
			get { return m_MinValue; }
			set
			{
				if (m_MinValue == value)
					return;
				m_MinValue = value;
				Set(m_Value);
			}
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set
			{
				if (m_MaxValue == value)
					return;
				m_MaxValue = value;
				Set(m_Value);
			}
		}

		public bool wholeNumbers
		{
			get { return m_WholeNumbers; }
			set
			{
				if (m_WholeNumbers == value)
					return;
				m_WholeNumbers = value;
				Set(m_Value);
			}
		}

		public virtual float value
		{
			get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value); }
		}

		/// <summary>The value as a fraction of the range (0 when the range is empty).</summary>
		public float normalizedValue
		{
			get
			{
				if (Mathf.Approximately(minValue, maxValue))
					return 0f;
				return Mathf.InverseLerp(minValue, maxValue, value);
			}
			set { this.value = Mathf.Lerp(minValue, maxValue, value); }
		}

		public SliderEvent onValueChanged
		{
			// This stub creates a new event when the field is null, while Unity's Slider returns
			// the field as it is, so a null set there stays null.
			get { return m_OnValueChanged ?? (m_OnValueChanged = new SliderEvent()); }
			set { m_OnValueChanged = value; }
		}

		private float stepSize
		{
			get { return wholeNumbers ? 1f : (maxValue - minValue) * 0.1f; }
		}

		private bool horizontal
		{
			get { return m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft; }
		}

		private bool reverseValue
		{
			get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; }
		}

		public virtual void SetValueWithoutNotify(float input)
		{
			Set(input, false);
		}

		private float ClampValue(float input)
		{
			float clamped = Mathf.Clamp(input, minValue, maxValue);
			if (wholeNumbers)
				clamped = Mathf.Round(clamped);
			return clamped;
		}

		protected virtual void Set(float input, bool sendCallback = true)
		{
			float newValue = ClampValue(input);
			if (m_Value == newValue)
				return;
			m_Value = newValue;
			if (sendCallback)
				onValueChanged.Invoke(newValue);
		}

		public override void OnMove(AxisEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
			{
				base.OnMove(eventData);
				return;
			}

			switch (eventData.moveDir)
			{
				case MoveDirection.Left:
					if (horizontal && FindSelectableOnLeft() == null)
						Set(reverseValue ? value + stepSize : value - stepSize);
					else
						base.OnMove(eventData);
					break;
				case MoveDirection.Right:
					if (horizontal && FindSelectableOnRight() == null)
						Set(reverseValue ? value - stepSize : value + stepSize);
					else
						base.OnMove(eventData);
					break;
				case MoveDirection.Up:
					if (!horizontal && FindSelectableOnUp() == null)
						Set(reverseValue ? value - stepSize : value + stepSize);
					else
						base.OnMove(eventData);
					break;
				case MoveDirection.Down:
					if (!horizontal && FindSelectableOnDown() == null)
						Set(reverseValue ? value + stepSize : value - stepSize);
					else
						base.OnMove(eventData);
					break;
			}
		}

		// With automatic navigation the slider's own axis adjusts the value instead of moving on.
		public override Selectable FindSelectableOnLeft()
		{
			if (navigation.mode == Navigation.Mode.Automatic && horizontal)
				return null;
			return base.FindSelectableOnLeft();
		}

		public override Selectable FindSelectableOnRight()
		{
			if (navigation.mode == Navigation.Mode.Automatic && horizontal)
				return null;
			return base.FindSelectableOnRight();
		}

		public override Selectable FindSelectableOnUp()
		{
			if (navigation.mode == Navigation.Mode.Automatic && !horizontal)
				return null;
			return base.FindSelectableOnUp();
		}

		public override Selectable FindSelectableOnDown()
		{
			if (navigation.mode == Navigation.Mode.Automatic && !horizontal)
				return null;
			return base.FindSelectableOnDown();
		}
	}
}
