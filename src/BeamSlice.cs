/*
 * Draws one beam segment as a two-point LineRenderer from this object toward the End entity,
 * rebuilt in LateUpdate. Each frame it scrolls the texture, takes width and offsets from Beam, and
 * sphere-casts along the beam so that Hit gives the first collider in Beam.LayerMask and the line
 * stops there. Shutdown clears End, which leaves the line where it was, and fires the animator's
 * "out" trigger.
 */
using UnityEngine;

namespace Landetor
{
    public class BeamSlice : MonoBehaviour
    {
        #region LaserHit
        public struct BeamHit
        {
            public Vector3 point;
            public Collider collider;
        }
        #endregion

        public LineRenderer LineRenderer
        {
            get
            {
                return m_lineRenderer;
            }
        }

        public BeamExt Beam
        {
            get;
            set;
        }

        public Entity End
        {
            get;
            set;
        }

        public BeamHit? Hit
        {
            get;
            private set;
        }

        private Animator mAnimator;
        private Animator Animator
        {
            get
            {
                return mAnimator ?? (mAnimator = GetComponent<Animator>());
            }
        }

        [SerializeField]
        private float m_speed = -1f;
        /// <summary>
        /// Running texture scroll; with the default speed of -1 it drops by one unit per second.
        /// </summary>
        private float mOffset;
        
        [SerializeField]
        private float m_width = 0.1f;

        [SerializeField]
        private LineRenderer m_lineRenderer;

        private bool mWarm;
        public bool WarmedUp
        {
            get
            {
                return mWarm;
            }
        }

        void Awake()
        {
            m_lineRenderer.enabled = false;
        }

        void LateUpdate()
        {
            mOffset += Time.deltaTime * m_speed;

            m_lineRenderer.enabled = true;
            m_lineRenderer.widthCurve = AnimationCurve.Constant(0f, 1f, Beam.Width);
            foreach(var material in m_lineRenderer.materials)
            {
                material.mainTextureOffset = new Vector2(mOffset, 0f);
            }

            if(End != null)
            {
                var start = transform.position;

                var end = End.Position;
                // Adds half the height to depth only above ground: an end at y 2, z 5 becomes z 6,
                // while a negative y leaves z unchanged.
                end = new Vector3(end.x, end.y, end.z + Mathf.Max(end.y, 0f) / 2f);

                m_lineRenderer.SetPosition(0, transform.WorldToLocalPoint(Vector3.MoveTowards(start, end, Beam.StartOffset)));
                // Reset only when there is a target, so with End null Hit keeps its last value.
                Hit = null;

                RaycastHit hit;
                // The cast starts half a unit above the origin, uses m_width as its radius rather
                // than Beam.Width, and counts triggers.
                if(Physics.SphereCast(start + Vector3.up * 0.5f, m_width, end - start, out hit, Vector3.Distance(start, end), Beam.LayerMask, QueryTriggerInteraction.Collide))
                {
                    var hitDistance = Vector3.Distance(start, hit.point);
                    var maxDistance = Vector3.Distance(start, end);
                    // Projects the contact onto the beam by distance fraction: 3 units away on a
                    // 10-unit beam puts the point 30% of the way to end.
                    var adjustedHit = Vector3.Lerp(start, end, hitDistance / maxDistance);
                    Hit = new BeamHit()
                    {
                        point = adjustedHit,
                        collider = hit.collider
                    };
                    m_lineRenderer.SetPosition(1, transform.WorldToLocalPoint(adjustedHit));
                }
                else
                {
                    m_lineRenderer.SetPosition(1, transform.WorldToLocalPoint(Vector3.MoveTowards(end, start, Beam.EndOffset)));
                }
            }
        }

        public void Initialize()
        {
            mWarm = true;
        }

        public void Shutdown()
        {
            End = null;
            Animator.SetTrigger("out");
        }

        public void Destroy()
        {
            // Resolves to the static Object.Destroy, because this parameterless method cannot take
            // the argument.
            Destroy(gameObject);
        }
    }
}
