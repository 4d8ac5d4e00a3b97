using System;
using BehaviorDesigner.Runtime;

namespace Landetor
{
	/// <summary>
	/// Behavior Designer shared variable holding one long.
	/// </summary>
	[Serializable]
	public class SharedLong : SharedVariable<long>
	{
		public override string ToString()
		{
			return mValue.ToString();
		}

		public static implicit operator SharedLong(long value)
		{
			return new SharedLong { mValue = value };
		}
	}
}
