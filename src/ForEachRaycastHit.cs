/*
 * Gathers entities from m_input that physics queries around m_compareWith find, then runs its
 * child once per gathered entity. OnStart fixes an origin and facing from m_compareWith plus
 * m_offset, then runs the query shape of m_data and of m_dataSecondary. Both queries fill
 * mEntities and mPositions together. Each child run sees one entity and its contact point through
 * m_entityOutput and m_positionOutput. OnEnd writes the gathered set into m_output and clears the
 * per-run lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    public class ForEachRaycastHit : BehaviorDesigner.Runtime.Tasks.Decorator
    {
        public enum Shape { Cone, Rectangle, Line, Sphere }
        public enum CoordinateSpace { World, Local }

        /// <summary>
        /// Settings for one query shape. Cone uses the angles, radius and space; Rectangle uses
        /// width and height; Line uses direction and space; Sphere uses direction and radius.
        /// </summary>
        public class Data
        {
            public Shape shape;
            public SharedFloat startAngle;
            public SharedFloat endAngle;
            public SharedFloat radius;
            public SharedFloat width;
            public SharedFloat height;
            public SharedVector3 direction;
            public CoordinateSpace space;
        }

        [SharedRequired]
        [SerializeField]
        protected SharedEntityList m_input;

        [SharedRequired]
        [SerializeField]
        protected SharedEntityList m_output;

        [SharedRequired]
        [SerializeField]
        private SharedEntity m_entityOutput;

        [SharedRequired]
        [SerializeField]
        protected SharedVector3 m_positionOutput;

        [RequiredField]
        [SerializeField]
        private SharedEntity m_compareWith;

        [SerializeField]
        private SharedVector3 m_offset;

        [SerializeField]
        private Space m_offsetSpace;

        [SerializeField]
        private Data m_data;

        [SerializeField]
        private Data m_dataSecondary;

        [SerializeField] private LayerMask m_layerMask;
        [SerializeField] private LayerMask m_layerMaskSecondary;
        private int mIndex;

        /// <summary>
        /// Each entity is gathered at most once, only if m_input contains it, and is added together
        /// with its contact point in mPositions.
        /// </summary>
        private List<Entity> mEntities = new List<Entity>();

        private Vector3 mRight;
        private Vector3 mForward;
        private Vector3 mPosition;
        private List<Vector3> mPositions = new List<Vector3>();

        /// <summary>
        /// Static buffers shared by every instance. Each query keeps at most 100 results, and they
        /// are read straight after it returns.
        /// </summary>
        private static RaycastHit[] sRaycastResults = new RaycastHit[100];
        private static Collider[] sColliderResults = new Collider[100];

        public override bool CanExecute()
        {
            return mIndex < mEntities.Count;
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            mIndex++;
            SetOutput();
        }

        public override void OnStart()
        {
            mIndex = 0;
            // Captured once per start; the Rectangle query and the local-space Cone query use
            // these directions.
            mRight = m_compareWith.Value.transform.right;
            mForward = m_compareWith.Value.transform.forward;

            var offsetPosition = m_offset.Value;

            // With Space.Self the offset is rotated into m_compareWith's facing; otherwise it is
            // added as a world vector.
            if (m_offsetSpace == Space.Self)
            {
                offsetPosition = m_compareWith.Value.transform.TransformDirection(m_offset.Value);
            }

            mPosition = m_compareWith.Value.transform.position + offsetPosition;

            // The primary switch handles Cone, Rectangle and Line; Sphere is handled only for the
            // secondary data. Both queries add to the same lists, so an entity found twice appears
            // once.
            switch (m_data.shape)
            {
                case Shape.Cone:
                    CalculateConeHits(m_data, m_layerMask);
                    break;
                case Shape.Rectangle:
                    CalculateRectangleHits(m_data, m_layerMask);
                    break;
                case Shape.Line:
                    CalculateLineHits(m_data, m_layerMask);
                    break;
            }

            switch (m_dataSecondary.shape)
            {
                case Shape.Cone:
                    CalculateConeHits(m_dataSecondary, m_layerMaskSecondary);
                    break;
                case Shape.Rectangle:
                    CalculateRectangleHits(m_dataSecondary, m_layerMaskSecondary);
                    break;
                case Shape.Line:
                    CalculateLineHits(m_dataSecondary, m_layerMaskSecondary);
                    break;
                case Shape.Sphere:
                    CalculateSphereHits(m_dataSecondary, m_layerMaskSecondary);
                    break;
            }

            SetOutput();
        }

        public override void OnEnd()
        {
            // When input and output are the same shared list, it is narrowed in place to the
            // gathered entities; otherwise output is replaced by them.
            if(m_input == m_output)
            {
                m_output.RemoveAll(entity => { return mEntities.Contains(entity) == false; }); 
            }
            else
            {
                m_output.Clear();
                m_output.AddRange(mEntities);
            }
            mIndex = 0;
            mEntities.Clear();
            mPositions.Clear();
        }

        /// <summary>
        /// Fails when nothing was gathered and succeeds otherwise, whatever the children returned.
        /// </summary>
        public override TaskStatus OverrideStatus(TaskStatus status)
        {
            return mEntities.Count <= 0 ? TaskStatus.Failure : TaskStatus.Success;
        }

        private void SetOutput()
        {
            if (mIndex < mEntities.Count)
            {
                m_entityOutput.SetValue(mEntities[mIndex]);
            }

            // The positions list is checked separately, so that each list is only indexed within
            // its own length.
            if (mIndex < mPositions.Count)
            {
                m_positionOutput.SetValue(mPositions[mIndex]);
            }
        }

        private void CalculateConeHits(Data data, LayerMask layerMask)
        {
            var raycastStart = mPosition + Vector3.up * 0.25f;
            // Sweep width in degrees, wrapping past 360: start 300 and end 60 give 60 - 300 + 360
            // = 120.
            var angle = (data.endAngle.Value -data.startAngle.Value + (data.startAngle.Value > data.endAngle.Value ? 360 : 0));

            // One ray every 2 degrees, so 120 degrees casts 60 rays at 300, 302 and so on up to
            // 58.
            for (int i =0; i <  angle; i += 2)
            {
                var currentAngle = (i + data.startAngle.Value) % 360.0f;
                // The yaw turns world forward in World space, or m_compareWith's forward in Local
                // space; each ray reaches data.radius and includes triggers.
                var direction = Quaternion.Euler(0, currentAngle, 0) * (data.space == CoordinateSpace.World ? Vector3.forward : mForward);

                var count = Physics.RaycastNonAlloc(raycastStart, direction, sRaycastResults, data.radius.Value, layerMask, QueryTriggerInteraction.Collide);

                PopulateLists(raycastStart, count);
            }
        }

        private void CalculateRectangleHits(Data data, LayerMask layerMask)
        {
            // An empty layer mask skips the query.
            if (layerMask != 0)
            {
                var raycastStart = mPosition - Vector3.up * 0.25f;
                // Parallel rays 0.25 apart across the height, shifted along mRight and cast along
                // mForward for data.width. A height of 1 gives offsets -0.5, -0.25, 0, 0.25 and
                // 0.5. data.space is not consulted.
                for (var i = -data.height.Value / 2.0f; i <= data.height.Value / 2; i += 0.25f)
                {
                    var count = Physics.RaycastNonAlloc(raycastStart + mRight * i, mForward, sRaycastResults, data.width.Value, layerMask, QueryTriggerInteraction.Collide);

                    // Contact points are measured from the central start, not from each shifted
                    // ray origin.
                    PopulateLists(raycastStart, count);
                }
            }
        }

        private void CalculateLineHits(Data data, LayerMask layerMask)
        {
            if (layerMask != 0)
            {
                var raycastStart = mPosition + Vector3.up * 0.25f;
                // data.direction sets the heading, rotated by m_compareWith in Local space, and
                // its magnitude sets the ray length.
                var direction = data.space == CoordinateSpace.World ? data.direction.Value : m_compareWith.Value.transform.rotation * data.direction.Value;

                var count = Physics.RaycastNonAlloc(raycastStart, direction, sRaycastResults, data.direction.Value.magnitude, layerMask, QueryTriggerInteraction.Collide);

                PopulateLists(raycastStart, count);
            }
        }

        private void CalculateSphereHits(Data data, LayerMask layerMask)
        {
            if (layerMask != 0)
            {
                // The centre is the origin plus the unrotated data.direction; contact points are
                // the colliders' closest points to the origin.
                var count = Physics.OverlapSphereNonAlloc(mPosition + data.direction.Value, data.radius.Value, sColliderResults,
                                                          layerMask, QueryTriggerInteraction.Collide);

                for (int i = 0; i < count; i++)
                {
                    var collider = sColliderResults[i];
                    var entity = collider.transform.GetComponentInParent<Entity>();
                    if (entity != null && mEntities.Contains(entity) == false && m_input.Contains(entity))
                    {
                        mEntities.Add(entity);
                        mPositions.Add(collider.ClosestPoint(mPosition));
                    }
                }

                mEntities.RemoveAll(entity => { return m_input.Contains(entity) == false; });
            }
        }

        /// <summary>
        /// Adds each hit's Entity, found on the hit object or a parent, when it exists, is in
        /// m_input and is not yet gathered, together with its collider's closest point to
        /// startPosition.
        /// </summary>
        private void PopulateLists(Vector3 startPosition, int hitCount)
        {

            for (int i = 0; i < hitCount; i++)
            {
                var hitInfo = sRaycastResults[i];
                var entity = hitInfo.transform.GetComponentInParent<Entity>();
                if (entity != null && mEntities.Contains(entity) == false && m_input.Contains(entity))
                {
                    mEntities.Add(entity);
                    mPositions.Add(hitInfo.collider.ClosestPoint(startPosition));
                }
            }

            // Drops any gathered entity that m_input no longer contains.
            mEntities.RemoveAll(entity => { return m_input.Contains(entity) == false; });
        }
    }
}
