/*
 * Names Unity layer indices; the mask bit for a layer is 1 << (int)value, so Player at 12 gives
 * 4096 and FXView at 31 is the top bit.
 */
using UnityEngine;

namespace Landetor
{
    public enum Layer
    {
        Default = 0,

        UI = 5,
        Wall = 9,
        Dynamic = 10,
        Enemy = 11,
        Player = 12,
        Item = 13,
        NoClip = 14,
        Ghost = 15,
        ItemLaunch = 16,
        Projectile = 17,
        Grenade = 18,
        Reflective = 23,
        Dissolve = 24,
        Refraction = 25,
        Topmost = 26,
        Halo = 27,
        Debris = 28,
        DebrisView = 29,
        LightView = 30,
        FXView = 31,
    }
}
