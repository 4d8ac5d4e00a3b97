// Stand-in for Rewired.Dev's ActionIdFieldInfoAttribute: names the category and friendly name of an action id constant.
using System;

namespace Rewired.Dev
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class ActionIdFieldInfoAttribute : Attribute
	{
		public string categoryName;
		public string friendlyName;
	}
}
