/*
 * Entity extension for walls that reacts to collisions. When a launching mover hits the wall, the
 * collider takes 10 physical damage and a damage popup appears for most outcomes. The collider is
 * then launched back away from the wall. Initialize loads the popup prefab and registers the
 * collision handler on the owning entity.
 */
using UnityEngine;

namespace Landetor
{
    public class WallExt : Extension
    {
        /// <summary>
        /// Static, so all walls share one prefab reference, which is reloaded whenever any wall
        /// initializes.
        /// </summary>
        static private Popup kDamagePopupPrefab;

        public override void Initialize()
        {
            kDamagePopupPrefab = Resources.Load<Popup>("UI/Popups/Damage/DamagePopup");

            Entity.RegisterEvent(EntityEvent.EventType.Collides, OnCollides);
        }

        private void OnCollides(Entity target, EntityEvent entityEvent)
        {
            // The cast relies on this handler being registered only for Collides events.
            var collidesEvent = (EntityEvent.Collides)entityEvent;

            var mover = collidesEvent.Collider.GetExtension<MoverExt>();
            // Only colliders that are currently being launched are affected; simply walking into
            // the wall does nothing.
            if(mover != null && mover.IsLaunching == true)
            {
                // damage collidee
                var collidedHealth = collidesEvent.Collider.GetExtension<HealthExt>();
                if(collidedHealth != null)
                {
                    int amtDamaged;
                    // An HP change of -10 means 10 physical damage, with this wall's entity passed
                    // for both entity arguments.
                    var result = collidedHealth.ChangeHP(Entity, Entity, HealthExt.DamageType.Physical, true, -10, out amtDamaged);

                    // spawn damage popup
                    Vector3 popupPosition = collidesEvent.Collider.Position;
                    var collidedVisual = collidesEvent.Collider.GetExtension<VisualExt>();
                    if(collidedVisual != null)
                    {
                        popupPosition = collidedVisual.Position;
                    }

                    // A popup appears for Success, Dead, Absorbed and Blocked; any other result
                    // shows none.
                    if(result == HealthExt.ChangeHPResult.Success || result == HealthExt.ChangeHPResult.Dead || result == HealthExt.ChangeHPResult.Absorbed || result == HealthExt.ChangeHPResult.Blocked)
                    {
                        Game.Instance.PopupManager.CreatePopup(kDamagePopupPrefab, new DamagePopup.DamageData(false, amtDamaged, HealthExt.DamageType.Physical, DamagePopup.HintType.Auto, Entity), Landetor.Entity.kNone, popupPosition, null);
                    }
                }

                // bounce mover a little bit away from us
                Vector3 delta = collidesEvent.Collider.Position - Entity.Position;
                // Pushes the collider 6 units further along the direction from the wall to the
                // collider. For example, a wall at the origin and a collider at (2,0,0) give
                // (8,0,0).
                Vector3 bouncePosition = collidesEvent.Collider.Position + (delta.normalized * 6.0f);

                // The bounce target is moved to the nearest walkable point for the collider's
                // agent type.
                bouncePosition = Simulation.GetNearestWalkablePosition(bouncePosition, collidesEvent.Collider.AgentTypeID);

                // The bounce happens whether or not damage was applied, including when the
                // collider has no HealthExt.
                mover.Launch(bouncePosition.Flatten(Axis.Y), 4.0f, 0.0f, false);
            }
        }
    }
}
