/*
 * Exposes what a tooltip reads from its source: data, LocID, level and stickiness.
 */
using UnityEngine;

namespace Landetor
{
    public interface ITooltipable
    {
        DataObject Data	{ get; }
        LocID LocID { get; }
        int Level { get; }
        bool Sticky	{ get; }
    }
}
