// Stand-in for UnityEngine's Gradient: colour and alpha keys, evaluated by linear blending (or fixed steps).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	public enum GradientMode
	{
		Blend = 0,
		Fixed = 1
	}

	[Serializable]
	public class Gradient
	{
		[SerializeField] private GradientColorKey[] m_colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		[SerializeField] private GradientAlphaKey[] m_alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		[SerializeField] private GradientMode m_mode = GradientMode.Blend;

		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])m_colorKeys.Clone(); }
			set
			{
				GradientColorKey[] keys = value == null ? new GradientColorKey[0] : (GradientColorKey[])value.Clone();
				Array.Sort(keys, (a, b) => a.time.CompareTo(b.time));
				m_colorKeys = keys;
			}
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])m_alphaKeys.Clone(); }
			set
			{
				GradientAlphaKey[] keys = value == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])value.Clone();
				Array.Sort(keys, (a, b) => a.time.CompareTo(b.time));
				m_alphaKeys = keys;
			}
		}

		public GradientMode mode { get { return m_mode; } set { m_mode = value; } }

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			time = Mathf.Clamp01(time);
			Color c = EvaluateColor(time);
			c.a = EvaluateAlpha(time);
			return c;
		}

		Color EvaluateColor(float time)
		{
			GradientColorKey[] keys = m_colorKeys;
			if (keys == null || keys.Length == 0) return Color.white;
			if (time <= keys[0].time) return keys[0].color;
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					if (m_mode == GradientMode.Fixed) return keys[i].color;
					float span = keys[i].time - keys[i - 1].time;
					float t = span > 0f ? (time - keys[i - 1].time) / span : 1f;
					return Color.LerpUnclamped(keys[i - 1].color, keys[i].color, t);
				}
			}
			return keys[keys.Length - 1].color;
		}

		float EvaluateAlpha(float time)
		{
			GradientAlphaKey[] keys = m_alphaKeys;
			if (keys == null || keys.Length == 0) return 1f;
			if (time <= keys[0].time) return keys[0].alpha;
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					if (m_mode == GradientMode.Fixed) return keys[i].alpha;
					float span = keys[i].time - keys[i - 1].time;
					float t = span > 0f ? (time - keys[i - 1].time) / span : 1f;
					return Mathf.LerpUnclamped(keys[i - 1].alpha, keys[i].alpha, t);
				}
			}
			return keys[keys.Length - 1].alpha;
		}
	}
}
