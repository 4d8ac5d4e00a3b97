// Stand-in for UnityEngine's Random: a seeded xorshift128 generator whose state can be saved and restored.
using System;

namespace UnityEngine
{
	public static class Random
	{
		/// <summary>The generator's whole state; restoring it replays the same sequence.</summary>
		[Serializable]
		public struct State
		{
			[SerializeField] private int s0;
			[SerializeField] private int s1;
			[SerializeField] private int s2;
			[SerializeField] private int s3;

			internal State(uint a, uint b, uint c, uint d)
			{
				s0 = (int)a; s1 = (int)b; s2 = (int)c; s3 = (int)d;
			}

			internal uint A { get { return (uint)s0; } }
			internal uint B { get { return (uint)s1; } }
			internal uint C { get { return (uint)s2; } }
			internal uint D { get { return (uint)s3; } }
		}

		static uint sX, sY, sZ, sW;

		static Random()
		{
			InitState((int)(DateTime.Now.Ticks & 0x7fffffff));
		}

		/// <summary>Seeds the generator; the same seed always gives the same sequence.</summary>
		public static void InitState(int seed)
		{
			unchecked
			{
				// Each word follows from the one before by a fixed multiplier, so no word is zero
				// for every seed.
				sX = (uint)seed;
				sY = sX * 1812433253u + 1u;
				sZ = sY * 1812433253u + 1u;
				sW = sZ * 1812433253u + 1u;
				if ((sX | sY | sZ | sW) == 0u) sW = 1u;
			}
		}

		public static State state
		{
			get { return new State(sX, sY, sZ, sW); }
			set
			{
				sX = value.A; sY = value.B; sZ = value.C; sW = value.D;
				if ((sX | sY | sZ | sW) == 0u) sW = 1u;
			}
		}

		static uint NextUInt()
		{
			unchecked
			{
				uint t = sX ^ (sX << 11);
				sX = sY; sY = sZ; sZ = sW;
				sW = sW ^ (sW >> 19) ^ t ^ (t >> 8);
				return sW;
			}
		}

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value
		{
			get { return (NextUInt() & 0x7FFFFFu) / (float)0x7FFFFF; }
		}

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>An int in [min, max); min when the two are equal. With max below min the result is in (max, min].</summary>
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max)
			{
				uint span = (uint)((long)max - min);
				return (int)(min + (NextUInt() % span));
			}
			uint back = (uint)((long)min - max);
			return (int)(min - (NextUInt() % back));
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, Mathf.PI * 2f);
				float radius = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, Mathf.PI * 2f);
				float r = Mathf.Sqrt(Mathf.Max(0f, 1f - z * z));
				return new Vector3(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r, z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 dir = onUnitSphere;
				return dir * (float)Math.Pow(value, 1.0 / 3.0);
			}
		}

		public static Quaternion rotation
		{
			get
			{
				// Uniform over rotations, from three draws.
				float u1 = value, u2 = value * Mathf.PI * 2f, u3 = value * Mathf.PI * 2f;
				float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
				return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
			}
		}

		public static Color ColorHSV() { return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f); }
		public static Color ColorHSV(float hueMin, float hueMax) { return ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f); }
		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax) { return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f); }
		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax) { return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f); }

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
		{
			float h = Mathf.Lerp(hueMin, hueMax, value);
			float s = Mathf.Lerp(saturationMin, saturationMax, value);
			float v = Mathf.Lerp(valueMin, valueMax, value);
			Color c = Color.HSVToRGB(h, s, v, true);
			c.a = Mathf.Lerp(alphaMin, alphaMax, value);
			return c;
		}
	}
}
