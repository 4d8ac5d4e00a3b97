/*
 * Action that opens the doors of the zone's current room through the global Game instance and
 * always succeeds.
 */
using BehaviorDesigner.Runtime.Tasks;
using Landetor;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class OpenDoors : Action
	{
		public override TaskStatus OnUpdate()
		{
			Game.Instance.Simulation.Zone.CurrentRoom.OpenDoors();
			return TaskStatus.Success;
		}
	}
}
