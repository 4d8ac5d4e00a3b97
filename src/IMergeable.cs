/*
 * Contract for receiving a grid merge at a coordinate, with type and source ID.
 */
using UnityEngine;

namespace Landetor
{
    public interface IMergeable
    {
        void OnGridMerge( Vector2Int coordinate, long type, int sourceID );
    }
}
