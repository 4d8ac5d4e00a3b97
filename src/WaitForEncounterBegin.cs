/*
 * Waits for an EncounterBegin simulation event, and can let one check pass at once via a shared
 * flag.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForEncounterBegin : WaitForSimulationEvent
	{
    [SerializeField]
    protected SharedBool m_runOnSpawn;

    public override bool CanExecute()
    {
      // One-shot bypass: the shared flag is cleared before returning true. Only the first call
      // after it is set returns true here, and later calls defer to the base.
      if (m_runOnSpawn.Value)
      {
        m_runOnSpawn.Value = false;

        return true;
      }
      return base.CanExecute();
    }

    public override void OnAwake()
    {
      mType = SimulationEvent.EventType.EncounterBegin;
      base.OnAwake();
    }
	}
}
