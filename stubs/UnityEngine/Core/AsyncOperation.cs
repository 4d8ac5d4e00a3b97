// Stand-in for UnityEngine.AsyncOperation: a scene load/unload or asset unload that completes on a later frame.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		bool mIsDone;
		float mProgress;
		Action<AsyncOperation> mCompleted;

		public bool isDone { get { return mIsDone; } }

		public float progress { get { return mProgress; } internal set { mProgress = value; } }

		/// <summary>While false, a scene load stops at progress 0.9 and is not activated.</summary>
		public bool allowSceneActivation { get; set; } = true;

		public int priority { get; set; }

		/// <summary>Called when the operation completes; at once if it already has.</summary>
		public event Action<AsyncOperation> completed
		{
			add
			{
				if (mIsDone)
					value?.Invoke(this);
				else
					mCompleted += value;
			}
			remove { mCompleted -= value; }
		}

		internal void Complete()
		{
			mIsDone = true;
			mProgress = 1f;
			var callback = mCompleted;
			mCompleted = null;
			if (callback == null)
				return;
			try
			{
				callback(this);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
