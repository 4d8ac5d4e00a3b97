// Stand-in for BugSplat's Report: what a crash report would carry (exception text, attached files, the user's email and notes).
using System;
using System.Collections.Generic;

namespace BugSplat
{
	public class Report
	{
		[Serializable]
		public class FileData
		{
			public string name;
			public byte[] data;
		}

		public string version;
		public string condition;
		public string stackTrace;
		public string userEmail;
		public string description;
		public List<FileData> files = new List<FileData>();
	}
}
