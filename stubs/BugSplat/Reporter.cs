// Stand-in for BugSplat's crash Reporter behaviour: turns a reported exception into a Report for the game's callback; Send sends nothing (no crash service here) and marks the BugSplatApiClient done with a failure note.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BugSplat
{
	public class Reporter : MonoBehaviour
	{
		private static readonly List<Reporter> sReporters = new List<Reporter>();

		/// <summary>
		/// The game version, put on every report.
		/// </summary>
		public string version;

		private GameObject mOwner;
		private Action<Report> mOnCrash;

		/// <summary>
		/// Starts listening: each exception passed to ReportException becomes a Report for onCrash. The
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
		/// Where Unity's log hook would hand an unhandled exception to every initialized reporter: each
		/// builds a Report (version, exception text, stack trace, no files yet) for its callback. The host
		/// calls it, as the UnityEngine stand-in has no log callback.
		/// </summary>
		public static void ReportException(Exception exception)
		{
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
					report.condition = exception.GetType().FullName + ": " + exception.Message;
					report.stackTrace = exception.StackTrace ?? string.Empty;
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
