/*
 * Builds concentric ring slices from horizontal bands of one texture, then each frame gathers the
 * distinct colliders the slices report hit. Awake cuts the texture into m_sliceCount bands and
 * gives band i to a new RingSlice of radius i + 1, sharing the layer mask and hit emitter with
 * each. Update reads each slice's hasHit and hit as the slice last left them.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Landetor
{
    public class Ring : MonoBehaviour
    {
        [SerializeField]
        private int m_sliceCount;
        [SerializeField]
        private Texture2D m_texture;
        [SerializeField]
        private RingSlice m_slicePrefab;
        [SerializeField]
        private ParticleSystem m_hitEmitter;
        [SerializeField]
        private LayerMask m_layerMask;

        private Entity m_entity;
        private List<RingSlice> m_slices;

        private void Awake()
        {
            m_slices = new List<RingSlice>();

            // Integer division drops leftover rows: a 100-row texture with 3 slices gives 33-row
            // bands and leaves the top row unused, and an m_sliceCount of 0 throws here.
            int sliceHeight = m_texture.height / m_sliceCount;

            for (int i = 0; i < m_sliceCount; i++)
            {
                // Band i starts at row i * sliceHeight, counted from the texture's bottom, so
                // slice 0 gets the bottom band; GetPixels needs a readable texture.
                Color[] pixels = m_texture.GetPixels( 0, i * sliceHeight, m_texture.width, sliceHeight );

                Texture2D slice = new Texture2D( m_texture.width, sliceHeight );

                slice.SetPixels( pixels );
                slice.Apply();

                RingSlice ringSlice = Instantiate( m_slicePrefab );

                // Passing false keeps the prefab's local position, rotation and scale under this
                // ring.
                ringSlice.transform.SetParent( transform, false );
                ringSlice.texture = slice;
                ringSlice.segments = 360;
                // Radius grows by one per slice, so slice 0 is the innermost ring at radius 1.
                ringSlice.radius = (float)( i + 1 );
                ringSlice.layerMask = m_layerMask;
                ringSlice.emitter = m_hitEmitter;

                m_slices.Add( ringSlice );
            }
        }

        private void Start()
        {
            m_entity = GetComponentInParent<Entity>();
        }

        private void Update()
        {
            // Collect hits 
            List<RaycastHit> uniqueHits = new List<RaycastHit>();

            foreach (var slice in m_slices)
            {
                // Matching by collider keeps one hit per collider even when several slices report
                // the same one.
                if (slice.hasHit && uniqueHits.FindIndex( element => element.collider == slice.hit.collider ) == -1)
                {
                    uniqueHits.Add( slice.hit );
                }
            }

            foreach (var hit in uniqueHits)
            {
                var entity = hit.collider.GetComponentInParent<Entity>();
            }
        }

        private void LateUpdate()
        {

        }
    }
}
