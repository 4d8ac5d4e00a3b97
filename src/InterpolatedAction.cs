/*
 * Sweeps a point along a straight line from an origin toward a raycast end point, collecting
 * entities from a target list that lie inside a sphere around that point at each step and running
 * the decorated child once per step. OnStart fixes the origin, direction, end distance and start
 * time. Each frame CanExecute works out how many steps are owed, OnChildStarted performs one
 * through DoTick, and Decorate reports Running until the last step reaches the end. Steps are
 * spaced by time or by distance, and the run ends either at the end distance for a set speed or
 * after a set duration.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    [TaskDescription("Interpolates over a distance, returning success at periodic steps (ticks) along the way based on distance traveled or time passed. " +
                     "Returns Running until interpolation finished. Additional actions can be performed on the list of hit entities.")]
    public class InterpolatedAction : BehaviorDesigner.Runtime.Tasks.Decorator
    {
        [Tooltip("Entity, GameObject, Transform, or Vector3 origin point")]
        [SerializeField] private SharedVariable m_origin;

        [Tooltip("Determines when ticks are calculated")]
        [SerializeField] private TickType m_tickType = TickType.Distance;

        [Tooltip("Raycast used to determine end point")]
        [SerializeField] private RaycastData m_raycast;

        [Tooltip("The end point calculated by the raycast. Populated the first time the action runs. " +
                 "Purely an output.")]
        [SerializeField] private SharedVector3 m_endPointOutput;

        [Tooltip("Determines how the interpolation is ended")]
        [SerializeField] private InterpolationType m_interpolationType;

        [Tooltip("IF InterpolationType is set to Duration, this determines the maximum duration of interpolation. " +
                 "Otherwise it is ignored.")]
        [SerializeField] private SharedFloat m_duration;

        [Tooltip("IF InterpolationType is set to Speed, this determines the speed of interpolation. " +
                 "Otherwise it is ignored.")]
        [SerializeField] private SharedFloat m_speed;

        [Tooltip("Step size for each tick over the course of interpolation based on Tick Type")]
        [SerializeField] private SharedFloat m_tick;

        [Tooltip("Radius of the sphere cast per tick to determine hits")]
        [SerializeField] private SharedFloat m_radius;

        [Tooltip("Input list of targets possible for this action to hit")]
        [SerializeField] private SharedEntityList m_targets;

        [Tooltip("LayerMask for targets capable of being hit")]
        [SerializeField] private LayerMask m_hitLayerMask;

        [Tooltip("Will be populated each tick with hit Entites from Targets list")]
        [SerializeField] private SharedEntityList m_hits;

        [Tooltip("The position at the time of the tick")]
        [SerializeField] private SharedVector3 m_hitPosition;

        [Tooltip("When enabled, hits will be REMOVED from the targets list instead of referenced, meaning a " +
                 "target will only ever be hit by this action once. NOTE that an internal reference of the list is " +
                 "stored. Targets list will not be modified.")]
        [SerializeField] private SharedBool m_isZeroSum;

        /// <summary>
        /// Private copy of the targets, made in OnStart when zero-sum is on; DoTick removes hit
        /// entities from it so each one is hit at most once per run while the shared list stays as
        /// it was.
        /// </summary>
        private EntityList m_zeroSumEntities;

        /// <summary>
        /// Set in OnStart and cleared in OnEnd; GetPositionAtPercentDone reads both, so it can only
        /// run between those two calls.
        /// </summary>
        private Vector3? m_originPosition;
        private Vector3? m_direction;
        private float m_distanceToEndPoint;

        /// <summary>
        /// Progress of the last tick taken, counted from the start. The MaxValue defaults make
        /// CanExecute read the action as finished until OnStart sets them to zero, and OnEnd
        /// restores them.
        /// </summary>
        private float m_lastTickDistance = float.MaxValue;
        private float m_lastTickTime = float.MaxValue;
        private float m_startTime = float.MaxValue;

        /// <summary>
        /// Ticks still owed for the current frame; CanExecute sets it and each child start in
        /// OnChildStarted uses one.
        /// </summary>
        private int m_ticksThisFrame;

        /// <summary>
        /// Returns true to run the child again for each owed tick, and false once the last tick has
        /// reached the end.
        /// </summary>
        public override bool CanExecute()
        {
            if (m_ticksThisFrame > 0)
            {
                return true;
            }

            // Whether the run is done is judged by the last tick taken, not by elapsed time, so it
            // only finishes after a tick has actually reached or passed the end distance or
            // duration.
            float pct = float.MaxValue;
            switch (m_interpolationType)
            {
                case InterpolationType.Speed:
                    pct = m_lastTickDistance / m_distanceToEndPoint;
                    break;

                case InterpolationType.Duration:
                    pct = m_lastTickTime / m_duration.Value;
                    break;

                default:
                    Debug.LogWarningFormat("Unsupported interpolation type: {0}", m_interpolationType);
                    return false;
            }
            if (pct >= 1.0f)
            {
                // Interpolation complete, return the decorated result
                return false;
            }

            // Haven't started or done; calculate ticks to step
            float curTime = Time.time - m_startTime;
            // Progress from elapsed time since the backdated start; for Speed, 0.3 seconds at
            // speed 20 over an end distance of 10 gives 0.6.
            switch (m_interpolationType)
            {
                case InterpolationType.Speed:
                    pct = (curTime * m_speed.Value) / m_distanceToEndPoint;
                    break;

                case InterpolationType.Duration:
                    pct = curTime / m_duration.Value;
                    break;

                default:
                    Debug.LogWarningFormat("Unsupported interpolation type: {0}", m_interpolationType);
                    return false;
            }
            // With a tick of 0.1, elapsed time 0.33 and the last tick at 0.1, (0.33 - 0.1) / 0.1 =
            // 2.3 rounds to 2 owed ticks.
            switch (m_tickType)
            {
                case TickType.Time:
                    m_ticksThisFrame = Mathf.Max(Mathf.RoundToInt((curTime - m_lastTickTime) / m_tick.Value), 0);
                    break;

                case TickType.Distance:
                    Vector3 curPosition = GetPositionAtPercentDone(pct);
                    // With an end distance of 10 and a tick of 3, ticks land at 3, 6 and 9; the
                    // cap of 13 gives (13 - 9) / 3, which rounds to 1 more tick at 12 and pushes
                    // progress past 1, while a cap of 10 would round to 0 and leave the last unit
                    // without a tick.
                    float curDistance = Mathf.Min(Vector3.Distance(m_originPosition.Value, curPosition), m_distanceToEndPoint + m_tick.Value);  // Cheeky increase to get remainder tick
                    // Rounding counts a partial step once it is more than half a tick, and Max
                    // keeps the count from going negative when the point is behind the last tick.
                    m_ticksThisFrame = Mathf.Max(Mathf.RoundToInt((curDistance - m_lastTickDistance) / m_tick.Value), 0);
                    break;

                default:
                    Debug.LogWarningFormat("Unsupported tick type: {0}", m_tickType);
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Each child start uses up one owed tick and performs it, so the child sees new hit data
        /// every time it runs.
        /// </summary>
        public override void OnChildStarted()
        {
            DoTick();
            --m_ticksThisFrame;
        }

        /// <summary>
        /// Advances the tick trackers by one step, places the hit point at that step's progress and
        /// fills the hit list from an overlap sphere there.
        /// </summary>
        private void DoTick()
        {
            // Move to our current position at distance traveled (since last tick).
            float pct = 0.0f;
            switch (m_tickType)
            {
                case TickType.Time:
                    // Time ticks derive progress from speed or duration per interpolation type.
                    m_lastTickTime += m_tick.Value;
                    // Time ticks move a fixed time step regardless of frame rate and then turn
                    // that time into a distance so both trackers stay in step; a tick of 0.1 at
                    // speed 20 over an end distance of 10 gives progress 0.2 on the first tick.
                    pct = (m_interpolationType == InterpolationType.Speed)
                        ? (m_lastTickTime * m_speed.Value) / m_distanceToEndPoint
                        : m_lastTickTime / m_duration.Value;

                    // Populate distance traveled
                    Vector3 curPosition = GetPositionAtPercentDone(pct);
                    m_lastTickDistance = Vector3.Distance(m_originPosition.Value, curPosition);
                    break;

                case TickType.Distance:
                    // Populate elapsed time
                    m_lastTickDistance += m_tick.Value;
                    // Distance ticks move exactly one tick length and record the real elapsed
                    // time, which Decorate compares with the duration.
                    m_lastTickTime = Time.time - m_startTime;
                    pct = m_lastTickDistance / m_distanceToEndPoint;
                    break;
            }

            // Fill out main data
            EntityList targetList = m_isZeroSum.Value ? m_zeroSumEntities : m_targets.Value;
            // The hit point sits at this tick's progress along the line, not at the current
            // frame's progress.
            m_hitPosition.Value = GetPositionAtPercentDone(pct);

            Debug.DrawRay(m_hitPosition.Value, Vector3.up * 10.0f, Color.green, 5.0f);

            // Clear out hits
            m_hits.Value.Clear();

            // Perform Overlap Sphere
            var colliders = Physics.OverlapSphere(m_hitPosition.Value, m_radius.Value, m_hitLayerMask);
            for (int i = 0; i < colliders.Length; ++i)
            {
                // Check if targetable entity
                Entity entity = colliders[i].GetComponent<Entity>();
                // An entity counts as a hit only if it is in the target list; with zero-sum on,
                // that list is the private copy, so a target removed earlier in the run is
                // skipped.
                int targetIdx = targetList.Entities.FindIndex((Entity elem) => entity == elem);
                if (entity != null && targetIdx != -1)
                {
                    // Save hit
                    m_hits.Value.Add(entity);

                    // Remove from targets on impact
                    if (m_isZeroSum.Value)
                    {
                        // Once removed here, the entity no longer matches for its other colliders
                        // in this tick or in later ones.
                        targetList.Entities.RemoveAt(targetIdx);
                    }
                }
            }
        }

        public override void OnAwake()
        {
        }

        /// <summary>
        /// The origin comes from a transform if the shared variable holds one, or else from a
        /// Vector3 variable; the direction is turned into world space only when there is a
        /// transform.
        /// </summary>
        public override void OnStart()
        {
            // Determine Origin Position
            Transform originTransform = GetTransform(m_origin);
            if (originTransform != null)
            {
                m_originPosition = originTransform.position;
            }
            if (!m_originPosition.HasValue)
            {
                var originValue = m_origin as SharedVector3;
                if (originValue != null)
                {
                    m_originPosition = originValue.Value;
                }
            }
            if (!m_originPosition.HasValue)
            {
                Debug.LogError("InterpolatedAction -- Origin must be an Entity, GameObject, Transform, or Vector3 variable.");
            }

            // Determine Direction
            if (originTransform != null)
            {
                // The raycast direction is taken as local to the origin transform and normalized,
                // so distances along it stay in world units.
                m_direction = originTransform.LocalToWorldDirection(m_raycast.direction.Value).normalized;
            }
            else
            {
                m_direction = m_raycast.direction.Value.normalized;
            }

            // Determine Distance
            RaycastHit hit;
            // The cast starts one unit above the origin; a hit shortens the sweep to the hit
            // distance and a miss uses the full ray distance.
            if (Physics.Raycast(m_originPosition.Value + Vector3.up, m_direction.Value, out hit, m_raycast.distance.Value, m_raycast.layerMask))
            {
                Debug.DrawRay(m_originPosition.Value + Vector3.up, m_direction.Value * hit.distance, Color.green, 5.0f);

                m_distanceToEndPoint = hit.distance;
                m_endPointOutput.Value = hit.point;
            }
            else
            {
                Debug.DrawRay(m_originPosition.Value + Vector3.up, m_direction.Value * m_raycast.distance.Value, Color.red, 5.0f);

                m_distanceToEndPoint = m_raycast.distance.Value;
                m_endPointOutput.Value = m_originPosition.Value + m_direction.Value * m_raycast.distance.Value;
            }

            // Save start time
            m_startTime = Time.time - 0.0333f;

            // Reset step tracking values
            m_lastTickTime = 0.0f;
            // Zero progress lets CanExecute begin scheduling ticks; the start time above is
            // backdated by 0.0333 seconds, so elapsed time is already above zero at the first
            // check.
            m_lastTickDistance = 0.0f;
            m_ticksThisFrame = 0;

            // Copy targets for zero sum list
            if (m_isZeroSum.Value)
            {
                // Copied once per run, so removals never reach the shared targets list and each
                // new run starts from the full list.
                m_zeroSumEntities = new EntityList(m_targets.Value);
            }
        }

        /// <summary>
        /// Putting the trackers back to MaxValue makes CanExecute read as finished until the next
        /// OnStart, and clearing the hit list leaves no hits from this run visible.
        /// </summary>
        public override void OnEnd()
        {
            // Reset all temporary members
            m_originPosition = null;
            m_direction = null;
            m_distanceToEndPoint = 0.0f;

            m_startTime = float.MaxValue;
            m_lastTickTime = float.MaxValue;
            m_lastTickDistance = float.MaxValue;

            m_ticksThisFrame = 0;

            m_zeroSumEntities = null;

            // Clear out hits
            m_hits.Value.Clear();
        }

        /// <summary>
        /// While owed ticks remain, the child's result is replaced by Failure; after that, the
        /// result is Running until the last tick's distance (Speed) or time (Duration) reaches the
        /// end, and then Success.
        /// </summary>
        public override TaskStatus Decorate(TaskStatus status)
        {
            if (m_ticksThisFrame > 0)
            {
                return TaskStatus.Failure;
            }
            switch (m_interpolationType)
            {
                case InterpolationType.Speed:
                    status = (m_lastTickDistance < m_distanceToEndPoint) ? TaskStatus.Running : TaskStatus.Success;
                    break;

                case InterpolationType.Duration:
                    status = (m_lastTickTime < m_duration.Value) ? TaskStatus.Running : TaskStatus.Success;
                    break;
            }
            return status;
        }

        /// <summary>
        /// Origin (0,0,0), direction (1,0,0), end distance 10 and pct 0.6 give (6,0,0); values
        /// above 1 lie past the end point.
        /// </summary>
        private Vector3 GetPositionAtPercentDone(float pct)
        {
            return m_originPosition.Value + m_direction.Value * m_distanceToEndPoint * pct;
        }

        /// <summary>
        /// Reads m_origin and tries an Entity, then a GameObject, then a Transform variable,
        /// returning the first non-null one, or null so that OnStart falls back to a Vector3.
        /// </summary>
        private Transform GetTransform(SharedVariable var)
        {
            var entity = m_origin as SharedEntity;
            if (entity != null && entity.Value != null)
            {
                return entity.Value.transform;
            }
            var obj = m_origin as SharedGameObject;
            if (obj != null && obj.Value != null)
            {
                return obj.Value.transform;
            }
            var trans = m_origin as SharedTransform;
            if (trans != null && trans.Value != null)
            {
                return trans.Value;
            }
            return null;
        }

        /// <summary>
        /// Ray settings; OnStart reads direction, distance and layerMask from here.
        /// </summary>
        [Serializable]
        public class RaycastData
        {
            [Tooltip("Entity, GameObject, or Transform. Use null for world space.")]
            public SharedVariable relativeTo;
            public SharedVector3 direction;
            public SharedFloat distance;
            public LayerMask layerMask;
        }

        /// <summary>
        /// Picks what ends the run: the last tick reaching the end distance (Speed) or reaching the
        /// duration (Duration).
        /// </summary>
        public enum InterpolationType
        {
            Speed,
            Duration,
        }

        /// <summary>
        /// Picks whether ticks are spaced by a fixed time step or a fixed distance step, each the
        /// size of m_tick.
        /// </summary>
        public enum TickType
        {
            Time,
            Distance,
        }
    }
}
