/*
 * Turns a trigger on this hole entity into a scripted fall for whatever entity touched it.
 * Initialize subscribes OnTriggers, which starts FallCoroutine with the trigger position and a
 * direction from GridElementalHole. The coroutine freezes the faller with two modifiers, turns off
 * its input or behaviour tree and slides it toward the hole. It then either destroys the faller,
 * when HealthExt reports the fall as fatal, or respawns it at the room start and fires a "damage"
 * event after a delay.
 */
using FMODUnity;
using System.Collections;
using UnityEngine;

namespace Landetor
{
    public class HoleExt : Extension
    {
        [SerializeField, Restorable] private string m_fallEffect;
        [SerializeField, Restorable] private Vector3 m_offset;
        [SerializeField, Restorable] private float m_damageDelay;
        [SerializeField, EventRef] private string m_fallAudio;

        /// <summary>
        /// Supplies the fall direction for a trigger position; fetched once in Initialize.
        /// </summary>
        GridElementalHole mGrid;

        //--- Extension ---

        public override void Initialize()
        {
            mGrid = GetComponent<GridElementalHole>();
            Entity.RegisterEvent(EntityEvent.EventType.Triggers, OnTriggers);
        }

        //--- Events ---

        void OnTriggers(Entity target, EntityEvent entityEvent)
        {
            var triggers = entityEvent as EntityEvent.Triggers;
            // The fall direction is computed once here from the trigger position, so the tween
            // target stays fixed for the whole fall.
            StartCoroutine(FallCoroutine(triggers.Trigger, triggers.Position, mGrid.GetFallDirection(triggers.Position)));
        }

        //--- Private ---

        IEnumerator FallCoroutine(Entity faller, Vector3 position, Vector3 direction)
        {
            var mover = faller.GetExtension<MoverExt>();
            var collider = faller.GetExtension<ColliderExt>();
            var health = faller.GetExtension<HealthExt>();
            var behaviorTree = faller.GetExtension<BehaviorExt>();
            var audioEmitter = faller.GetExtension<AudioExt>();

            // Inactive entities, entities without a mover and movers whose MoveType lacks the Fall
            // flag are left alone.
            if (!faller.Active || mover == null || (mover.MoveType & MoverExt.MovementType.Fall) == 0)
                yield break;

            // Keeps the faller inactive through an And modifier on Active; this same instance is
            // later removed by its id.
            var modifierActiveDisable = Modifier.Create<Entity>("Active", Modifier.And, false);
            faller.AddModifier(modifierActiveDisable);
            faller.SetAnimationState("stunned", true);

            faller.FireEvent(new EntityEvent.Falls(faller.Position, position, Entity));
            Entity.FireEvent(new EntityEvent.FallsIn(faller.Position, Entity, faller));

            // disable player controller and ai controller
            if (faller.Player != null)
                faller.Player.DisableInput();
            else if (behaviorTree != null)
                behaviorTree.IsEnabled = false;

            // Assigning MoveType 0 stops normal movement while falling; it is removed by id only
            // on the non-fatal path.
            var modifierMoveType = Modifier.Create<MoverExt>("MoveType", Modifier.Assign, 0f);
            faller.AddModifier(modifierMoveType);
            mover.Clear(); // in-case the entity is already tweening

            // disable collisions
            collider.Kinematic = true;

            yield return new WaitForSeconds(0.1f);

            faller.SetAnimationTrigger("fall");

            if (audioEmitter != null)
            {
                // The fall sound plays only when the faller has no HealthExt or the fall will be
                // fatal.
                if (health == null || health.FallFatal)
                    audioEmitter.PlayOneShot(m_fallAudio);
            }

            // tween toward target positon
            float timer = 0f;
            while (timer < 0.45f)
            {
                // Unity's null check catches a faller destroyed mid-tween and ends the coroutine.
                if (faller == null)
                    yield break;

                // Each frame covers deltaTime*4 of the remaining gap to position + direction: at
                // 60 fps that is about 6.7% per frame, so over 0.45 s (27 frames) roughly 85% of
                // the gap is closed.
                faller.transform.position = Vector3.Lerp(faller.transform.position, position + direction, Time.deltaTime * 4f);
                timer += Time.deltaTime;
                yield return null;
            }

            if (health != null)
            {
                if (health.FallFatal)
                {
                    if (behaviorTree != null)
                        behaviorTree.IsEnabled = true;

                    // A fatal fall ends here: the faller is destroyed instead of being restored.
                    Game.Instance.Simulation.DestroyEntity(faller);
                    yield break;
                }

                Game.Instance.FxManager.Emit(m_fallEffect, faller.Position + m_offset);
                yield return new WaitForSeconds(0.5f);
                faller.SetAnimationState("stunned", false);
                faller.SetAnimationTrigger("spawn");
                faller.RemoveModifier(modifierMoveType.id);
                // The teleport to the room's StartPosition happens only after the MoveType
                // override is removed.
                mover.Teleport(Game.Instance.Simulation.Zone.CurrentRoom.StartPosition);
                collider.Kinematic = false;
                // The faller stays inactive for m_damageDelay seconds after respawning before
                // Active and control come back.
                yield return new WaitForSeconds(m_damageDelay);
                faller.RemoveModifier(modifierActiveDisable.id);
                // enable player controller and ai controller, as they were disabled for the fall
                if (faller.Player != null)
                    faller.Player.EnableInput();
                else if (behaviorTree != null)
                    behaviorTree.IsEnabled = true;
                // The hole entity fires the damage event, passing the faller, after the faller has
                // respawned.
                Entity.FireEvent(new EntityEvent.Custom(faller.transform.position, "damage", faller));
            }
        }
    }
}
