using System;

using UnityEngine;

namespace Landetor
{
    /// <summary>
    /// Flags, so several stages can be set at once; there is no zero member.
    /// </summary>
    [Flags]
    public enum ActivationStage
    {
        Stage1 = 1 << 0,
        Stage2 = 1 << 1,
        Stage3 = 1 << 2
    }
}
