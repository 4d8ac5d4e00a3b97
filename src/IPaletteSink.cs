/*
 * Contract for any object that exposes a settable palette texture.
 */
using UnityEngine;

namespace Landetor
{
    public interface IPaletteSink
    {
        Texture2D Palette { get; set; }
    }
}
