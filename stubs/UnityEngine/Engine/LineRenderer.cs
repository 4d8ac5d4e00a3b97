// Stand-in for UnityEngine's LineRenderer and TrailRenderer: line points and widths are kept; nothing is drawn.
namespace UnityEngine
{
	public sealed class LineRenderer : Renderer
	{
		[SerializeField] private Vector3[] m_Positions = new Vector3[0];
		[SerializeField] private AnimationCurve m_WidthCurve = AnimationCurve.Constant(0f, 1f, 1f);
		[SerializeField] private float m_WidthMultiplier = 1f;
		[SerializeField] private Gradient m_ColorGradient = new Gradient();
		[SerializeField] private bool m_UseWorldSpace = true;
		[SerializeField] private bool m_Loop;

		public int positionCount
		{
			get { return m_Positions.Length; }
			set { System.Array.Resize(ref m_Positions, value < 0 ? 0 : value); }
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_Positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				Debug.LogError("LineRenderer.GetPosition index out of bounds!");
				return Vector3.zero;
			}
			return m_Positions[index];
		}

		public AnimationCurve widthCurve { get { return m_WidthCurve; } set { m_WidthCurve = value ?? AnimationCurve.Constant(0f, 1f, 1f); } }

		/// <summary>Sets the width curve to a line from startWidth to the current end width.</summary>
		public float startWidth
		{
			get { return m_WidthCurve.Evaluate(0f) * m_WidthMultiplier; }
			set { m_WidthCurve = AnimationCurve.Linear(0f, value / NonZero(m_WidthMultiplier), 1f, m_WidthCurve.Evaluate(1f)); }
		}

		public float endWidth
		{
			get { return m_WidthCurve.Evaluate(1f) * m_WidthMultiplier; }
			set { m_WidthCurve = AnimationCurve.Linear(0f, m_WidthCurve.Evaluate(0f), 1f, value / NonZero(m_WidthMultiplier)); }
		}

		static float NonZero(float f) { return f == 0f ? 1f : f; }

		public Color startColor
		{
			get { return m_ColorGradient.Evaluate(0f); }
			set { SetEndColors(value, endColor); }
		}

		public Color endColor
		{
			get { return m_ColorGradient.Evaluate(1f); }
			set { SetEndColors(startColor, value); }
		}

		void SetEndColors(Color start, Color end)
		{
			Gradient g = new Gradient();
			g.SetKeys(new[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) }, new[] { new GradientAlphaKey(start.a, 0f), new GradientAlphaKey(end.a, 1f) });
			m_ColorGradient = g;
		}

		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
	}

	public sealed class TrailRenderer : Renderer
	{
		[SerializeField] private float m_Time = 5f;
		[SerializeField] private bool m_Autodestruct;
		[SerializeField] private bool m_Emitting = true;

		public float time { get { return m_Time; } set { m_Time = value; } }

		/// <summary>Kept; a trail draws nothing here, so nothing waits for it to fade.</summary>
		public bool autodestruct { get { return m_Autodestruct; } set { m_Autodestruct = value; } }

		/// <summary>
		/// This does nothing because no trail points are kept, while Unity removes every point of
		/// the trail.
		/// </summary>
		public void Clear() { }
	}
}
