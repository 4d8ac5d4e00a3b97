// Stand-in for DOTween's DOTween class: makes tweens of any value through a getter and setter, and finds or kills running tweens by their target.
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		/// <summary>The settings' default for new tweens: true makes them move with unscaled time, as SetUpdate(true) does.</summary>
		public static bool defaultTimeScaleIndependent;

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, new FloatPlugin());
		}

		public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration, new IntPlugin());
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, new Vector2Plugin());
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, new Vector3Plugin());
		}

		public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, new ColorPlugin());
		}

		/// <summary>An empty sequence, already playing; fill it with Append, Insert, InsertCallback...</summary>
		public static Sequence Sequence()
		{
			return new Sequence();
		}

		/// <summary>Kills every running tween of the target (jumping each to its end first when complete); returns how many.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			if (targetOrId == null)
				return 0;
			return TweenManager.Kill(targetOrId, complete);
		}

		/// <summary>True while a tween of the target is alive (and, if asked, not paused).</summary>
		public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
		{
			if (targetOrId == null)
				return false;
			return TweenManager.IsTweening(targetOrId, alsoCheckIfIsPlaying);
		}
	}
}
