/*
 * Waits for an EntityDies simulation event. On advancing, it copies the dead entity, its origin
 * and its killer into up to three shared outputs.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForEntityDiesEvent : WaitForSimulationEvent
  {
    [SharedRequired]
    [UnityEngine.SerializeField]
    private SharedEntity m_entityOutput;

    [SharedRequired]
    [UnityEngine.SerializeField]
    private SharedEntity m_originOutput;

    [SharedRequired]
    [UnityEngine.SerializeField]
    private SharedEntity m_killerOutput;

    public override void OnAwake()
    {
      mType = SimulationEvent.EventType.EntityDies;
      base.OnAwake();
    }

    protected override void Advance()
    {
      var entityDiesEvent = mEvents[mIndex] as SimulationEvent.EntityDies;

      // Each output is guarded on its own, so a graph can bind any subset (for example only the
      // killer), and the unbound ones stay untouched.
      if (m_entityOutput != null && !m_entityOutput.IsNone)
      {
        m_entityOutput.SetValue(entityDiesEvent.Entity);
      }

      if (m_originOutput != null && !m_originOutput.IsNone)
      {
        m_originOutput.SetValue(entityDiesEvent.Origin);
      }

      if (m_killerOutput != null && !m_killerOutput.IsNone)
      {
        m_killerOutput.SetValue(entityDiesEvent.Killer);
      }
    }
  }
}
