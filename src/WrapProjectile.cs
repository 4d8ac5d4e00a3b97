/*
 * Moves a projectile once to the opposite side of the main camera's view when it leaves that view,
 * then makes its projectile extension seek the entity's owner. Viewport coordinates run from 0 to
 * 1 across the screen, so a value outside that range on either axis means the projectile has left
 * the view.
 */
using UnityEngine;

namespace Landetor
{
    public class WrapProjectile : MonoBehaviour
    {
        private bool m_wrapped = false;

        private void Update()
        {
            Vector3 ss = Camera.main.WorldToViewportPoint(transform.position);
            if (!m_wrapped)
            {
                // Only the first exit wraps, and m_wrapped then stops any further checks.
                if (ss.x > 1f || ss.x < 0f || ss.y > 1f || ss.y < 0f)
                {
                    m_wrapped = true;

                    // The exit edge selects the opposite edge, and the other axis is mirrored:
                    // leaving on the right at y 0.3 reappears on the left edge at y 0.7. Keeping
                    // ss.z places the new point at the same distance from the camera.
                    if (ss.x > 1f)
                    {
                        transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0, 1f - ss.y, ss.z));
                    }
                    else if (ss.x < 0f)
                    {
                        transform.position = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f - ss.y, ss.z));
                    }
                    else if (ss.y > 1f)
                    {
                        transform.position = Camera.main.ViewportToWorldPoint(new Vector3(1f - ss.x, 0f, ss.z));
                    }
                    else if (ss.y < 0f)
                    {
                        transform.position = Camera.main.ViewportToWorldPoint(new Vector3(1f - ss.x, 1f, ss.z));
                    }
                
                    // After wrapping, the projectile's seek target is set to the entity's owner.
                    Entity entity = GetComponent<Entity>();
                    ProjectileExt projectile = entity.GetExtension<ProjectileExt>();
                    projectile.SeekTarget = entity.Owner;
                }
            }
            
        }
    }
}
