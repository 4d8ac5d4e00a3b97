namespace Landetor
{
	/// <summary>
	/// Makes new unique ids: modifier ids, save guids and backup folder names. Each call gives a
	/// fresh id as 32 lower-case hex digits, with no dashes, so it can also serve as a file name.
	/// </summary>
	public static class GUID
	{
		public static string get()
		{
			return System.Guid.NewGuid().ToString("N");
		}

		public static string Get()
		{
			return get();
		}
	}
}
