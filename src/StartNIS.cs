/*
 * Behavior-tree action that freezes a player-controlled entity by adding a modifier, clearing its
 * pending movement, disabling input and then staying Running; PopContext undoes the most recent
 * freeze. A static stack shared by all instances records the modifiers that are active. While one
 * is pushed, every other StartNIS succeeds at once without freezing anything again.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class StartNIS : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;

        private static Stack<Modifier> sModifierStack = new Stack<Modifier>();

        /// <summary>
        /// Removes the most recent modifier from the given avatar and turns its input back on;
        /// returns false when the stack is empty.
        /// </summary>
        public static bool PopContext(Entity avatar)
        {
            if (sModifierStack.Count > 0)
            {
                var mod = sModifierStack.Pop();
                avatar.RemoveModifier(mod.id);
                avatar.Player.EnableInput();
                return true;
            }
            return false;
        }

        public override TaskStatus OnUpdate()
        {
            if (sModifierStack.Count > 0)
            {
                return TaskStatus.Success;
            }

            if (m_target.Value.Player != null)
            {
                Modifier mod = Modifier.Create<Entity>("Active", Modifier.And, false);
                m_target.Value.AddModifier(mod);
                sModifierStack.Push(mod);

                var mover = m_target.Value.GetExtension<MoverExt>();
                if (mover != null)
                {
                    mover.Clear();
                }

                m_target.Value.Player.DisableInput();
                // Continue running until external event ends this state
                return TaskStatus.Running;
            }
            // No player component present
            return TaskStatus.Failure;
        }
    }
}
