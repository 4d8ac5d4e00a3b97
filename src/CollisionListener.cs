/*
 * Abstract base for collision components: Initialize stores the owning entity and the collision
 * interval for subclasses, while Shutdown and Process are empty overridable hooks.
 */
using UnityEngine;

namespace Landetor
{
    public abstract class CollisionListener : MonoBehaviour
    {
        protected Entity    mEntity;
        protected float     mCollisionInterval;

        public virtual void Initialize( Entity entity, float collisionInteval )
        {
            mEntity            = entity;
            mCollisionInterval = collisionInteval;
        }

        public virtual void Shutdown()
        {
            
        }

        public virtual void Process()
        {
            
        }
    }
}
