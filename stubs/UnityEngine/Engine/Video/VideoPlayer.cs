// Stand-in for UnityEngine.Video's VideoPlayer: plays nothing; Play prepares and finishes at once.
namespace UnityEngine.Video
{
	public sealed class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);

		[SerializeField] private string m_Url = "";
		[SerializeField] private bool m_PlayOnAwake = true;
		[SerializeField] private bool m_Looping;
		bool mPrepared;

		public event EventHandler prepareCompleted;
		public event EventHandler started;
		public event EventHandler loopPointReached;

		public string url { get { return m_Url; } set { m_Url = value; mPrepared = false; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public bool isPrepared { get { return mPrepared; } }

		/// <summary>Nothing ever plays: the video is over as soon as it starts.</summary>
		public bool isPlaying { get { return false; } }
		public bool isPaused { get { return false; } }
		public double time { get { return 0.0; } set { } }
		public double length { get { return 0.0; } }

		public void Prepare()
		{
			if (mPrepared) return;
			mPrepared = true;
			if (prepareCompleted != null) prepareCompleted(this);
		}

		/// <summary>Prepares, starts and reaches the end at once.</summary>
		public void Play()
		{
			Prepare();
			if (started != null) started(this);
			if (loopPointReached != null) loopPointReached(this);
		}

		public void Pause() { }
		public void Stop() { }
	}
}
