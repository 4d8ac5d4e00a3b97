/*
 * Waits for a GainsStatusEffect entity event. On advancing, it publishes the source, the status
 * effect and its prefab to three shared outputs.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForGainsStatusEffectEvent : WaitForEvent
  {
    [SharedRequired]
    [SerializeField]
    private SharedEntity m_sourceOutput = null;
    [SharedRequired]
    [SerializeField]
    private SharedEntity m_statusEffectOutput = null;
    [SharedRequired]
    [SerializeField]
    private SharedEntity m_statusEffectPrefabOutput = null;

    public override void OnAwake()
    {
      m_type = EntityEvent.EventType.GainsStatusEffect;
      base.OnAwake();
    }

    protected override void Advance()
    {
      var gainsEvent = m_events[m_index] as EntityEvent.GainsStatusEffect;

      // None of these writes has an IsNone guard, so each of the three outputs is written every
      // time and needs a variable assigned.
      m_sourceOutput.SetValue(gainsEvent.Source);
      m_statusEffectOutput.SetValue(gainsEvent.StatusEffect);
      m_statusEffectPrefabOutput.SetValue(gainsEvent.StatusEffectPrefab);
    }
  }
}
