/*
 * Contract for any object that exposes a settable normal map texture.
 */
using UnityEngine;

namespace Landetor
{
    public interface INormalMapSink
    {
        Texture2D NormalMap { get; set; }
    }
}
