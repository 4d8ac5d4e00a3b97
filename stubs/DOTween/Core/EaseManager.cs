// Stand-in helper for DOTween's easing: the standard easing curves, mapping 0..1 time to eased progress.
using System;

namespace DG.Tweening.Core
{
	internal static class EaseManager
	{
		/// <summary>
		/// Back and Elastic use this fixed overshoot and a fixed period of 0.3 (0.45 for
		/// InOutElastic) in this stub, unlike DOTween, where SetEase can give each tween its own
		/// overshoot, or its own amplitude and period.
		/// </summary>
		private const float kOvershoot = 1.70158f;
		private const float kPiOver2 = (float)(Math.PI / 2.0);
		private const float kTwoPi = (float)(Math.PI * 2.0);

		/// <summary>Eased progress at normalized time t (0..1); Back and Elastic overshoot 0..1.</summary>
		public static float Evaluate(Ease ease, float t)
		{
			if (t <= 0f)
				return 0f;
			if (t >= 1f)
				return 1f;

			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InSine:
					return 1f - (float)Math.Cos(t * kPiOver2);
				case Ease.OutSine:
					return (float)Math.Sin(t * kPiOver2);
				case Ease.InOutSine:
					return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
				case Ease.InQuad:
					return t * t;
				// Unset is fixed to OutQuad in this stub, while DOTween takes its default ease
				// from DOTween.defaultEaseType, which can be changed.
				case Ease.Unset:
				case Ease.OutQuad:
					return -t * (t - 2f);
				case Ease.InOutQuad:
					if (t < 0.5f)
						return 2f * t * t;
					return -0.5f * ((2f * t - 1f) * (2f * t - 3f) - 1f);
				case Ease.InCubic:
					return t * t * t;
				case Ease.OutCubic:
					{
						float u = t - 1f;
						return u * u * u + 1f;
					}
				case Ease.InOutCubic:
					{
						float u = t * 2f;
						if (u < 1f)
							return 0.5f * u * u * u;
						u -= 2f;
						return 0.5f * (u * u * u + 2f);
					}
				case Ease.InQuart:
					return t * t * t * t;
				case Ease.OutQuart:
					{
						float u = t - 1f;
						return -(u * u * u * u - 1f);
					}
				case Ease.InOutQuart:
					{
						float u = t * 2f;
						if (u < 1f)
							return 0.5f * u * u * u * u;
						u -= 2f;
						return -0.5f * (u * u * u * u - 2f);
					}
				case Ease.InQuint:
					return t * t * t * t * t;
				case Ease.OutQuint:
					{
						float u = t - 1f;
						return u * u * u * u * u + 1f;
					}
				case Ease.InOutQuint:
					{
						float u = t * 2f;
						if (u < 1f)
							return 0.5f * u * u * u * u * u;
						u -= 2f;
						return 0.5f * (u * u * u * u * u + 2f);
					}
				case Ease.InExpo:
					return (float)Math.Pow(2.0, 10.0 * (t - 1.0));
				case Ease.OutExpo:
					return 1f - (float)Math.Pow(2.0, -10.0 * t);
				case Ease.InOutExpo:
					{
						float u = t * 2f;
						if (u < 1f)
							return 0.5f * (float)Math.Pow(2.0, 10.0 * (u - 1.0));
						return 0.5f * (2f - (float)Math.Pow(2.0, -10.0 * (u - 1.0)));
					}
				case Ease.InCirc:
					return -((float)Math.Sqrt(1f - t * t) - 1f);
				case Ease.OutCirc:
					{
						float u = t - 1f;
						return (float)Math.Sqrt(1f - u * u);
					}
				case Ease.InOutCirc:
					{
						float u = t * 2f;
						if (u < 1f)
							return -0.5f * ((float)Math.Sqrt(1f - u * u) - 1f);
						u -= 2f;
						return 0.5f * ((float)Math.Sqrt(1f - u * u) + 1f);
					}
				case Ease.InElastic:
					{
						const float period = 0.3f;
						float s = period / 4f;
						float u = t - 1f;
						return -((float)Math.Pow(2.0, 10.0 * u) * (float)Math.Sin((u - s) * kTwoPi / period));
					}
				case Ease.OutElastic:
					{
						const float period = 0.3f;
						float s = period / 4f;
						return (float)Math.Pow(2.0, -10.0 * t) * (float)Math.Sin((t - s) * kTwoPi / period) + 1f;
					}
				case Ease.InOutElastic:
					{
						const float period = 0.45f;
						float s = period / 4f;
						float u = t * 2f - 1f;
						if (u < 0f)
							return -0.5f * (float)Math.Pow(2.0, 10.0 * u) * (float)Math.Sin((u - s) * kTwoPi / period);
						return (float)Math.Pow(2.0, -10.0 * u) * (float)Math.Sin((u - s) * kTwoPi / period) * 0.5f + 1f;
					}
				case Ease.InBack:
					return t * t * ((kOvershoot + 1f) * t - kOvershoot);
				case Ease.OutBack:
					{
						float u = t - 1f;
						return u * u * ((kOvershoot + 1f) * u + kOvershoot) + 1f;
					}
				case Ease.InOutBack:
					{
						float s = kOvershoot * 1.525f;
						float u = t * 2f;
						if (u < 1f)
							return 0.5f * (u * u * ((s + 1f) * u - s));
						u -= 2f;
						return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
					}
				case Ease.InBounce:
					return 1f - OutBounce(1f - t);
				case Ease.OutBounce:
					return OutBounce(t);
				case Ease.InOutBounce:
					if (t < 0.5f)
						return (1f - OutBounce(1f - t * 2f)) * 0.5f;
					return OutBounce(t * 2f - 1f) * 0.5f + 0.5f;
				default:
					return t;
			}
		}

		private static float OutBounce(float t)
		{
			if (t < 1f / 2.75f)
				return 7.5625f * t * t;
			if (t < 2f / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
