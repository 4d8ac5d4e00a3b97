// Stand-in for DOTween's Sequence: a timeline of tweens and callbacks played together as one tween.
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
	/// <summary>
	/// Tweens put in a sequence leave the runner and are moved by the sequence's time; a callback
	/// fires when that time passes its position. Sequences run linearly; their loops restart the
	/// timeline.
	/// </summary>
	public sealed class Sequence : Tween
	{
		private readonly List<ABSSequentiable> mItems = new List<ABSSequentiable>();
		private readonly HashSet<Tween> mCompletedChildren = new HashSet<Tween>();
		private float mLastInsertPosition;
		private bool mLoopStarted;

		internal Sequence()
		{
			easeType = Ease.Linear;
			TweenManager.AddActiveTween(this);
		}

		internal void InsertTween(float atPosition, Tween child)
		{
			if (child == null || !child.active || child.isSequenced || child == this)
				return;
			child.isSequenced = true;
			child.isPlaying = true;
			child.sequencedPosition = atPosition;
			mItems.Add(child);
			mLastInsertPosition = atPosition;
			if (atPosition + child.FullDuration > duration)
				duration = atPosition + child.FullDuration;
		}

		internal void AppendTween(Tween child)
		{
			InsertTween(duration, child);
		}

		internal void JoinTween(Tween child)
		{
			InsertTween(mLastInsertPosition, child);
		}

		internal void AppendIntervalTime(float interval)
		{
			duration += interval;
		}

		internal void InsertCallbackAt(float atPosition, TweenCallback callback)
		{
			mItems.Add(new SequenceCallback(atPosition, callback));
			if (atPosition > duration)
				duration = atPosition;
		}

		internal override bool Startup()
		{
			return true;
		}

		internal override void Apply(int previousCompletedLoops, float previousPosition)
		{
			int targetLoops = isComplete ? loops : completedLoops;
			float from = previousPosition;
			for (int loop = previousCompletedLoops; loop < targetLoops; loop++)
			{
				// Finish the loop that was playing, then rewind for the next.
				Advance(from, duration);
				if (!active)
					return;
				if (loop + 1 < targetLoops || !isComplete)
					Rewind();
				from = 0f;
			}
			if (!isComplete)
				Advance(from, position);
		}

		/// <summary>Plays the timeline from one time to a later one within a loop.</summary>
		private void Advance(float from, float to)
		{
			bool inclusiveStart = !mLoopStarted;
			mLoopStarted = true;
			foreach (ABSSequentiable item in mItems.ToArray())
			{
				if (!active)
					return;

				SequenceCallback callback = item as SequenceCallback;
				if (callback != null)
				{
					float at = callback.sequencedPosition;
					if ((at > from || (inclusiveStart && at >= from)) && at <= to)
						InvokeCallback(callback.callback);
					continue;
				}

				Tween child = item as Tween;
				if (child == null || !child.active || mCompletedChildren.Contains(child))
					continue;
				float local = to - child.sequencedPosition;
				if (local < 0f)
					continue;
				PlayChild(child, local);
			}
		}

		private void PlayChild(Tween child, float localTime)
		{
			if (child.IsTargetGone())
			{
				child.KillSilently();
				return;
			}
			float elapsed = localTime - child.delay;
			if (elapsed < 0f)
				return;
			if (!child.DoStartup())
				return;
			if (!child.playedOnce)
			{
				child.playedOnce = true;
				InvokeCallback(child.onStart);
			}
			int childLoops = System.Math.Max(1, child.loops);
			child.GotoElapsed(System.Math.Min(elapsed, child.duration * childLoops));
			if (elapsed >= child.duration * childLoops)
				child.isComplete = true;
			InvokeCallback(child.onUpdate);
			if (child.isComplete)
			{
				mCompletedChildren.Add(child);
				InvokeCallback(child.onComplete);
			}
		}

		/// <summary>Puts every started child back at its start for the next loop.</summary>
		private void Rewind()
		{
			mCompletedChildren.Clear();
			mLoopStarted = false;
			for (int i = mItems.Count - 1; i >= 0; i--)
			{
				Tween child = mItems[i] as Tween;
				if (child == null || !child.active || !child.startupDone)
					continue;
				child.isComplete = false;
				child.GotoElapsed(0f);
				child.isComplete = false;
			}
		}

		internal override void DoKill(bool complete)
		{
			bool wasActive = active;
			base.DoKill(complete);
			if (wasActive && !active)
				KillChildren();
		}

		internal override void KillSilently()
		{
			base.KillSilently();
			KillChildren();
		}

		private void KillChildren()
		{
			foreach (ABSSequentiable item in mItems)
			{
				Tween child = item as Tween;
				if (child != null)
					child.KillSilently();
			}
		}
	}
}
