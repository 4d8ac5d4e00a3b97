/*
 * Fires a Triggers event when an entity stands grounded on a filled grid cell, but only once per
 * source ID. The dictionary remembers the last source each entity was triggered by, so moving
 * between cells of the same source does not re-trigger. Leaving the filled area or becoming
 * airborne forgets the entity, so stepping back in triggers again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    [RequireComponent(typeof(GridElemental))]
    public class SpikeHazardExt : HazardExt
    {
        private Dictionary<Entity, int> mGridMap = new Dictionary<Entity, int>();

        public override bool Trigger(Entity entity, Vector3 position, bool grounded)
        {
            if (!Grid.IsEmpty)
            {
                if (grounded)
                {
                    Vector2Int coord = Grid.GetCoordinate(position);
                    if (Grid.IsCoordinateFilled(coord))
                    {
                        int sourceID = GetSourceID(coord);
                        // Source IDs of zero or below count as no source. In that case the
                        // entity's stored mapping is kept unchanged.
                        if (sourceID > 0)
                        {
                            int mappedSourceID;
                            if (!mGridMap.TryGetValue(entity, out mappedSourceID))
                            {
                                mappedSourceID = sourceID;
                                mGridMap.Add(entity, mappedSourceID);

                                Entity.FireEvent(new EntityEvent.Triggers(position, entity));
                                return true;
                            }
                            else if(mappedSourceID != sourceID)
                            {
                                mGridMap[entity] = sourceID;

                                Entity.FireEvent(new EntityEvent.Triggers(position, entity));
                                return true;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                }
                // Reached when the entity is airborne or on an unfilled cell. Removing the entry
                // lets its next landing fire again.
                mGridMap.Remove(entity);
                return false;
            }
            else
                return false;
        }
    }
}
