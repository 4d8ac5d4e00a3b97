/*
 * Waits for a LosesModifier entity event whose modifier matches a configured type name and member
 * name.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForLosesModifierEvent : WaitForEvent
	{
    [SerializeField]
    private SharedString m_typeName = null;

    [SerializeField]
    private SharedString m_memberName = null;

    public override void OnAwake()
    {
      m_type = EntityEvent.EventType.LosesModifier;
      base.OnAwake();
    }

    protected override bool Validate(EntityEvent entityEvent)
    {
      var losesModifierEvent = entityEvent as EntityEvent.LosesModifier;

      // Type name is a substring match, but member name must be equal: "Armor" accepts type
      // "HeavyArmor", yet "Speed" rejects member "SpeedBonus".
      return losesModifierEvent.Modifier.typeName.Contains(m_typeName.Value) && losesModifierEvent.Modifier.memberName == m_memberName.Value;
    }
	}
}
