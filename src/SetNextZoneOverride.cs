/*
 * Action task that reads the zone from the portal entity's PortalExt and sets it as the current
 * zone's next-zone override. Both branches return Success, so a portal without a PortalExt is
 * skipped without any sign.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class SetNextZoneOverride : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_portal;

        public override TaskStatus OnUpdate()
        {
            var ext = m_portal.Value.GetExtension<PortalExt>();

            if (ext != null)
            {
                Game.Instance.Simulation.Zone.SetNextZoneOverride(ext.Zone);
                return TaskStatus.Success;
            }

            return TaskStatus.Success;
        }
    }
}
