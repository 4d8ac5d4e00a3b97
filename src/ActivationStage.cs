using System;

using UnityEngine;

namespace Landetor
{
    /// <summary>
    /// Flags, so several stages can be set at once; Disabled (no bit set) means no stage.
    /// </summary>
    [Flags]
    public enum ActivationStage
    {
        Disabled = 0,
        Stage1 = 1 << 0,
        Stage2 = 1 << 1,
        Stage3 = 1 << 2
    }
}
