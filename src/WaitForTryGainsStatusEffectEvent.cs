/*
 * Waits for a TryGainsStatusEffect entity event. On advancing, it writes the event's source and
 * status effect prefab to two shared outputs.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForTryGainsStatusEffectEvent : WaitForEvent
  {
    [SharedRequired]
    [SerializeField]
    private SharedEntity m_sourceOutput = null;
    [SharedRequired]
    [SerializeField]
    private SharedEntity m_statusEffectPrefabOutput = null;

    public override void OnAwake()
    {
      m_type = EntityEvent.EventType.TryGainsStatusEffect;
      base.OnAwake();
    }

    protected override void Advance()
    {
      var gainsEvent = m_events[m_index] as EntityEvent.TryGainsStatusEffect;

      // Both writes are unguarded, so both outputs need a variable assigned.
      m_sourceOutput.SetValue(gainsEvent.Source);
      m_statusEffectPrefabOutput.SetValue(gainsEvent.StatusEffectPrefab);
    }
  }
}
