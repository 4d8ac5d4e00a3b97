// Stand-in for DOTween's TweenSettingsExtensions: chained settings (ease, loops, delay, update mode, relative, callbacks) and the Sequence builders.
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t == null || !t.active)
				return t;
			t.easeType = ease == Ease.Unset ? Ease.OutQuad : ease;
			return t;
		}

		/// <summary>-1 loops forever; has no effect once the tween has started or joined a sequence.</summary>
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			if (t == null || !t.active || t.startupDone || t.isSequenced)
				return t;
			t.loops = loops < -1 ? -1 : (loops == 0 ? 1 : loops);
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t == null || !t.active || t.startupDone || t.isSequenced)
				return t;
			t.loops = loops < -1 ? -1 : (loops == 0 ? 1 : loops);
			t.loopType = loopType;
			return t;
		}

		/// <summary>Waits this long before starting; has no effect once the tween has started.</summary>
		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t == null || !t.active || t.startupDone || t.isSequenced)
				return t;
			t.delay = delay < 0f ? 0f : delay;
			return t;
		}

		/// <summary>The object DOTween.Kill(target) finds the tween by.</summary>
		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			if (t == null || !t.active)
				return t;
			t.target = target;
			return t;
		}

		/// <summary>With true the tween moves with unscaled time, so it runs while the game is paused.</summary>
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			if (t == null || !t.active)
				return t;
			t.isIndependentUpdate = isIndependentUpdate;
			return t;
		}

		/// <summary>The end value is taken as an offset from the start value.</summary>
		public static T SetRelative<T>(this T t) where T : Tween
		{
			if (t == null || !t.active || t.startupDone)
				return t;
			t.isRelative = true;
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
				t.onStart = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
				t.onUpdate = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
				t.onComplete = action;
			return t;
		}

		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
				t.onKill = action;
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			if (s != null && s.active && !s.startupDone)
				s.AppendTween(t);
			return s;
		}

		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			if (s != null && s.active && !s.startupDone)
				s.InsertTween(atPosition, t);
			return s;
		}

		/// <summary>The callback fires when the sequence's time reaches the position.</summary>
		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
		{
			if (s != null && s.active && !s.startupDone && callback != null)
				s.InsertCallbackAt(atPosition, callback);
			return s;
		}
	}
}
