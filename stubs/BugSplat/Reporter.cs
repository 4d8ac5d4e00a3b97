// Stand-in for BugSplat's crash Reporter behaviour: turns each logged exception (Application.logMessageReceived) into a Report for the game's callback; Send sends nothing (no crash service here) and marks the BugSplatApiClient done with a failure note.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BugSplat
{
	public class Reporter : MonoBehaviour
	{
		private static readonly List<Reporter> sReporters = new List<Reporter>();
		private static bool sListening;

		/// <summary>
		/// The game version, put on every report.
		/// </summary>
		public string version;

		private GameObject mOwner;
		private Action<Report> mOnCrash;

		/// <summary>
		/// Starts listening: each exception logged from now on becomes a Report for onCrash. The
		/// owner's BugSplatApiClient, if it has one, is the one Send completes.
		/// </summary>
		public void Initialize(GameObject owner, Action<Report> onCrash)
		{
			mOwner = owner;
			mOnCrash = onCrash;
			if (!sReporters.Contains(this))
			{
				sReporters.Add(this);
			}
			if (!sListening)
			{
				sListening = true;
				Application.logMessageReceived += OnLogMessage;
			}
		}

		/// <summary>
		/// Sends nothing: no crash service is reachable here. The owner's BugSplatApiClient is marked complete
		/// with a note saying so.
		/// </summary>
		public void Send(Report report)
		{
			string note = "Crash report not sent: no crash service is reachable here.";
			Debug.Log(note);

			GameObject owner = mOwner != null ? mOwner : gameObject;
			BugSplatApiClient client = owner.GetComponent<BugSplatApiClient>();
			if (client != null)
			{
				client.Finish(false, note);
			}
		}

		/// <summary>
		/// Unity's log hook: each logged exception becomes a Report (version, exception text, stack trace,
		/// no files yet) for the callback of every initialized reporter.
		/// </summary>
		private static void OnLogMessage(string condition, string stackTrace, LogType type)
		{
			if (type != LogType.Exception)
			{
				return;
			}
			foreach (Reporter reporter in sReporters.ToArray())
			{
				if (reporter == null)
				{
					sReporters.Remove(reporter);
					continue;
				}
				if (reporter.mOnCrash != null)
				{
					Report report = new Report();
					report.version = reporter.version;
					report.condition = condition;
					report.stackTrace = stackTrace;
					reporter.mOnCrash(report);
				}
			}
		}

		private void OnDestroy()
		{
			sReporters.Remove(this);
		}
	}
}
