// Stand-in for UnityEngine's Cursor: the cursor's visibility and lock mode are kept; there is no pointer.
namespace UnityEngine
{
	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
	}
}
