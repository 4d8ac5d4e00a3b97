/*
 * Bit flags for six directions, plus named unions of them, so sets of directions combine and test
 * with bitwise operators.
 */
using UnityEngine;

namespace Landetor
{
    public enum Direction
    {
        None = 0,

        North   = 1 << 0,
        South   = 1 << 1,
        East    = 1 << 2,
        West    = 1 << 3,
        Up      = 1 << 4,
        Down    = 1 << 5,

        /// <summary>
        /// NS and EW join opposite sides rather than neighbouring ones.
        /// </summary>
        NE      = North  | East,
        NW      = North  | West,
        SE      = South  | East,
        SW      = South  | West,
        NS      = North  | South,
        EW      = East   | West,

        /// <summary>
        /// Each three-way set is Cardinal minus one side; for example, WNE lacks South.
        /// </summary>
        WNE     = West   | North | East,
        NES     = North  | East  | South,
        ESW     = East   | South | West,
        SWN     = South  | West  | North,

        /// <summary>
        /// Cardinal is the four horizontal bits, 1 + 2 + 4 + 8 = 15, and All adds Up and Down for
        /// 63.
        /// </summary>
        Cardinal = North | East | South | West,
        Vertical = Up | Down,
        All = Cardinal | Vertical
    }
}
