// Stand-in for Rewired.Data's ControllerDataFiles asset: the list of hardware joystick maps, looked up by joystick type Guid.
using System;
using System.Collections.Generic;
using Rewired.Data.Mapping;
using UnityEngine;

namespace Rewired.Data
{
	public class ControllerDataFiles : ScriptableObject
	{
		[SerializeField] private List<HardwareJoystickMap> m_joystickMaps = new List<HardwareJoystickMap>();

		/// <summary>
		/// The first map whose Guid matches, or null when none does.
		/// </summary>
		public HardwareJoystickMap GetHardwareJoystickMap(Guid joystickGuid)
		{
			if (m_joystickMaps == null)
			{
				return null;
			}

			foreach (HardwareJoystickMap map in m_joystickMaps)
			{
				if (map != null && map.Guid == joystickGuid)
				{
					return map;
				}
			}
			return null;
		}
	}
}
