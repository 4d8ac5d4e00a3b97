// Stand-in for UnityEngine.Coroutine and the coroutine scheduler: steps IEnumerators once per frame after Update, honouring the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoutine;
		internal bool mDone;
		internal CoroutineRunner.Wait mWait;
		internal int mWaitFrame;
		internal float mWaitUntil;
		internal object mWaitObject;
		internal List<Coroutine> mWaiters;

		internal Coroutine()
		{
		}
	}

	internal static class CoroutineRunner
	{
		internal enum Wait
		{
			NextFrame,
			Seconds,
			Custom,
			Async,
			Child,
			EndOfFrame,
			FixedUpdate,
		}

		static readonly List<Coroutine> sRunning = new List<Coroutine>();
		static int sFixedSteps;
		static bool sInEndOfFrame;

		internal static void Clear()
		{
			foreach (var coroutine in sRunning)
				coroutine.mDone = true;
			sRunning.Clear();
			sFixedSteps = 0;
		}

		/// <summary>Starts a coroutine and runs it up to its first yield.</summary>
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var coroutine = new Coroutine { mOwner = owner, mRoutine = routine };
			owner.mHasCoroutines = true;
			sRunning.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		internal static void Stop(Coroutine coroutine)
		{
			coroutine.mDone = true;
		}

		internal static void StopRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (var coroutine in sRunning)
			{
				if (coroutine.mOwner == owner && coroutine.mRoutine == routine)
					coroutine.mDone = true;
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			if (!owner.mHasCoroutines)
				return;
			foreach (var coroutine in sRunning)
			{
				if (ReferenceEquals(coroutine.mOwner, owner))
					coroutine.mDone = true;
			}
		}

		/// <summary>The step after Update: resumes every coroutine whose wait is over.</summary>
		internal static void Step()
		{
			int count = sRunning.Count;
			for (int i = 0; i < count; ++i)
			{
				var coroutine = sRunning[i];
				if (!coroutine.mDone && IsReady(coroutine))
					Advance(coroutine);
			}
			sRunning.RemoveAll(c => c.mDone);
		}

		internal static void StepFixed()
		{
			++sFixedSteps;
			int count = sRunning.Count;
			for (int i = 0; i < count; ++i)
			{
				var coroutine = sRunning[i];
				if (!coroutine.mDone && coroutine.mWait == Wait.FixedUpdate && sFixedSteps >= coroutine.mWaitFrame)
					Advance(coroutine);
			}
		}

		internal static void StepEndOfFrame()
		{
			sInEndOfFrame = true;
			try
			{
				int count = sRunning.Count;
				for (int i = 0; i < count; ++i)
				{
					var coroutine = sRunning[i];
					if (!coroutine.mDone && coroutine.mWait == Wait.EndOfFrame && Time.frameCount >= coroutine.mWaitFrame)
						Advance(coroutine);
				}
			}
			finally
			{
				sInEndOfFrame = false;
			}
		}

		static bool IsReady(Coroutine coroutine)
		{
			if (Time.frameCount <= coroutine.mWaitFrame)
				return false;
			switch (coroutine.mWait)
			{
				case Wait.NextFrame:
					return true;
				case Wait.Seconds:
					return Time.time >= coroutine.mWaitUntil;
				case Wait.Custom:
					return !((CustomYieldInstruction)coroutine.mWaitObject).keepWaiting;
				case Wait.Async:
					return ((AsyncOperation)coroutine.mWaitObject).isDone;
				default:
					return false;
			}
		}

		static void Advance(Coroutine coroutine)
		{
			if (coroutine.mDone)
				return;
			bool more;
			try
			{
				more = coroutine.mRoutine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e, coroutine.mOwner);
				Finish(coroutine);
				return;
			}
			if (coroutine.mDone)
				return;
			if (!more)
			{
				Finish(coroutine);
				return;
			}
			SetWait(coroutine, coroutine.mRoutine.Current);
		}

		static void Finish(Coroutine coroutine)
		{
			coroutine.mDone = true;
			var waiters = coroutine.mWaiters;
			coroutine.mWaiters = null;
			if (waiters == null)
				return;
			foreach (var waiter in waiters)
			{
				if (!waiter.mDone && waiter.mWait == Wait.Child && waiter.mWaitObject == coroutine)
					Advance(waiter);
			}
		}

		static void SetWait(Coroutine coroutine, object yielded)
		{
			coroutine.mWaitFrame = Time.frameCount;
			coroutine.mWaitObject = yielded;
			coroutine.mWait = Wait.NextFrame;
			switch (yielded)
			{
				case null:
					break;
				case WaitForSeconds seconds:
					coroutine.mWait = Wait.Seconds;
					coroutine.mWaitUntil = Time.time + seconds.mSeconds;
					break;
				case WaitForEndOfFrame _:
					coroutine.mWait = Wait.EndOfFrame;
					coroutine.mWaitFrame = Time.frameCount + (sInEndOfFrame ? 1 : 0);
					break;
				case WaitForFixedUpdate _:
					coroutine.mWait = Wait.FixedUpdate;
					coroutine.mWaitFrame = sFixedSteps + 1;
					break;
				case AsyncOperation _:
					coroutine.mWait = Wait.Async;
					break;
				case Coroutine child:
					WaitForChild(coroutine, child);
					break;
				case CustomYieldInstruction custom:
					if (custom.keepWaiting)
						coroutine.mWait = Wait.Custom;
					break;
				case IEnumerator nested:
					WaitForChild(coroutine, Start(coroutine.mOwner, nested));
					break;
			}
		}

		static void WaitForChild(Coroutine coroutine, Coroutine child)
		{
			coroutine.mWaitObject = child;
			if (child.mDone)
				return;
			coroutine.mWait = Wait.Child;
			(child.mWaiters ??= new List<Coroutine>()).Add(coroutine);
		}
	}
}
