/*
 * Behavior-tree action that clears the altar item held by GameData and always succeeds.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class ClearAltarItem : Action
	{
		public override TaskStatus OnUpdate()
		{
			GameData.Instance.ClearAltarItem();
			return TaskStatus.Success;
		}
	}
}
