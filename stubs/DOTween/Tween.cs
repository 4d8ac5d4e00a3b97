// Stand-in for DOTween's Tween: the timing core shared by tweeners and sequences (delay, loops, ease, play state, callbacks, kill).
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// A tween plays as soon as it is made. Each frame it first waits out its delay, then on its
	/// first step reads its start value and fires OnStart, then moves on by the frame time (scaled,
	/// or unscaled after SetUpdate(true)), fires OnUpdate, and at the end of its last loop fires
	/// OnComplete and is killed (OnKill). A tween whose target object was destroyed is killed
	/// without callbacks.
	/// </summary>
	public abstract class Tween : ABSSequentiable
	{
		public object target;
		internal float duration;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease easeType = Ease.OutQuad;
		internal bool isRelative;
		internal bool isIndependentUpdate = DOTween.defaultTimeScaleIndependent;
		internal bool autoKill = true;

		internal TweenCallback onStart;
		internal TweenCallback onUpdate;
		internal TweenCallback onComplete;
		internal TweenCallback onKill;

		internal bool active = true;
		internal bool isPlaying = true;
		internal bool isComplete;
		internal bool startupDone;
		internal bool playedOnce;
		internal bool isSequenced;
		internal float elapsedDelay;
		internal int completedLoops;
		internal float position;

		internal Tween()
		{
		}

		/// <summary>Delay, then every loop; a single loop when the loops are endless.</summary>
		internal float FullDuration
		{
			get { return delay + duration * Math.Max(1, loops); }
		}

		/// <summary>Reads start values; false when that fails and the tween cannot run.</summary>
		internal abstract bool Startup();

		/// <summary>Puts the animated value where the current loop and position say.</summary>
		internal abstract void Apply(int previousCompletedLoops, float previousPosition);

		internal bool DoStartup()
		{
			if (startupDone)
				return true;
			startupDone = true;
			if (Startup())
				return true;
			DoKill(false);
			return false;
		}

		/// <summary>True when the tween's target was a Unity object that has since been destroyed.</summary>
		internal bool IsTargetGone()
		{
			UnityEngine.Object unityTarget = target as UnityEngine.Object;
			return !ReferenceEquals(unityTarget, null) && unityTarget == null;
		}

		/// <summary>Moves to the given time past the delay, clamped to the end of the last loop.</summary>
		internal void GotoElapsed(float elapsed)
		{
			int previousLoops = completedLoops;
			float previousPosition = position;

			if (elapsed < 0f)
				elapsed = 0f;

			if (loops >= 0 && elapsed >= duration * loops)
			{
				completedLoops = loops;
				position = duration;
				isComplete = true;
			}
			else if (duration <= 0f)
			{
				// An endless tween of no length sits at its end value.
				completedLoops = 0;
				position = 0f;
			}
			else
			{
				completedLoops = (int)(elapsed / duration);
				position = elapsed - completedLoops * duration;
			}

			try
			{
				Apply(previousLoops, previousPosition);
			}
			catch (Exception e)
			{
				Debug.LogWarning("DOTween: a tween's target could not be set and the tween was killed: " + e.Message);
				DoKill(false);
			}
		}

		/// <summary>The loop being played (the last one once complete) and its eased progress.</summary>
		internal float EasedProgress(out int loopIndex)
		{
			loopIndex = isComplete ? Math.Max(0, loops - 1) : completedLoops;
			float t = duration > 0f ? position / duration : 1f;
			if (isComplete)
				t = 1f;
			if (loopType == LoopType.Yoyo && loopIndex % 2 == 1)
				t = 1f - t;
			return EaseManager.Evaluate(easeType, t);
		}

		/// <summary>One frame of play, called by the runner for tweens not held by a sequence.</summary>
		internal void Update(float deltaTime)
		{
			if (!active || !isPlaying || isSequenced)
				return;

			if (IsTargetGone())
			{
				KillSilently();
				return;
			}

			if (elapsedDelay < delay)
			{
				elapsedDelay += deltaTime;
				if (elapsedDelay < delay)
					return;
				deltaTime = elapsedDelay - delay;
				elapsedDelay = delay;
			}

			if (!DoStartup())
				return;

			if (!playedOnce)
			{
				playedOnce = true;
				InvokeCallback(onStart);
				if (!active)
					return;
			}

			GotoElapsed(completedLoops * duration + position + deltaTime);
			if (!active)
				return;
			InvokeCallback(onUpdate);
			if (isComplete && active)
				FinishCompletion();
		}

		/// <summary>Jumps to the end of the last loop (no effect on endless loops) and fires OnComplete.</summary>
		internal void DoComplete()
		{
			if (!active || isComplete || loops < 0 || isSequenced)
				return;
			if (!DoStartup())
				return;
			elapsedDelay = delay;
			GotoElapsed(duration * loops);
			if (!active)
				return;
			InvokeCallback(onUpdate);
			if (active)
				FinishCompletion();
		}

		private void FinishCompletion()
		{
			isPlaying = false;
			InvokeCallback(onComplete);
			if (autoKill && active)
				DoKill(false);
		}

		/// <summary>Stops the tween for good; with complete it first jumps to the end.</summary>
		internal virtual void DoKill(bool complete)
		{
			if (!active)
				return;
			if (complete)
			{
				DoComplete();
				if (!active)
					return;
			}
			active = false;
			isPlaying = false;
			InvokeCallback(onKill);
		}

		/// <summary>Stops the tween without any callback (its target is gone).</summary>
		internal virtual void KillSilently()
		{
			active = false;
			isPlaying = false;
		}

		internal static void InvokeCallback(TweenCallback callback)
		{
			if (callback == null)
				return;
			try
			{
				callback();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	public abstract class Tweener : Tween
	{
		internal Tweener()
		{
		}
	}
}
