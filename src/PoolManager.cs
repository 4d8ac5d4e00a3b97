/*
 * Keeps reusable entities in stacks keyed by their pool Id. InitializeAsync seeds the stacks from
 * PoolExt children, Get pops a ready entity for a prefab's Id, and Recycle returns one. Entities
 * that are not yet recycleable wait in a pending list, marked with a trailing '*' in their name,
 * until a later Process call moves them into their stack.
 */
namespace Landetor
{
    using System.Collections.Generic;
    using System.Collections;

    using UnityEngine;

    public class PoolManager : MonoBehaviour
    {
        private List<PoolExt> mPoolExtensions = new List<PoolExt>();

        private Dictionary<string, Stack<Entity>> mPool = new Dictionary<string, Stack<Entity>>();
        private List<Entity> mPendingPool = new List<Entity>();

        public List<PoolExt> PoolExtensions { get { return mPoolExtensions; } }

        public IEnumerator InitializeAsync()
        {
            // Includes inactive children. One frame is yielded per entity so the seeding is spread
            // over frames.
            GetComponentsInChildren<PoolExt>(true, mPoolExtensions);
            foreach (var poolExtension in mPoolExtensions)
            {
                Stack<Entity> pool;
                if (!mPool.TryGetValue(poolExtension.Id, out pool))
                {
                    pool = new Stack<Entity>();
                    mPool.Add(poolExtension.Id, pool);
                }

                poolExtension.Entity.Initialize();
                pool.Push(poolExtension.Entity);
                yield return null;
            }
        }

        public void Process()
        {
            foreach (var entity in mPendingPool)
            {
                if (entity.IsRecycleable)
                {
                    // Replace strips every '*' from the name; for example, "Bat*" becomes "Bat".
                    entity.name = entity.name.Replace("*", string.Empty);
                    var poolExt = entity.GetExtension<PoolExt>();
                    Stack<Entity> pool;
                    if (!mPool.TryGetValue(poolExt.Id, out pool))
                    {
                        pool = new Stack<Entity>();
                        mPool.Add(poolExt.Id, pool);
                    }

                    pool.Push(entity);
                }
            }
            // Removal happens after the loop because a list cannot change while it is being
            // enumerated. Entities that are still not recycleable stay pending.
            mPendingPool.RemoveAll(element => element.IsRecycleable);
        }

        public void Shutdown()
        {
        }

        public Entity Get(Entity prefab, Vector3 position, Transform parent)
        {
            var poolExt = prefab.GetComponent<PoolExt>();
            Stack<Entity> pool;
            // Returns null when the prefab has no PoolExt, no stack exists for its Id, or the
            // stack is empty; in those cases the caller must create the entity itself.
            if (poolExt != null && mPool.TryGetValue(poolExt.Id, out pool) && pool.Count > 0)
            {
                var entity = pool.Pop();
                // Parenting with false before setting the world position puts the entity at the
                // requested point under the new parent.
                entity.transform.SetParent(parent, false);
                entity.transform.position = position;
                entity.gameObject.SetActive(true);
                return entity;
            }
            else
            {
                return null;
            }
        }

        public bool Recycle(Entity entity)
        {
            var poolExt = entity.GetExtension<PoolExt>();
            if (poolExt != null)
            {
                if (!entity.IsRecycleable)
                {
                    mPendingPool.Add(entity);
                    entity.name = string.Format("{0}*", entity.name);
                }
                else
                {
                    Stack<Entity> pool;
                    if (!mPool.TryGetValue(poolExt.Id, out pool))
                    {
                        pool = new Stack<Entity>();
                        mPool.Add(poolExt.Id, pool);
                    }

                    pool.Push(entity);
                }

                // Both branches move the entity under the manager. A false return means the entity
                // has no PoolExt and is left untouched.
                entity.transform.SetParent(transform, false);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
