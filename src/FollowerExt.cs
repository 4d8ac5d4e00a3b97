/*
 * Entity extension that moves its own transform onto its owner's position each time PostProcess
 * runs.
 */
using UnityEngine;

namespace Landetor
{
    public class FollowerExt : Extension
    {
        public override void PostProcess()
        {
            transform.position = Owner.transform.position;
        }
    }
}
