// Stand-in for UnityEngine's AnimationCurve and Keyframe: a curve of keys, evaluated by cubic Hermite interpolation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		[SerializeField] private float inSlope;
		[SerializeField] private float outSlope;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inSlope = 0f; outSlope = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; inSlope = inTangent; outSlope = outTangent; }

		public float inTangent { get { return inSlope; } set { inSlope = value; } }
		public float outTangent { get { return outSlope; } set { outSlope = value; } }
	}

	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] private Keyframe[] m_Curve = new Keyframe[0];
		/// <summary>
		/// No preWrapMode or postWrapMode property exists here, so Evaluate uses whatever these
		/// fields hold, ClampForever unless deserialized, unlike Unity, where both can be set.
		/// </summary>
		[SerializeField] private WrapMode m_PreInfinity = WrapMode.ClampForever;
		[SerializeField] private WrapMode m_PostInfinity = WrapMode.ClampForever;

		public AnimationCurve() { }

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		/// <summary>A copy of the keys, in time order.</summary>
		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Curve.Clone(); }
			set
			{
				Keyframe[] sorted = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(sorted, (a, b) => a.time.CompareTo(b.time));
				m_Curve = sorted;
			}
		}

		public int length { get { return m_Curve.Length; } }

		public Keyframe this[int index] { get { return m_Curve[index]; } }

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

		public int AddKey(Keyframe key)
		{
			for (int i = 0; i < m_Curve.Length; i++)
			{
				if (m_Curve[i].time == key.time) return -1;
			}
			List<Keyframe> list = new List<Keyframe>(m_Curve);
			list.Add(key);
			keys = list.ToArray();
			return Array.FindIndex(m_Curve, k => k.time == key.time);
		}

		/// <summary>The curve's value at time; before the first and after the last key it follows the wrap modes.</summary>
		public float Evaluate(float time)
		{
			int count = m_Curve.Length;
			if (count == 0) return 0f;
			if (count == 1) return m_Curve[0].value;
			float start = m_Curve[0].time, end = m_Curve[count - 1].time;
			float span = end - start;
			if (time < start) time = Wrap(time, start, span, m_PreInfinity);
			else if (time > end) time = Wrap(time, start, span, m_PostInfinity);
			if (time <= start) return m_Curve[0].value;
			if (time >= end) return m_Curve[count - 1].value;
			int i = 0;
			while (i < count - 2 && time > m_Curve[i + 1].time) i++;
			Keyframe k0 = m_Curve[i], k1 = m_Curve[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float t = (time - k0.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			// This is always unweighted Hermite interpolation: Keyframe here has no weights or
			// weighted mode, unlike Unity, whose weighted keys bend the segment differently.
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		static float Wrap(float time, float start, float span, WrapMode mode)
		{
			if (span <= 0f) return start;
			switch (mode)
			{
				case WrapMode.Loop:
					return start + Mathf.Repeat(time - start, span);
				case WrapMode.PingPong:
					return start + Mathf.PingPong(time - start, span);
				default:
					return Mathf.Clamp(time, start, start + span);
			}
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return Linear(timeStart, value, timeEnd, value);
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

	}
}
