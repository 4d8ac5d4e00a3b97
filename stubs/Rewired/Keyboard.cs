// Stand-in for Rewired's Keyboard: every key is a button element whose id is its UnityEngine.KeyCode value; keys are set by the host.
using System;
using UnityEngine;

namespace Rewired
{
	public sealed class Keyboard : Controller
	{
		internal Keyboard()
			: base(ControllerType.Keyboard, 0, "Keyboard", "Keyboard", "Keyboard")
		{
		}

		internal override ControllerElementType? GetElementType(int elementIdentifierId)
		{
			return elementIdentifierId > 0 ? ControllerElementType.Button : (ControllerElementType?)null;
		}

		internal override string GetElementName(int elementIdentifierId)
		{
			return Enum.IsDefined(typeof(KeyCode), elementIdentifierId) ? ((KeyCode)elementIdentifierId).ToString() : "Key " + elementIdentifierId;
		}
	}
}
