// Stand-in for UnityEngine.MonoBehaviour: the scripted component; receives Unity messages by name and owns coroutines.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken;
		internal bool mStarted;
		internal bool mStartQueued;
		internal bool mEnabledCalled;
		internal bool mRegistered;
		internal bool mHasCoroutines;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine 'routine' couldn't be started because it is null.");
				return null;
			}
			if (mDestroyed || mGameObject == null || mGameObject.mScene == null || !mGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return CoroutineRunner.Start(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.mOwner == this)
				CoroutineRunner.Stop(routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine != null)
				CoroutineRunner.StopRoutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			CoroutineRunner.StopAll(this);
		}

	}
}
