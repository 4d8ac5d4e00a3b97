// Stand-in for Rewired's ActionIdPropertyAttribute: marks an int field as an action id from a constants class (inspector only).
using System;
using UnityEngine;

namespace Rewired
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class ActionIdPropertyAttribute : PropertyAttribute
	{
		public ActionIdPropertyAttribute(Type type)
		{
			this.type = type;
		}

		public Type type { get; }
	}
}
