/*
 * Contract for anything that exposes an integer weight.
 */
using UnityEngine;

namespace Landetor
{
    public interface IWeighted
    {
        int Weight { get; }
    }
}
