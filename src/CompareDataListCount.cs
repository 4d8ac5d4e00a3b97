/*
 * Behavior tree condition that compares the element count of a shared data-object list with a
 * shared integer using the selected operation. It returns Success when the comparison holds and
 * Failure otherwise.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using BehaviorDesigner.Runtime.Tasks.Unity.Math;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class CompareDataListCount : Conditional
    {
        [SerializeField, SharedRequired]
        public SharedDataObjectList m_list;

        [SerializeField]
        public IntComparison.Operation m_operation;       // The comparison operation that is to be used

        [SerializeField]
        public SharedInt m_count;                         // The value to compare against

        public override TaskStatus OnUpdate()
        {
            // Each case fails on the complement of its operation and falls through to Success
            // otherwise.
            switch (m_operation)
            {
                case IntComparison.Operation.LessThan:
                    // Example: with Count 3 and value 3, LessThan fails because 3 >= 3, while
                    // LessThanOrEqualTo passes because 3 > 3 is false.
                    if (m_list.Count >= m_count.Value)
                    {
                        return TaskStatus.Failure;
                    }

                    return TaskStatus.Success;
                case IntComparison.Operation.LessThanOrEqualTo:
                    if (m_list.Count > m_count.Value)
                    {
                        return TaskStatus.Failure;
                    }

                    return TaskStatus.Success;
                case IntComparison.Operation.EqualTo:
                    if (m_list.Count != m_count.Value)
                    {
                        return TaskStatus.Failure;
                    }

                    return TaskStatus.Success;
                case IntComparison.Operation.NotEqualTo:
                    if (m_list.Count == m_count.Value)
                    {
                        return TaskStatus.Failure;
                    }

                    return TaskStatus.Success;
                case IntComparison.Operation.GreaterThanOrEqualTo:
                    if (m_list.Count < m_count.Value)
                    {
                        return TaskStatus.Failure;
                    }

                    return TaskStatus.Success;
                case IntComparison.Operation.GreaterThan:
                    // GreaterThan with Count 0 and value 0 fails, since 0 <= 0.
                    if (m_list.Count <= m_count.Value)
                    {
                        return TaskStatus.Failure;
                    }

                    return TaskStatus.Success;
                // An operation value outside the six handled cases fails.
                default:
                    return TaskStatus.Failure;
            }
        }
    }
}
