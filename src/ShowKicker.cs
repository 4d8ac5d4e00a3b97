/*
 * Behavior-tree action that shows a status popup with the configured localized text at a position
 * chosen by the target data, succeeding once the popup is requested. Entity targets use the
 * entity's position flattened on the Y axis, positions are used as given, and directions are
 * offsets from this task's own transform, either local or world.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class ShowKicker : Action
    {
        [SerializeField] private TargetData m_target;
        [SerializeField] private LocID m_locID;

        /// <summary>
        /// Loaded once from Resources when the class is first used, and shared by every instance.
        /// </summary>
        private static readonly Popup kPopupPrefab = Resources.Load<Popup>("UI/Popups/Status/StatusPopup");

        public override TaskStatus OnUpdate()
        {
            Vector3? position = null;
            switch (m_target.type)
            {
                case TargetData.TargetType.Entity:
                    if (m_target.target.Value != null)
                    {
                        position = m_target.target.Value.transform.position.Flatten(Axis.Y);
                    }
                    break;

                case TargetData.TargetType.Position:
                    position = m_target.position.Value;
                    break;

                case TargetData.TargetType.LocalDirection:
                    position = transform.TransformPoint(m_target.direction.Value);
                    break;

                case TargetData.TargetType.GlobalDirection:
                    position = transform.position + m_target.direction.Value;
                    break;
            }
            // An Entity target with no entity, or a target type without a case, leaves the
            // position unset, which makes the task fail.
            if (position != null)
            {
                Game.Instance.PopupManager.CreatePopup(kPopupPrefab, m_locID, m_target.target.Value, position.Value, null);
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
