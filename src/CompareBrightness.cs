/*
 * Behavior tree condition that reads the camera light view's adjusted brightness on each tick and
 * compares it with a shared float using the selected operation. It returns Success when the
 * comparison holds and Failure otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Unity.Math;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class CompareBrightness : Conditional
    {
        [SerializeField]
        public FloatComparison.Operation m_operation;       // The comparison operation that is to be used
        [SerializeField]
        public SharedFloat m_value;                         // The value to compare against

        public override TaskStatus OnUpdate()
        {
            // Brightness is read fresh on every update, so the result follows lighting changes
            // between ticks.
            var brightness = Game.Instance.Simulation.CameraController.LightView.AdjustedBrightness;

            switch (m_operation)
            {
                case FloatComparison.Operation.LessThan:
                    // Each ordered case fails on the negated test, so a NaN on either side fails
                    // the check.
                    if (!(brightness < m_value.Value))
                    {
                        return TaskStatus.Failure;
                    }

                    return TaskStatus.Success;
                case FloatComparison.Operation.LessThanOrEqualTo:
                    if (!(brightness <= m_value.Value))
                    {
                        return TaskStatus.Failure;
                    }

                    return TaskStatus.Success;
                case FloatComparison.Operation.EqualTo:
                    // Exact float equality: 0.5 against 0.50001 fails, so EqualTo suits only
                    // values that land on exact numbers.
                    if (brightness != m_value.Value)
                    {
                        return TaskStatus.Failure;
                    }

                    return TaskStatus.Success;
                case FloatComparison.Operation.NotEqualTo:
                    // A NaN brightness never equals anything, so NotEqualTo succeeds in that case.
                    if (brightness == m_value.Value)
                    {
                        return TaskStatus.Failure;
                    }

                    return TaskStatus.Success;
                case FloatComparison.Operation.GreaterThanOrEqualTo:
                    if (!(brightness >= m_value.Value))
                    {
                        return TaskStatus.Failure;
                    }

                    return TaskStatus.Success;
                case FloatComparison.Operation.GreaterThan:
                    if (!(brightness > m_value.Value))
                    {
                        return TaskStatus.Failure;
                    }

                    return TaskStatus.Success;
                // Any operation value outside the six handled cases fails.
                default:
                    return TaskStatus.Failure;
            }
        }
    }
}
