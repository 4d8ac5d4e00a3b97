// Stand-in for Rewired.Data.Mapping's HardwareJoystickMap asset: the name of one joystick type and its Guid (kept as text).
using System;
using UnityEngine;

namespace Rewired.Data.Mapping
{
	public class HardwareJoystickMap : ScriptableObject
	{
		[SerializeField] private string m_controllerName;

		/// <summary>
		/// The joystick type Guid in any form Guid.Parse reads; empty or unreadable text is Guid.Empty.
		/// </summary>
		[SerializeField] private string m_guid;

		public string ControllerName { get { return m_controllerName; } }

		public Guid Guid
		{
			get
			{
				Guid guid;
				return Guid.TryParse(m_guid, out guid) ? guid : Guid.Empty;
			}
		}
	}
}
