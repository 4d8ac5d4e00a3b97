/*
 * Drives a boss from custom events on its entity: spinning an orb ring, swinging arm entities at
 * player 0's avatar, sweeping orb pairs between four corner transforms with a beam strung between
 * them, and dropping orbs as mines. Orbs are found on each request by scanning simulation entities
 * for the stonelord_orb tag. An orb with a FollowTarget counts as free; taking one clears that
 * target, and ReplaceOrb sets it back to the orb's owner. FixedUpdate separately pushes the avatar
 * away while the boss is visible and close, and timing relies on coroutine waits that match
 * DOTween durations.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Landetor
{
    public class Stonelord : MonoBehaviour
    {
        [SerializeField]
        private float m_forceMultiplier;
        /// <summary>
        /// Distance inside which FixedUpdate pushes the avatar away.
        /// </summary>
        [SerializeField]
        private float m_repulsorDistance;
        /// <summary>
        /// Four corner points. Each orb pattern sweeps two orbs back and forth between a pair of
        /// them.
        /// </summary>
        [SerializeField]
        private Transform m_upperLeft;
        [SerializeField]
        private Transform m_upperRight;
        [SerializeField]
        private Transform m_lowerLeft;
        [SerializeField]
        private Transform m_lowerRight;
        /// <summary>
        /// Spawned between two orbs once both have reached their starting corners.
        /// </summary>
        [SerializeField]
        private Entity m_beamPrefab;

        [Header("Orbs")]
        [SerializeField]
        private Spinner m_spinner;
        /// <summary>
        /// Radius of the circle on which marker entities are laid out around the spinner.
        /// </summary>
        [SerializeField]
        private float m_radius;
        [SerializeField]
        private Entity m_orbMarkerPrefab;
        /// <summary>
        /// Number of orb markers spawned at Start.
        /// </summary>
        [SerializeField]
        private int m_count;
        /// <summary>
        /// Follow speed a returned orb ramps up to over eight seconds.
        /// </summary>
        [SerializeField]
        private float m_followSpeed = 20f;

        [Header("Arms")]
        [SerializeField]
        private float m_returnSpeed;

        [Header("Speeds")]
        [SerializeField]
        private float m_spinupSpeed = 1.5f;
        [SerializeField]
        private float m_beamSpeed = 1.5f;
        [SerializeField]
        private float m_spinAttackSpeed = 1f;
        [SerializeField]
        private float m_spinAttackSpinSpeed = 200f;
        [SerializeField]
        private Vector3 m_spinAttackSize;

        /// <summary>
        /// Last arm-return tween. Attack drops this reference when it kills tweens on the same
        /// mover.
        /// </summary>
        private Tween mTween;

        /// <summary>
        /// Marker entities parented to the spinner. mOrbs is rebuilt by GatherOrbs on every request
        /// rather than kept up to date.
        /// </summary>
        private List<Entity> mOrbMarkers = new List<Entity>();
        private List<MoverExt> mOrbs = new List<MoverExt>();

        /// <summary>
        /// Orbs laid as mines, used as a stack so return_mine restores the most recent one.
        /// </summary>
        private List<MoverExt> mMines = new List<MoverExt>();

        private Entity mEntity;
        private VisualExt mVisualExt;
        private ColliderExt mAvatarCollider;

        private void Start()
        {
            mEntity = GetComponent<Entity>();
            mVisualExt = GetComponent<VisualExt>();
            // Caches the collider of player 0's avatar, so that player and avatar must exist when
            // Start runs.
            mAvatarCollider = Game.Instance.Simulation.GetPlayerByIndex(0).Avatar.GetExtension<ColliderExt>();

            mEntity.RegisterEvent(EntityEvent.EventType.Custom, OnCustomEvent);

            SpawnOrbMarkers();
        }

        private void OnCustomEvent(Entity target, EntityEvent entityEvent)
        {
            var e = entityEvent as EntityEvent.Custom;
            switch (e.Name)
            {
                case "spin_up":
                    // Tweens the spinner's Rotation value to 100 on Y over m_spinupSpeed seconds;
                    // spin_down tweens it back to zero.
                    DOTween.To(() => m_spinner.Rotation, x => m_spinner.Rotation = x, new Vector3(0f, 100f, 0f), m_spinupSpeed).SetUpdate(false);
                    break;
                case "spin_down":
                    DOTween.To(() => m_spinner.Rotation, x => m_spinner.Rotation = x, new Vector3(0f, 0f, 0f), m_spinupSpeed).SetUpdate(false);
                    break;
                case "spin_attack":
                    StartCoroutine(SpinAttack(m_spinAttackSpeed));
                    break;
                case "attack":
                    // The event's Data carries the arm entity. attack_fast halves the approach
                    // time from 1 to 0.5 seconds.
                    StartCoroutine(Attack(e.Data, 1f));
                    break;
                case "attack_fast":
                    StartCoroutine(Attack(e.Data, 0.5f));
                    break;
                case "return":
                    ReturnArm(e.Data);
                    break;
                case "lay_mine":
                    MoverExt mine;
                    // GetOrb already detaches the orb from its owner, so LayMine only has to place
                    // it.
                    if (GetOrb(out mine))
                        StartCoroutine(LayMine(mine));
                    break;
                case "return_mine":
                    if (mMines.Count > 0)
                    {
                        // Last in, first out: the newest mine goes back to its owner first.
                        ReplaceOrb(mMines[mMines.Count - 1]);
                        mMines.RemoveAt(mMines.Count - 1);
                    }
                    break;
                default:
                    // Any other event name is treated as an orb pattern name; names
                    // MoveOrbsCoroutine does not know do nothing.
                    StartCoroutine(MoveOrbsCoroutine(e.Name));
                    break;
            }
        }

        private void FixedUpdate()
        {
            if (!mVisualExt.Hidden)
            {
                // Offset from boss to avatar, flattened along the Y axis before its length is
                // compared with m_repulsorDistance.
                Vector3 flattened = (mAvatarCollider.transform.position - transform.position).Flatten(Axis.Y);
                if (flattened.magnitude < m_repulsorDistance)
                {
                    // Dividing by the magnitude gives a unit direction pointing away from the
                    // boss. For example, a multiplier of 10 on a mass-2 body gives a force of 20
                    // and so an acceleration of 10.
                    mAvatarCollider.Rigidbody.AddForce((flattened * (1f / flattened.magnitude) * m_forceMultiplier) * mAvatarCollider.Mass, ForceMode.Force);
                }
            }
        }

        /// <summary>
        /// Sets the arm's animation state to 1 and makes its mover chase the avatar from a fixed
        /// offset, ramping follow speed from 0 to 5 over speed seconds. It then stops the chase and
        /// raises the arm's attack event. Arms without a MoverExt do nothing.
        /// </summary>
        private IEnumerator Attack(Entity arm, float speed)
        {
            SimulationPlayer player = Game.Instance.Simulation.GetPlayerByIndex(0);
            MoverExt mover = arm.GetExtension<MoverExt>();
            if (mover != null)
            {
                arm.SetAnimationValue("state", 1f);
                arm.FireEvent(new EntityEvent.Custom(arm.Position, "begin_attack"));
                mover.FollowTarget = player.Avatar;
                mover.FollowOffset = new Vector3(0f, 10, -0.4f);
                // Kills any return tween targeting this mover so it cannot keep raising
                // FollowSpeed during the chase. mTween is cleared if it referred to that mover.
                DOTween.Kill(mover, false);
                if (mTween != null && mTween.target == (object)mover)
                {
                    mTween = null;
                }
                mover.FollowSpeed = 0f;
                DOTween.To(() => mover.FollowSpeed, x => mover.FollowSpeed = x, 5f, speed).SetUpdate(false);
                yield return new WaitForSeconds(speed);
                // Dropping the follow target ends the chase at the spot reached, and the arm is
                // set upright before attack fires.
                mover.FollowTarget = null;
                mover.Clear();
                arm.transform.rotation = Quaternion.identity;
                arm.FireEvent(new EntityEvent.Custom(arm.Position, "attack"));
            }
            yield return null;
        }

        /// <summary>
        /// Tweens the spinner's rotation toward m_spinAttackSpinSpeed, then pulses its scale three
        /// times, each pulse growing to m_spinAttackSize and back over speed seconds each way. With
        /// a speed of 1 this lasts six seconds.
        /// </summary>
        private IEnumerator SpinAttack(float speed)
        {
            DOTween.To(() => m_spinner.Rotation, x => m_spinner.Rotation = x, new Vector3(0f, m_spinAttackSpinSpeed, 0f), speed).SetUpdate(false);
            for (int i = 0; i < 3; i++)
            {
                m_spinner.transform.DOScale(m_spinAttackSize, speed);
                yield return new WaitForSeconds(speed);
                m_spinner.transform.DOScale(Vector3.one, speed);
                yield return new WaitForSeconds(speed);
            }
        }

        /// <summary>
        /// Sends the arm back to its Link entity, ramping follow speed from 0 to 20 over
        /// m_returnSpeed seconds. The tween is tagged with the mover as its target so a later
        /// Attack can kill it.
        /// </summary>
        private void ReturnArm(Entity arm)
        {
            arm.SetAnimationValue("state", 0f);
            MoverExt mover = arm.GetExtension<MoverExt>();
            mover.FollowTarget = arm.Link;
            mover.FollowOffset = Vector3.zero;
            mover.FollowSpeed = 0f;
            mTween = DOTween.To(() => mover.FollowSpeed, x => mover.FollowSpeed = x, 20f, m_returnSpeed).SetUpdate(false).SetTarget(mover);
            arm.FireEvent(new EntityEvent.Custom(arm.Position, "return"));
        }

        /// <summary>
        /// Each pattern claims two free orbs and runs Cycle2 on both at once with parallel corner
        /// pairs. pattern_1 sweeps the upper and lower pairs left to right, pattern_2 the left and
        /// right pairs top to bottom, and pattern_3 and pattern_4 the reverse directions. Only
        /// orb1's callbacks spawn the beam and later remove it and return both orbs; orb2's
        /// callbacks are empty. With fewer than two free orbs, nothing happens.
        /// </summary>
        private IEnumerator MoveOrbsCoroutine(string pattern)
        {
            switch (pattern)
            {
                case "pattern_1":
                    {
                        if (GetOrbs(out MoverExt orb1, out MoverExt orb2))
                        {
                            // Captured by both lambdas so the completion callback can destroy the
                            // beam the begin callback spawned. It stays null if either orb died
                            // before the sweep began.
                            Entity beam = null;
                            StartCoroutine(Cycle2(orb1, m_upperLeft.position, m_upperRight.position, 2, m_beamSpeed, () =>
                            {
                                // The beam is spawned only if both orbs are still alive after
                                // moving to their start corners.
                                if (orb1.Entity.Alive && orb2.Entity.Alive)
                                {
                                    beam = Simulation.Spawn(m_beamPrefab, Vector3.zero, Quaternion.identity, -1, mEntity);
                                    BeamExt ext = beam.GetExtension<BeamExt>();
                                    if (ext != null)
                                    {
                                        ext.Start = orb1.Entity;
                                        ext.End = orb2.Entity;
                                    }
                                }
                            }, () =>
                            {
                                if (beam != null)
                                {
                                    Simulation.Destroy(beam);
                                }
                                ReplaceOrb(orb1);
                                ReplaceOrb(orb2);
                            }));
                            StartCoroutine(Cycle2(orb2, m_lowerLeft.position, m_lowerRight.position, 2, m_beamSpeed, () => { }, () => { }));
                        }
                    }
                    break;
                case "pattern_2":
                    {
                        if (GetOrbs(out MoverExt orb1, out MoverExt orb2))
                        {
                            Entity beam = null;
                            StartCoroutine(Cycle2(orb1, m_upperLeft.position, m_lowerLeft.position, 2, m_beamSpeed, () =>
                            {
                                if (orb1.Entity.Alive && orb2.Entity.Alive)
                                {
                                    beam = Simulation.Spawn(m_beamPrefab, Vector3.zero, Quaternion.identity, -1, mEntity);
                                    BeamExt ext = beam.GetExtension<BeamExt>();
                                    if (ext != null)
                                    {
                                        ext.Start = orb1.Entity;
                                        ext.End = orb2.Entity;
                                    }
                                }
                            }, () =>
                            {
                                if (beam != null)
                                {
                                    Simulation.Destroy(beam);
                                }
                                ReplaceOrb(orb1);
                                ReplaceOrb(orb2);
                            }));
                            StartCoroutine(Cycle2(orb2, m_upperRight.position, m_lowerRight.position, 2, m_beamSpeed, () => { }, () => { }));
                        }
                    }
                    break;
                case "pattern_3":
                    {
                        if (GetOrbs(out MoverExt orb1, out MoverExt orb2))
                        {
                            Entity beam = null;
                            StartCoroutine(Cycle2(orb1, m_upperRight.position, m_upperLeft.position, 2, m_beamSpeed, () =>
                            {
                                if (orb1.Entity.Alive && orb2.Entity.Alive)
                                {
                                    beam = Simulation.Spawn(m_beamPrefab, Vector3.zero, Quaternion.identity, -1, mEntity);
                                    BeamExt ext = beam.GetExtension<BeamExt>();
                                    if (ext != null)
                                    {
                                        ext.Start = orb1.Entity;
                                        ext.End = orb2.Entity;
                                    }
                                }
                            }, () =>
                            {
                                if (beam != null)
                                {
                                    Simulation.Destroy(beam);
                                }
                                ReplaceOrb(orb1);
                                ReplaceOrb(orb2);
                            }));
                            StartCoroutine(Cycle2(orb2, m_lowerRight.position, m_lowerLeft.position, 2, m_beamSpeed, () => { }, () => { }));
                        }
                    }
                    break;
                case "pattern_4":
                    {
                        if (GetOrbs(out MoverExt orb1, out MoverExt orb2))
                        {
                            Entity beam = null;
                            StartCoroutine(Cycle2(orb1, m_lowerLeft.position, m_upperLeft.position, 2, m_beamSpeed, () =>
                            {
                                if (orb1.Entity.Alive && orb2.Entity.Alive)
                                {
                                    beam = Simulation.Spawn(m_beamPrefab, Vector3.zero, Quaternion.identity, -1, mEntity);
                                    BeamExt ext = beam.GetExtension<BeamExt>();
                                    if (ext != null)
                                    {
                                        ext.Start = orb1.Entity;
                                        ext.End = orb2.Entity;
                                    }
                                }
                            }, () =>
                            {
                                if (beam != null)
                                {
                                    Simulation.Destroy(beam);
                                }
                                ReplaceOrb(orb1);
                                ReplaceOrb(orb2);
                            }));
                            StartCoroutine(Cycle2(orb2, m_lowerRight.position, m_upperRight.position, 2, m_beamSpeed, () => { }, () => { }));
                        }
                    }
                    break;
            }
            yield return null;
        }

        /// <summary>
        /// Moves the orb to pos1 over one second, waits 1.1 seconds and calls onBegin. It then
        /// makes the given number of round trips to pos2 and back, each leg lasting speed plus a
        /// 0.1-second pause, and calls onComplete after a final half second. With cycles 2 and
        /// speed 1.5 this takes 1.1 + 4 × 1.6 + 0.5 = 8 seconds. Both orbs of a pattern use the
        /// same timings, so they stay in step.
        /// </summary>
        private IEnumerator Cycle2(MoverExt orb, Vector3 pos1, Vector3 pos2, int cycles, float speed, System.Action onBegin, System.Action onComplete)
        {
            orb.Entity.FireEvent(new EntityEvent.Custom(orb.Entity.Position, "setup"));
            orb.transform.DOMove(pos1, 1f).SetUpdate(false);
            yield return new WaitForSeconds(1.1f);
            onBegin();
            VisualExt visual = orb.Entity.GetExtension<VisualExt>();
            visual.SortingLayer = VisualExt.SortingLayerType.Static;
            for (int i = 0; i < cycles; i++)
            {
                orb.transform.DOMove(pos2, speed).SetEase(Ease.InOutSine).SetUpdate(false);
                yield return new WaitForSeconds(speed + 0.1f);
                orb.transform.DOMove(pos1, speed).SetEase(Ease.InOutSine).SetUpdate(false);
                yield return new WaitForSeconds(speed + 0.1f);
            }
            yield return new WaitForSeconds(0.5f);
            onComplete();
        }

        /// <summary>
        /// Records the orb as a mine and releases it. It then flies the orb over one second to five
        /// units above a random position in the current room and fires its attack event.
        /// </summary>
        private IEnumerator LayMine(MoverExt orb)
        {
            mMines.Add(orb);
            orb.FollowTarget = null;
            orb.Clear();
            var position = Game.Instance.Simulation.Zone.CurrentRoom.GetRandomPosition(true, orb.Entity.AgentTypeID);
            orb.transform.DOMove(position + (Vector3.up * 5f), 1f).SetUpdate(false);
            yield return new WaitForSeconds(1f);
            orb.Entity.FireEvent(new EntityEvent.Custom(orb.Entity.Position, "attack"));
            yield return null;
        }

        /// <summary>
        /// Spawns markers under the spinner's transform until there are m_count of them, then lays
        /// them out. If enough already exist, nothing is spawned or moved.
        /// </summary>
        private void SpawnOrbMarkers()
        {
            if (m_count > mOrbMarkers.Count)
            {
                while (m_count > mOrbMarkers.Count)
                {
                    Entity marker = Game.Instance.Simulation.SpawnEntity(m_orbMarkerPrefab, Vector3.zero, Quaternion.identity, -1, mEntity, m_spinner.transform);
                    mOrbMarkers.Add(marker);
                }
                PositionMarkers();
            }
        }
        private void PositionMarkers()
        {
            for (int i = 0; i < mOrbMarkers.Count; i++)
            {
                // 360 / Count is integer division and is truncated before scaling. With 4 markers
                // they sit at 0, 90, 180 and 270 degrees; with 7 the step is 51 degrees and the
                // last gap is 54.
                float angle = ((i * (360 / mOrbMarkers.Count)) * Mathf.Deg2Rad);
                mOrbMarkers[i].transform.localPosition = new Vector3(Mathf.Cos(angle) * m_radius, 1f, Mathf.Sin(angle) * m_radius);
            }
        }

        /// <summary>
        /// Returns the first free orb in shuffled order, detached from its owner with its animation
        /// state set to 1. On false, result stays null.
        /// </summary>
        private bool GetOrb(out MoverExt result)
        {
            result = null;
            GatherOrbs();
            foreach (var orb in mOrbs)
            {
                if (orb.FollowTarget != null)
                {
                    orb.FollowTarget = null;
                    orb.Clear();
                    orb.Entity.SetAnimationValue("state", 1f);
                    result = orb;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Claims the first two free orbs from the shuffled list. If only one is free, it stays
        /// attached and false is returned, so a pattern never runs with a single orb.
        /// </summary>
        private bool GetOrbs(out MoverExt orb1, out MoverExt orb2)
        {
            orb1 = null;
            orb2 = null;

            GatherOrbs();
            foreach (var orb in mOrbs)
            {
                if (orb.FollowTarget != null)
                {
                    if (orb1 != null)
                    {
                        orb2 = orb;
                        break;
                    }
                    else
                        orb1 = orb;
                }
            }
            if (orb1 != null && orb2 != null)
            {
                orb1.FollowTarget = null;
                orb1.Clear();
                orb1.Entity.SetAnimationValue("state", 1f);
                orb2.FollowTarget = null;
                orb2.Clear();
                orb2.Entity.SetAnimationValue("state", 1f);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an orb to its owner, restarting its follow speed at 0.5 and ramping it to
        /// m_followSpeed over eight seconds, so it drifts back slowly at first.
        /// </summary>
        private void ReplaceOrb(MoverExt orb)
        {
            orb.Entity.SetAnimationValue("state", 0f);
            orb.FollowSpeed = 0.5f;
            DOTween.To(() => orb.FollowSpeed, x => orb.FollowSpeed = x, m_followSpeed, 8f).SetUpdate(false);
            orb.FollowTarget = orb.Owner;
            orb.Entity.FireEvent(new EntityEvent.Custom(orb.Entity.Position, "return"));
        }

        /// <summary>
        /// Rebuilds mOrbs from every tagged simulation entity, adding whatever GetExtension
        /// returns. It then shuffles the list so orb choice varies between calls.
        /// </summary>
        private void GatherOrbs()
        {
            mOrbs.Clear();
            foreach (var entity in Game.Instance.Simulation.Entities)
            {
                if (entity.HasTag("stonelord_orb"))
                {
                    MoverExt mover = entity.GetExtension<MoverExt>();
                    mOrbs.Add(mover);
                }
            }
            mOrbs.Shuffle();
        }
    }
}
