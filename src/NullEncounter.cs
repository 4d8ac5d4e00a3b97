/*
 * An encounter that marks itself complete as soon as it awakes.
 */
using UnityEngine;

namespace Landetor
{
    public class NullEncounter : Encounter
    {
        void Awake()
        {
            Complete();
        }
    }
}
