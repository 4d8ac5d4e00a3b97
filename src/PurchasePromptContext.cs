/*
 * Prompt context whose Tick just forwards to PromptContext unchanged.
 */
using UnityEngine;

namespace Landetor
{
    public class PurchasePromptContext : PromptContext
    {
        public override void Tick(SimulationPlayer player)
        {
            base.Tick(player);
        }
    }
}
