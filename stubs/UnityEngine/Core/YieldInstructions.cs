// Stand-in for Unity's coroutine yield instructions: WaitForSeconds (game time), WaitForSecondsRealtime (unscaled), end of frame, fixed update, WaitUntil/WaitWhile.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;

		public WaitForSeconds(float seconds)
		{
			mSeconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>A yield that keeps the coroutine waiting while keepWaiting is true.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float mWaitUntil = -1f;

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public float waitTime { get; set; }

		public override bool keepWaiting
		{
			get
			{
				if (mWaitUntil < 0f)
					mWaitUntil = Time.realtimeSinceStartup + waitTime;
				bool waiting = Time.realtimeSinceStartup < mWaitUntil;
				if (!waiting)
					Reset();
				return waiting;
			}
		}

		public override void Reset() { mWaitUntil = -1f; }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> mPredicate;

		public WaitUntil(Func<bool> predicate) { mPredicate = predicate; }

		public override bool keepWaiting { get { return !mPredicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> mPredicate;

		public WaitWhile(Func<bool> predicate) { mPredicate = predicate; }

		public override bool keepWaiting { get { return mPredicate(); } }
	}
}
