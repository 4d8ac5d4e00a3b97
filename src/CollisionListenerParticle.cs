/*
 * On a particle collision, fires Triggers on this object's Entity, carrying the struck Entity and
 * that Entity's position rather than the contact point.
 */
using UnityEngine;

namespace Landetor
{
	public class CollisionListenerParticle : MonoBehaviour
	{
		void OnParticleCollision(GameObject other)
        {
            var source = GetComponentInParent<Entity>();
            var target = other.GetComponentInParent<Entity>();
            if (source != null && target != null)
            {
                source.FireEvent(new EntityEvent.Triggers(target.Position, target));
            }
        }
	}
}
