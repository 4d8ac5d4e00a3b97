/*
 * Enums describing an ability: activated or passive, basic or advanced, its current stage of use,
 * and whether it is active.
 */
using UnityEngine;

namespace Landetor
{
    public enum AbilityType
    {
        Activated,
        Passive
    }

    public enum AbilityCategory
    {
        Basic,
        Advanced
    }

    public enum AbilityStage
    {
        Checking,
        Charging,
        Casting,
        Channeling,
        Cooling,
        Canceling,
        Cleanup,
        /// <summary>
        /// None is declared last, so its value is 7, not 0.
        /// </summary>
        None
    }

    public enum AbilityState
    {
        Inactive,
        Active
    }
}
