// Stand-in for Rewired's ControllerPollingInfo: the result of polling a controller for its first pressed element.
using UnityEngine;

namespace Rewired
{
	/// <summary>
	/// Copies the controller's type, id and element name when made; a keyboard's keyboardKey is its
	/// element id, cast.
	/// </summary>
	public struct ControllerPollingInfo
	{
		internal ControllerPollingInfo(Controller controller, int elementIdentifierId, ControllerElementType elementType, Pole axisPole)
		{
			success = true;
			this.controller = controller;
			controllerType = controller.type;
			controllerId = controller.id;
			this.elementIdentifierId = elementIdentifierId;
			elementIdentifierName = controller.GetElementName(elementIdentifierId);
			this.elementType = elementType;
			this.axisPole = axisPole;
			keyboardKey = controller.type == ControllerType.Keyboard ? (KeyCode)elementIdentifierId : default(KeyCode);
		}

		public bool success { get; }
		public Controller controller { get; }
		public ControllerType controllerType { get; }
		public int controllerId { get; }
		public int elementIdentifierId { get; }
		public string elementIdentifierName { get; }
		public ControllerElementType elementType { get; }
		public Pole axisPole { get; }
		public KeyCode keyboardKey { get; }
	}
}
