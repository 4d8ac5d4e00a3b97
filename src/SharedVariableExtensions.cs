using System;
using BehaviorDesigner.Runtime;

namespace Landetor
{
	public static class SharedVariableExtensions
	{
		/// <summary>
		/// The type of the value a shared variable holds: the T of the SharedVariable&lt;T&gt; it
		/// derives from (long for SharedLong). Found from the class, so it is known even while the
		/// value is null. Falls back to the current value's type, then to object.
		/// </summary>
		public static Type VariableType(this SharedVariable sharedVariable)
		{
			for (Type type = sharedVariable.GetType(); type != null; type = type.BaseType)
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(SharedVariable<>))
				{
					return type.GetGenericArguments()[0];
				}
			}

			object value = sharedVariable.GetValue();
			return value != null ? value.GetType() : typeof(object);
		}
	}
}
