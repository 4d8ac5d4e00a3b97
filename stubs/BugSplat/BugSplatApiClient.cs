// Stand-in for BugSplat's upload client behaviour: uploads nothing; Reporter.Send marks it complete with a failure note.
using UnityEngine;

namespace BugSplat
{
	public class BugSplatApiClient : MonoBehaviour
	{
		/// <summary>
		/// True once the (never made) upload has finished.
		/// </summary>
		public bool Complete { get; private set; }

		public bool Succeeded { get; private set; }

		/// <summary>
		/// Why the upload did not happen.
		/// </summary>
		public string Message { get; private set; }

		internal void Finish(bool succeeded, string message)
		{
			Succeeded = succeeded;
			Message = message;
			Complete = true;
		}
	}
}
