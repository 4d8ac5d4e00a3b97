/*
 * Behavior-tree action that fires a Proc event on the target at its position. When m_playAudio is
 * set, it plays a one-shot sound through the AudioExt on the target's root, and m_negative picks
 * the negative or positive event path. It reports Success in every case, including when there is
 * no AudioExt.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Proc : Action
    {
        [SerializeField, RequiredField] private SharedEntity m_target = null;
        [SerializeField] private SharedBool m_negative;
        [SerializeField] private SharedBool m_playAudio = true;
        private static string kPositiveAudio = "event:/Items/Generic_Trigger_Positive";
        private static string kNegativeAudio = "event:/Items/Generic_Trigger_Negative";

        public override TaskStatus OnUpdate()
        {
            m_target.Value.FireEvent(
                new EntityEvent.Proc(m_target.Value.Position)
            );

            if (m_playAudio.Value) {
                AudioExt audio = m_target.Value.Root.GetExtension<AudioExt>();
                if (audio != null) {
                    audio.PlayOneShot(m_negative.Value ? kNegativeAudio : kPositiveAudio);
                }
            }
            
            return TaskStatus.Success;
        }
    }
}
