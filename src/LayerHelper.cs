/*
 * Builds a layer mask by setting bit 1 << layer for each given layer: layers 0 and 3 give 9, and
 * no layers give 0.
 */
using UnityEngine;

namespace Landetor
{
    public static class LayerHelper
    {
        public static LayerMask CreateLayerMask(params Layer[] layers)
        {
            int layerMask = 0;
            for (int i = 0; i < layers.Length; i++)
            {
                layerMask |= 1 << (int)layers[i];
            }

            return (LayerMask)layerMask;
        }
    }
}
