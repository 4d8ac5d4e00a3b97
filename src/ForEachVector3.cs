/*
 * Runs its child once per Vector3 in m_input and writes the current vector into m_output before
 * each run, forwards or reversed by m_reverse.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;
using UnityEngine.AI;


namespace Landetor
{
    [TaskCategory("Landetor")]
    public class ForEachVector3 : BehaviorDesigner.Runtime.Tasks.Decorator
    {
        [RequiredField]
        [SerializeField]
        private SharedVector3List m_input;

        [RequiredField]
        [SerializeField]
        private SharedVector3 m_output;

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
                // Reversed, a three-item list is read at indices 2, 1, 0. After the last item, the
                // output keeps that last vector.
                m_output.SetValue(m_input.Value[m_reverse.Value ? m_input.Count - m_index - 1 : m_index]);
            }
        }
    }
}
