// Stand-in helper for DOTween's value plugins: how each value kind (float, int, vectors, colour, rotation, shake) is moved between start and end.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins
{
	internal abstract class ABSTweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct, IPlugOptions
	{
		public abstract T2 ConvertToStartValue(TweenerCore<T1, T2, TPlugOptions> t, T1 value);

		/// <summary>Turns the end value, given as an offset, into an absolute one.</summary>
		public abstract void SetRelativeEndValue(TweenerCore<T1, T2, TPlugOptions> t);

		public abstract void SetChangeValue(TweenerCore<T1, T2, TPlugOptions> t);

		/// <summary>Sets start + change * (increments + eased) through the setter.</summary>
		public abstract void EvaluateAndApply(TweenerCore<T1, T2, TPlugOptions> t, int increments, float eased);
	}

	internal sealed class FloatPlugin : ABSTweenPlugin<float, float, FloatOptions>
	{
		public override float ConvertToStartValue(TweenerCore<float, float, FloatOptions> t, float value) { return value; }
		public override void SetRelativeEndValue(TweenerCore<float, float, FloatOptions> t) { t.endValue += t.startValue; }
		public override void SetChangeValue(TweenerCore<float, float, FloatOptions> t) { t.changeValue = t.endValue - t.startValue; }

		public override void EvaluateAndApply(TweenerCore<float, float, FloatOptions> t, int increments, float eased)
		{
			float value = t.startValue + t.changeValue * (increments + eased);
			if (t.plugOptions.snapping)
				value = Mathf.Round(value);
			t.setter(value);
		}
	}

	internal sealed class IntPlugin : ABSTweenPlugin<int, int, NoOptions>
	{
		public override int ConvertToStartValue(TweenerCore<int, int, NoOptions> t, int value) { return value; }
		public override void SetRelativeEndValue(TweenerCore<int, int, NoOptions> t) { t.endValue += t.startValue; }
		public override void SetChangeValue(TweenerCore<int, int, NoOptions> t) { t.changeValue = t.endValue - t.startValue; }

		public override void EvaluateAndApply(TweenerCore<int, int, NoOptions> t, int increments, float eased)
		{
			t.setter(Mathf.RoundToInt(t.startValue + t.changeValue * (increments + eased)));
		}
	}

	internal sealed class Vector2Plugin : ABSTweenPlugin<Vector2, Vector2, VectorOptions>
	{
		public override Vector2 ConvertToStartValue(TweenerCore<Vector2, Vector2, VectorOptions> t, Vector2 value) { return value; }
		public override void SetRelativeEndValue(TweenerCore<Vector2, Vector2, VectorOptions> t) { t.endValue += t.startValue; }
		public override void SetChangeValue(TweenerCore<Vector2, Vector2, VectorOptions> t) { t.changeValue = t.endValue - t.startValue; }

		public override void EvaluateAndApply(TweenerCore<Vector2, Vector2, VectorOptions> t, int increments, float eased)
		{
			Vector2 value = t.startValue + t.changeValue * (increments + eased);
			VectorOptions options = t.plugOptions;
			if (options.snapping)
				value = new Vector2(Mathf.Round(value.x), Mathf.Round(value.y));
			if (options.axisConstraint != AxisConstraint.None)
			{
				// Only the chosen axis moves; the other keeps whatever it is now.
				Vector2 current = t.getter();
				if ((options.axisConstraint & AxisConstraint.X) != 0)
					current.x = value.x;
				if ((options.axisConstraint & AxisConstraint.Y) != 0)
					current.y = value.y;
				value = current;
			}
			t.setter(value);
		}
	}

	internal sealed class Vector3Plugin : ABSTweenPlugin<Vector3, Vector3, VectorOptions>
	{
		public override Vector3 ConvertToStartValue(TweenerCore<Vector3, Vector3, VectorOptions> t, Vector3 value) { return value; }
		public override void SetRelativeEndValue(TweenerCore<Vector3, Vector3, VectorOptions> t) { t.endValue += t.startValue; }
		public override void SetChangeValue(TweenerCore<Vector3, Vector3, VectorOptions> t) { t.changeValue = t.endValue - t.startValue; }

		public override void EvaluateAndApply(TweenerCore<Vector3, Vector3, VectorOptions> t, int increments, float eased)
		{
			Vector3 value = t.startValue + t.changeValue * (increments + eased);
			VectorOptions options = t.plugOptions;
			if (options.snapping)
				value = new Vector3(Mathf.Round(value.x), Mathf.Round(value.y), Mathf.Round(value.z));
			if (options.axisConstraint != AxisConstraint.None)
			{
				Vector3 current = t.getter();
				if ((options.axisConstraint & AxisConstraint.X) != 0)
					current.x = value.x;
				if ((options.axisConstraint & AxisConstraint.Y) != 0)
					current.y = value.y;
				if ((options.axisConstraint & AxisConstraint.Z) != 0)
					current.z = value.z;
				value = current;
			}
			t.setter(value);
		}
	}

	internal sealed class ColorPlugin : ABSTweenPlugin<Color, Color, ColorOptions>
	{
		public override Color ConvertToStartValue(TweenerCore<Color, Color, ColorOptions> t, Color value) { return value; }
		public override void SetRelativeEndValue(TweenerCore<Color, Color, ColorOptions> t) { t.endValue += t.startValue; }
		public override void SetChangeValue(TweenerCore<Color, Color, ColorOptions> t) { t.changeValue = t.endValue - t.startValue; }

		public override void EvaluateAndApply(TweenerCore<Color, Color, ColorOptions> t, int increments, float eased)
		{
			float amount = increments + eased;
			Color start = t.startValue;
			Color change = t.changeValue;
			if (t.plugOptions.alphaOnly)
			{
				Color current = t.getter();
				current.a = start.a + change.a * amount;
				t.setter(current);
				return;
			}
			t.setter(new Color(start.r + change.r * amount, start.g + change.g * amount, start.b + change.b * amount, start.a + change.a * amount));
		}
	}

	/// <summary>
	/// Rotations are kept as Euler angles. Fast takes the shortest turn per axis; FastBeyond360 turns
	/// through the whole difference; the AxisAdd modes turn by the end value from the start rotation,
	/// about the world or the object's own axes.
	/// </summary>
	internal sealed class QuaternionPlugin : ABSTweenPlugin<Quaternion, Vector3, QuaternionOptions>
	{
		private Quaternion mStartRotation = Quaternion.identity;

		public override Vector3 ConvertToStartValue(TweenerCore<Quaternion, Vector3, QuaternionOptions> t, Quaternion value)
		{
			mStartRotation = value;
			return value.eulerAngles;
		}

		public override void SetRelativeEndValue(TweenerCore<Quaternion, Vector3, QuaternionOptions> t)
		{
			RotateMode mode = t.plugOptions.rotateMode;
			if (mode == RotateMode.Fast || mode == RotateMode.FastBeyond360)
				t.endValue += t.startValue;
		}

		public override void SetChangeValue(TweenerCore<Quaternion, Vector3, QuaternionOptions> t)
		{
			RotateMode mode = t.plugOptions.rotateMode;
			if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd)
			{
				t.changeValue = t.endValue;
				return;
			}

			Vector3 change = t.endValue - t.startValue;
			if (mode == RotateMode.Fast && !t.isRelative)
				change = new Vector3(ShortestTurn(change.x), ShortestTurn(change.y), ShortestTurn(change.z));
			t.changeValue = change;
		}

		private static float ShortestTurn(float angle)
		{
			angle %= 360f;
			if (angle > 180f)
				angle -= 360f;
			else if (angle < -180f)
				angle += 360f;
			return angle;
		}

		public override void EvaluateAndApply(TweenerCore<Quaternion, Vector3, QuaternionOptions> t, int increments, float eased)
		{
			Vector3 turn = t.changeValue * (increments + eased);
			switch (t.plugOptions.rotateMode)
			{
				case RotateMode.LocalAxisAdd:
					t.setter(mStartRotation * Quaternion.Euler(turn));
					break;
				case RotateMode.WorldAxisAdd:
					t.setter(Quaternion.Euler(turn) * mStartRotation);
					break;
				default:
					t.setter(Quaternion.Euler(t.startValue + turn));
					break;
			}
		}
	}

	/// <summary>
	/// A shake: a run of random offsets from the start position, one every 1/vibrato seconds, each
	/// turned away from the last by up to the randomness in degrees and, with fade out, smaller
	/// towards the end; the last point is the start position again.
	/// </summary>
	internal sealed class ShakePlugin : ABSTweenPlugin<Vector3, Vector3, VectorOptions>
	{
		private readonly float mDuration;
		private readonly float mStrength;
		private readonly int mVibrato;
		private readonly float mRandomness;
		private readonly bool mFadeOut;
		private Vector3[] mPoints = new Vector3[0];

		public ShakePlugin(float duration, float strength, int vibrato, float randomness, bool fadeOut)
		{
			mDuration = duration;
			mStrength = strength;
			mVibrato = vibrato;
			mRandomness = randomness;
			mFadeOut = fadeOut;
		}

		public override Vector3 ConvertToStartValue(TweenerCore<Vector3, Vector3, VectorOptions> t, Vector3 value)
		{
			int count = Mathf.Max(2, (int)(mVibrato * mDuration));
			mPoints = new Vector3[count];
			Vector3 direction = RandomDirection();
			for (int i = 0; i < count - 1; i++)
			{
				float scale = mFadeOut ? (count - i) / (float)count : 1f;
				mPoints[i] = direction * (mStrength * scale);
				// The next offset swings back across the start, bent by the randomness.
				Quaternion bend = Quaternion.Euler(Random.Range(-mRandomness, mRandomness), Random.Range(-mRandomness, mRandomness), Random.Range(-mRandomness, mRandomness));
				direction = bend * -direction;
			}
			mPoints[count - 1] = Vector3.zero;
			return value;
		}

		private static Vector3 RandomDirection()
		{
			Vector3 direction = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
			return direction.sqrMagnitude > 1e-6f ? direction.normalized : Vector3.right;
		}

		public override void SetRelativeEndValue(TweenerCore<Vector3, Vector3, VectorOptions> t) { }
		public override void SetChangeValue(TweenerCore<Vector3, Vector3, VectorOptions> t) { t.changeValue = Vector3.zero; }

		public override void EvaluateAndApply(TweenerCore<Vector3, Vector3, VectorOptions> t, int increments, float eased)
		{
			int count = mPoints.Length;
			Vector3 offset = Vector3.zero;
			if (count > 0)
			{
				float along = Mathf.Clamp01(eased) * count;
				int segment = Mathf.Min(count - 1, (int)along);
				float local = along - segment;
				Vector3 from = segment == 0 ? Vector3.zero : mPoints[segment - 1];
				offset = from + (mPoints[segment] - from) * local;
				if (eased >= 1f)
					offset = mPoints[count - 1];
			}
			Vector3 value = t.startValue + offset;
			if (t.plugOptions.snapping)
				value = new Vector3(Mathf.Round(value.x), Mathf.Round(value.y), Mathf.Round(value.z));
			t.setter(value);
		}
	}
}
