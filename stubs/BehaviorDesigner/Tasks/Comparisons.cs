// Stand-in for Behavior Designer's Unity.Math comparison tasks (IntComparison, FloatComparison).
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Unity.Math
{
	/// <summary>Succeeds when value1 (operation) value2 holds.</summary>
	[TaskCategory("Unity/Math")]
	public class IntComparison : Conditional
	{
		public enum Operation
		{
			LessThan,
			LessThanOrEqualTo,
			EqualTo,
			NotEqualTo,
			GreaterThanOrEqualTo,
			GreaterThan
		}

		public Operation operation;
		public SharedInt value1;
		public SharedInt value2;

		public override TaskStatus OnUpdate()
		{
			return Compare(value1.Value.CompareTo(value2.Value), operation) ? TaskStatus.Success : TaskStatus.Failure;
		}

		internal static bool Compare(int order, Operation operation)
		{
			switch (operation)
			{
				case Operation.LessThan: return order < 0;
				case Operation.LessThanOrEqualTo: return order <= 0;
				case Operation.EqualTo: return order == 0;
				case Operation.NotEqualTo: return order != 0;
				case Operation.GreaterThanOrEqualTo: return order >= 0;
				default: return order > 0;
			}
		}
	}

	/// <summary>Succeeds when value1 (operation) value2 holds.</summary>
	[TaskCategory("Unity/Math")]
	public class FloatComparison : Conditional
	{
		public enum Operation
		{
			LessThan,
			LessThanOrEqualTo,
			EqualTo,
			NotEqualTo,
			GreaterThanOrEqualTo,
			GreaterThan
		}

		public Operation operation;
		public SharedFloat value1;
		public SharedFloat value2;

		public override TaskStatus OnUpdate()
		{
			return IntComparison.Compare(value1.Value.CompareTo(value2.Value), (IntComparison.Operation)(int)operation) ? TaskStatus.Success : TaskStatus.Failure;
		}
	}
}
