/*
 * Behavior-tree action that formats the localized string for m_locID with the untyped value of
 * m_argument, stores the text in m_output and always reports Success.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class FormatLocString : Action
    {
        [SerializeField] private LocID m_locID;
        [SerializeField] private SharedVariable m_argument;
        [SerializeField, SharedRequired] private SharedString m_output = null;

        public override TaskStatus OnUpdate()
        {
            var str = Localizer.instance.FormatLocString(m_locID, m_argument.GetValue());
            m_output.SetValue(str);
            return TaskStatus.Success;
        }
    }
}
