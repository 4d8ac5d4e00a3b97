// Stand-in for Rewired's ControllerStatusChangedEventArgs, passed to ReInput.ControllerConnectedEvent/ControllerDisconnectedEvent.
using System;

namespace Rewired
{
	/// <summary>
	/// Copies the controller's id and type when made.
	/// </summary>
	public class ControllerStatusChangedEventArgs : EventArgs
	{
		internal ControllerStatusChangedEventArgs(Controller controller)
		{
			this.controller = controller;
			controllerId = controller.id;
			controllerType = controller.type;
		}

		public int controllerId { get; }
		public ControllerType controllerType { get; }
		public Controller controller { get; }
	}
}
