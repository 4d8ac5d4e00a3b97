/*
 * Waits for a GainsModifier entity event whose modifier matches a configured type name and member
 * name.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForGainsModifierEvent : WaitForEvent
	{
    [SerializeField]
    private SharedString m_typeName = null;

    [SerializeField]
    private SharedString m_memberName = null;

    public override void OnAwake()
    {
      m_type = EntityEvent.EventType.GainsModifier;
      base.OnAwake();
    }

    protected override bool Validate(EntityEvent entityEvent)
    {
      var gainsModifierEvent = entityEvent as EntityEvent.GainsModifier;

      // Type name is a substring match, but member name must be equal: "Armor" accepts type
      // "HeavyArmor", yet "Speed" rejects member "SpeedBonus".
      return gainsModifierEvent.Modifier.typeName.Contains(m_typeName.Value) && gainsModifierEvent.Modifier.memberName == m_memberName.Value;
    }
	}
}
