using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class ForEachPointBetween : BehaviorDesigner.Runtime.Tasks.Decorator
    {
        [RequiredField]
        [SerializeField] private SharedVector3 m_begin;

        [RequiredField]
        [SerializeField] private SharedVector3 m_end;

        [RequiredField]
        [SerializeField] private SharedVector3 m_output;
        [SerializeField] private SharedFloat m_stepSize;

        private int m_index;
        private List<Vector3> m_steps;

        public override bool CanExecute()
        {
            return m_index < m_steps.Count;
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            m_index++;
            SetIterator();
        }

        public override void OnStart()
        {
            m_index = 0;
            m_steps = new List<Vector3>();

            var begin = m_begin.Value;
            var end = m_end.Value;
            var distance = Vector3.Distance(begin, end);

            // If the points are more than 5 units apart, the only step is the end point.
            if (distance > 5.0f)
            {
                begin = end;
                m_steps.Add(begin);
            }
            else
            {
                // Each step moves forward by at most stepSize. The end point itself is never
                // added, and if distance is no more than stepSize, or stepSize is not above zero,
                // the list stays empty. For example, a distance of 1 with a step of 0.3 gives
                // points at 0.3, 0.6 and 0.9.
                while(m_stepSize.Value > 0.0f && distance > m_stepSize.Value)
                {
                    begin = Vector3.MoveTowards(begin, end, m_stepSize.Value);
                    if (begin == end)
                    {
                        break;
                    }

                    m_steps.Add(begin);
                    distance = Vector3.Distance(begin, end);
                }
            }

            SetIterator();
        }

        public override void OnEnd()
        {
            m_index = 0;
        }

        private void SetIterator()
        {
            // The output is left unchanged once the steps run out.
            if (m_index < m_steps.Count)
            {
                m_output.SetValue(m_steps[m_index]);
            }
        }
    }
}
