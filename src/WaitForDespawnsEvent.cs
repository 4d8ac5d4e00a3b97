/*
 * Waits for a Despawns entity event; it only configures the event type and copies out no data.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForDespawnsEvent : WaitForEvent
  {
    public override void OnAwake()
    {
      m_type = EntityEvent.EventType.Despawns;
      base.OnAwake();
    }
  }
}
