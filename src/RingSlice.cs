/*
 * Draws one textured circle with a LineRenderer and each frame sphere-casts downward through its
 * position, recording a hit and spraying particles at each contact. Ring sets its properties right
 * after Instantiate; the texture and width setters use m_lineRenderer, which Awake fills before
 * Instantiate returns. Start then reads segments and radius to lay out the points, so they must be
 * set before the slice's first frame.
 */
using UnityEngine;

namespace Landetor
{
    public class RingSlice : MonoBehaviour
    {
        private float m_offset;
        private float m_width;
        private Texture m_texture;
        private ParticleSystem m_emitter;
        private LineRenderer m_lineRenderer;

        public int segments { get; set; }
        public float radius { get; set; }
        public LayerMask layerMask { get; set; }
        public bool hasHit { get; private set; }
        public RaycastHit hit { get; private set; }

        public float width
        {
            get
            {
                return m_width;
            }
            set
            {
                m_width = value;

                m_lineRenderer.startWidth = m_width;
                m_lineRenderer.endWidth = m_width;
            }
        }

        public Texture texture
        {
            get
            {
                return m_texture;
            }
            set
            {
                m_texture = value;

                // Reading material gives this renderer its own material instance, so each slice
                // keeps its own texture and scroll offset.
                m_lineRenderer.material.SetTexture( "_MainTex", m_texture );
                m_lineRenderer.material.SetTexture( "_EmissionMap", m_texture );
            }
        }
        public ParticleSystem emitter
        {
            get
            {
                return m_emitter;
            }
            set
            {
                m_emitter = value;
            }
        }

        private void Awake()
        {
            m_lineRenderer = GetComponent<LineRenderer>();
        }

        private void Start()
        {
            // Two points beyond segments close the loop: with 360 segments the step is 1 degree
            // and points run from 0 to 361 degrees, so the last two overlap the first two.
            m_lineRenderer.positionCount = segments + 2;

            float d = 0.0f;

            for (int i = 0; i < segments + 2; i++)
            {
                // Sine for x and cosine for z puts 0 degrees on +Z and runs clockwise seen from
                // above, scaled to radius.
                m_lineRenderer.SetPosition( i, 
                    new Vector3( 
                        Mathf.Sin( Mathf.Deg2Rad *     d ),
                        0.0f, 
                        Mathf.Cos( Mathf.Deg2Rad *     d ) ) 
                    * radius );

                d += 360.0f / segments;
            }
        }

        private void Update()
        {
            // Offset falls by elapsed seconds, scrolling the texture along U one unit per second.
            m_offset -= Time.deltaTime;

            m_lineRenderer.material.mainTextureOffset = new Vector2( m_offset, 0.0f );

            // Cleared first so hasHit reflects only this frame's cast.
            hasHit = false;

            // The sphere starts 10 units above and travels 12 down, sweeping from 10 above to 2
            // below the slice; its radius is the x world scale, not the ring radius.
            RaycastHit[] hits = Physics.SphereCastAll( 
                transform.position + ( Vector3.up * 10.0f ), transform.lossyScale.x, 
                Vector3.down, 
                12.0f, 
                (int)layerMask );
            
            // Every hit emits particles, but hit keeps only the last entry, and Unity does not
            // define the order of SphereCastAll results.
            foreach (var h in hits)
            {
                hasHit = true;
                hit = h;

                if (m_emitter != null)
                {
                    // Ten particles per contact, pushed out along the surface normal at 5 units
                    // per second and living 0.25 seconds.
                    ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();

                    emitParams.position = h.point;
                    emitParams.velocity = h.normal * 5.0f;
                    emitParams.startSize = Rand.Range( 0.25f, 1.0f );
                    emitParams.startLifetime = 0.25f;
                    emitParams.startColor = Color.white;

                    m_emitter.Emit( emitParams, 10 );
                }
            }
        }
    }
}
