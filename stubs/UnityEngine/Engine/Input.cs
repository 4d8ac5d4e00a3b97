// Stand-in for UnityEngine's Input: no keyboard or mouse is attached, so no key is ever held and the mouse stays at the origin.
namespace UnityEngine
{
	public static class Input
	{
		public static bool anyKey { get { return false; } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }

		public static bool GetKey(KeyCode key) { return false; }
	}
}
