/*
 * Behavior-tree action that fills m_output with a fixed pattern of horizontal throw offsets for
 * one to four throws. OnStart clears the list so each run of the task begins empty, and OnUpdate
 * then appends the pattern for m_count.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class GetThrowDirections : Action
    {
        [SerializeField, SharedRequired]
        SharedVector3List m_output;

        [SerializeField]
        SharedInt m_count;

        public override void OnStart()
        {
            m_output.Clear();
        }

        public override TaskStatus OnUpdate()
        {
            // Counts 1 to 3 fan out along positive z at distance 2, with the x offsets spaced 1
            // apart. Any other count fails, leaving the list as OnStart left it, which is empty.
            switch (m_count.Value)
            {
                case 1:
                    m_output.Add(new Vector3(0,0,2));
                    break;

                case 2:
                    m_output.Add(new Vector3(1, 0, 2));
                    m_output.Add(new Vector3(-1, 0, 2));
                    break;

                case 3:
                    m_output.Add(new Vector3(1, 0, 2));
                    m_output.Add(new Vector3(0, 0, 2));
                    m_output.Add(new Vector3(-1, 0, 2));
                    break;

                // Four throws go out along the four axis directions, each 2 units away, instead of
                // in a forward fan.
                case 4:
                    m_output.Add(new Vector3(0, 0, 2));
                    m_output.Add(new Vector3(0, 0, -2));
                    m_output.Add(new Vector3(2, 0, 0));
                    m_output.Add(new Vector3(-2, 0, 0));
                    break;

                default:
                    return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
