/*
 * Refills the static list of TilesetRoot components on this object and its parents, inactive ones
 * included; every loader shares the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class TextureLoader : MonoBehaviour
    {
        protected static List<TilesetRoot> sRoots = new List<TilesetRoot>();

        public virtual void Initialize()
        {
            sRoots.Clear();
            GetComponentsInParent(true, sRoots);
        }
    }
}
