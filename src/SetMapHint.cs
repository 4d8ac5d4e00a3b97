/*
 * Action task that looks up the target entity's MapExt and sets its hint to the Room.MapHintType
 * value chosen in the inspector. Success when the extension exists; an entity without a MapExt
 * gives Failure and nothing changes.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine.Serialization;

namespace Landetor
{
    /// <summary>
    /// Sets the hint on the target Entity's MapExt
    /// </summary>
    [TaskCategory("Landetor")]
    public class SetMapHint : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;
        [EnumFlagsObject]
        [SerializeField] private Room.MapHintType m_hint;

        public override TaskStatus OnUpdate()
        {
            var mapExt = m_target.Value.GetExtension<MapExt>();

            if (mapExt != null)
            {
                mapExt.SetHint(m_hint);
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
