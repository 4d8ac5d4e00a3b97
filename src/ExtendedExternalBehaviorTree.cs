/*
 * Holds the serialized settings of an external behavior tree. Each flag is exposed as a read-only
 * property. AutoStart and RestartWhenComplete default to true, and the other flags default to
 * false.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    public class ExtendedExternalBehaviorTree : ExternalBehaviorTree
    {
        public bool PreProcess => m_preProcess;
        public bool AutoStart => m_autoStart;
        public bool RestartWhenComplete => m_restartWhenComplete;
        public bool PauseWhenDisabled => m_pauseWhenDisabled;
        public bool Interruptable => m_interruptable;

        [SerializeField]
        private bool m_preProcess;

        [SerializeField]
        private bool m_autoStart = true;

        [SerializeField]
        private bool m_restartWhenComplete = true;

        [SerializeField]
        private bool m_pauseWhenDisabled;

        [SerializeField]
        private bool m_interruptable;
    }
}
