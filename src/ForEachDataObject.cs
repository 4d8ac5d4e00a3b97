/*
 * Runs its child once per item of m_input and writes the current item into m_output before each
 * run. OnStart sets the first item, and each OnChildExecuted advances m_index and refreshes the
 * output. CanExecute stops the loop once the index reaches the list's count.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;


namespace Landetor
{
    [TaskCategory("Landetor")]
    public class ForEachDataObject : BehaviorDesigner.Runtime.Tasks.Decorator
    {
        [RequiredField]
        [SerializeField]
        private SharedDataObjectList m_input;

        [RequiredField]
        [SerializeField]
        private SharedDataObject m_output;

        [SerializeField]
        private SharedBool m_reverse;

        private int m_index;

        public override bool CanExecute()
        {
            return m_index < m_input.Count;
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            m_index++;
            SetIterator();
        }

        public override void OnStart()
        {
            m_index = 0;

            SetIterator();
        }

        public override void OnEnd()
        {
            m_index = 0;
        }

        private void SetIterator()
        {
            if (m_index < m_input.Count)
            {
                // With m_reverse set, a four-item list is read at indices 3, 2, 1, 0.
                m_output.SetValue(m_input.Value[m_reverse.Value ? m_input.Count - m_index - 1 : m_index]);
            }
            else
            {
                m_output.SetValue(null);
            }
        }
    }
}
