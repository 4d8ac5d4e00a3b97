// Stand-in for DOTween's TweenExtensions: control of one tween (complete, kill, play, pause, is playing).
namespace DG.Tweening
{
	public static class TweenExtensions
	{
		/// <summary>Jumps to the end at once, firing OnComplete in this call; no effect on endless loops.</summary>
		public static void Complete(this Tween t)
		{
			if (t == null)
				return;
			t.DoComplete();
		}

		/// <summary>Stops the tween for good; with complete it first jumps to the end (OnComplete fires).</summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || t.isSequenced)
				return;
			t.DoKill(complete);
		}

		/// <summary>True while alive, not paused and not complete.</summary>
		public static bool IsPlaying(this Tween t)
		{
			return t != null && t.active && t.isPlaying;
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.active && !t.isComplete && !t.isSequenced)
				t.isPlaying = true;
			return t;
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null && t.active && !t.isSequenced)
				t.isPlaying = false;
			return t;
		}
	}
}
