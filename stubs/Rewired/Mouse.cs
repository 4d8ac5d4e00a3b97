// Stand-in for Rewired's Mouse: three axes (0-2) and five buttons (3-7) plus a screen position, all set by the host.
using UnityEngine;

namespace Rewired
{
	public sealed class Mouse : ControllerWithAxes
	{
		private static readonly string[] kElementNames = new string[]
		{
			"Mouse Horizontal", "Mouse Vertical", "Mouse Wheel",
			"Left Mouse Button", "Right Mouse Button", "Mouse Button 3", "Mouse Button 4", "Mouse Button 5"
		};

		private const int kAxisCount = 3;

		private Vector2 mScreenPosition;

		internal Mouse()
			: base(ControllerType.Mouse, 0, "Mouse", "Mouse", "Mouse")
		{
		}

		/// <summary>
		/// The pointer position in screen pixels. Setting it (host and tests) to a new value counts as mouse activity.
		/// </summary>
		public Vector2 screenPosition
		{
			get { return mScreenPosition; }
			set
			{
				if (mScreenPosition != value)
				{
					mScreenPosition = value;
					MarkActive();
					ReInput.Changed();
				}
			}
		}

		internal override ControllerElementType? GetElementType(int elementIdentifierId)
		{
			if (elementIdentifierId < 0 || elementIdentifierId >= kElementNames.Length)
			{
				return null;
			}
			return elementIdentifierId < kAxisCount ? ControllerElementType.Axis : ControllerElementType.Button;
		}

		internal override string GetElementName(int elementIdentifierId)
		{
			return GetElementType(elementIdentifierId) != null ? kElementNames[elementIdentifierId] : "Element " + elementIdentifierId;
		}
	}
}
