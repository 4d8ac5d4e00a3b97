/*
 * Drives a beam from a Start entity to an End entity, built from BeamSlice children that Setup
 * creates. Each Process passes End to the slices and gathers their hits. Once a hitting slice is
 * warmed up, it fires Triggers events for hit entities and spawns refracted sub-beams off hit
 * entities that carry a RefractExt. PostProcess places the beam and its emitters, and destroys the
 * beam once either endpoint is shut down or dead. Shutdown destroys every sub-beam.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class BeamExt : Extension
    {
        [SerializeField]
        bool m_autoSortOrder = false;
        [SerializeField]
        int m_sliceCount;
        [SerializeField]
        float m_hitInterval;
        [SerializeField]
        BeamSlice m_slicePrefab;
        [SerializeField]
        LayerMask m_layerMask;

        [Header("Size Tuning")]
        [SerializeField]
        float m_width = 1f;
        [SerializeField]
        float m_widthMultiplier = 1f;
        [SerializeField]
        float m_offsetMultiplier = 1f;

        [SerializeField]
        ParticleSystem m_startEmitter;
        [SerializeField]
        ParticleSystem m_endEmitter;
        [SerializeField]
        float m_startOffset;
        [SerializeField]
        float m_endOffset;
        [SerializeField]
        Material m_endEmitterMaterial;

        /// <summary>
        /// Endpoint prefab loaded once in Initialize and shared by every BeamExt; each refracted
        /// sub-beam ends at a spawned copy of it.
        /// </summary>
        static Entity kGenericEndpoint;

        float mHitTimer;

        /// <summary>
        /// Hits of the current frame across all slices; being a set, a hit equal to one already
        /// added is kept once.
        /// </summary>
        HashSet<BeamSlice.BeamHit> mHits = new HashSet<BeamSlice.BeamHit>();
        List<BeamSlice> mSlices = new List<BeamSlice>();

        Material mEndPointMaterial;
        ParticleSystemRenderer mEndPointRenderer;

        /// <summary>
        /// Maps each refracting entity this beam has hit to the sub-beam entities spawned for it,
        /// one per refract direction.
        /// </summary>
        Dictionary<Entity, List<Entity>> mSubBeams = new Dictionary<Entity, List<Entity>>();

        /// <summary>
        /// Static scratch lists shared by all beams: sEntityHits gathers hit entities until the
        /// sub-beam cleanup in Process clears it, and sDestroyedSubBeams holds keys to remove after
        /// mSubBeams is iterated.
        /// </summary>
        static List<Entity> sEntityHits = new List<Entity>();
        static List<Entity> sDestroyedSubBeams = new List<Entity>();

        public bool AutoSortOrder
        {
            get { return m_autoSortOrder; }
            set { m_autoSortOrder = value; }
        }
        public LayerMask LayerMask { get { return m_layerMask; } }
        public float StartOffset { get { return m_startOffset; } }
        public float EndOffset { get { return m_endOffset; } }
        public Entity Start { get; set; }
        public Entity End { get; set; }
        public float Width { get { return m_width; } }
        /// <summary>
        /// Scales the start emitter's particle size and the start offset from the width; e.g. width
        /// 2 with multipliers 1.5 and 0.5 gives size 3 and offset 1.
        /// </summary>
        public void SetWidth(float width)
        {
            m_width = width;
            ParticleSystem.MainModule pms = m_startEmitter.main;
            pms.startSizeMultiplier = m_width * m_widthMultiplier;
            m_startOffset = m_width * m_offsetMultiplier;
        }

        public override void Initialize()
        {
            if (kGenericEndpoint == null)
                kGenericEndpoint = Resources.Load<Entity>("Entities/Effects/BeamEndPoint");
            mEndPointRenderer = m_endEmitter.GetComponent<ParticleSystemRenderer>();
            mEndPointMaterial = mEndPointRenderer.sharedMaterial;
        }

        public override void Setup()
        {
            for (int i = 0; i < m_sliceCount; ++i)
            {
                BeamSlice beam = Instantiate(m_slicePrefab);
                beam.transform.SetParent(transform, false);
                beam.Beam = this;

                mSlices.Add(beam);
            }
        }

        public override void Process()
        {
            mHitTimer -= Time.deltaTime;

            bool warmedUp = false;

            mHits.Clear();

            foreach (var slice in mSlices)
            {
                slice.End = End;

                if (slice.Hit != null)
                {
                    mHits.Add(slice.Hit.Value);

                    warmedUp |= slice.WarmedUp;
                }
            }

            // Hits count only once some hitting slice is warmed up. If there are hits but no slice
            // is warmed up, the sub-beam cleanup below is skipped as well.
            if(mHits.Count > 0 & warmedUp)
            {
                foreach (var hit in mHits)
                {
                    var entity = hit.collider.GetComponentInParent<Entity>();
                    if (entity != null)
                    {
                        // When a second material is set, hits on entities with a Player switch the
                        // end emitter to it, and other hits restore the material captured in
                        // Initialize. With none set, the material is left as is.
                        if (m_endEmitterMaterial != null)
                        {
                            if (entity.Player == null)
                            {
                                mEndPointRenderer.sharedMaterial = mEndPointMaterial;
                            }
                            else
                            {
                                mEndPointRenderer.sharedMaterial = m_endEmitterMaterial;
                            }
                        }

                        sEntityHits.Add(entity);

                        var refract = entity.GetExtension<RefractExt>();
                        // Refracting is set before spawning, so while it stays set this entity
                        // spawns sub-beams only once, even when several slices or beams hit it.
                        if (refract != null && !refract.Refracting)
                        {
                            refract.Refracting = true;
                            
                            List<Entity> subBeams;
                            if(!mSubBeams.TryGetValue(entity, out subBeams))
                            {
                                subBeams = new List<Entity>();
                                mSubBeams.Add(entity, subBeams);

                                foreach (var dir in refract.Directions)
                                {
                                    // Each sub-beam is a copy of this beam's prefab with the same
                                    // Owner. It starts at the refracting entity and ends at an
                                    // endpoint spawned at dir times refract.Distance in that
                                    // entity's local space.
                                    var extra = Simulation.Spawn(this.Entity.Prefab, Vector3.zero, Quaternion.identity, -1, Owner);
                                    var beam = extra.GetExtension<BeamExt>();
                                    if (beam != null)
                                    {
                                        beam.AutoSortOrder = true;
                                        beam.Start = entity;
                                        beam.End = Simulation.Spawn(kGenericEndpoint, entity.transform.TransformPoint(dir * refract.Distance), Quaternion.identity, -1);
                                    }
                                    subBeams.Add(extra);
                                }
                            }
                        }

                        // The first hit entity that finds the timer expired resets it, so at most
                        // one Triggers event fires per interval. With m_hitInterval 0.5, the next
                        // wait is drawn from Rand.Range over 0.45 to 0.55 seconds.
                        if (mHitTimer <= 0)
                        {
                            mHitTimer = Rand.Range(m_hitInterval - m_hitInterval * 0.1f, m_hitInterval + m_hitInterval * 0.1f);
                            Entity.FireEvent(new EntityEvent.Triggers(hit.point, entity));
                        }
                    }
                }

            }

            // Runs when nothing is hit or a hitting slice is warmed up. Sub-beams of refracting
            // entities that were not hit are destroyed, and their keys are collected first because
            // mSubBeams cannot change while it is enumerated.
            if (mHits.Count == 0 || warmedUp)
            {
                foreach(var kit in mSubBeams)
                {
                    if (!sEntityHits.Contains(kit.Key))
                    {
                        foreach (var e in kit.Value)
                            Simulation.Destroy(e);
                        sDestroyedSubBeams.Add(kit.Key);
                    }
                }
                foreach(var destroyedEntity in sDestroyedSubBeams)
                    mSubBeams.Remove(destroyedEntity);

                sEntityHits.Clear();
                sDestroyedSubBeams.Clear();

            }
        }
        
        public override void PostProcess()
        {
            // The emitters face each other, and each is moved its offset from its own endpoint
            // toward the other. If there are hits, the end emitter then jumps to a hit point, the
            // last one enumerated when there are several.
            transform.position = Start.Position;
            m_startEmitter.transform.LookAt(End.Position);
            m_endEmitter.transform.LookAt(Start.Position);

            m_startEmitter.transform.position = Vector3.MoveTowards(Start.Position, End.Position, m_startOffset);
            m_endEmitter.transform.position = Vector3.MoveTowards(End.Position, Start.Position, m_endOffset);
            foreach (var hit in mHits)
                m_endEmitter.transform.position = hit.point;
            
            // Sub-beams set this, so they draw one sorting order above their Start entity's
            // visual.
            if(m_autoSortOrder)
            {
                var startVisual = Start.GetExtension<VisualExt>();
                var thisVisual = this.Entity.GetExtension<VisualExt>();
                if(startVisual != null & thisVisual != null)
                {
                    thisVisual.Visual.sortingOrder = startVisual.Visual.sortingOrder + 1;
                }
            }

            if (Start.IsShutdown || End.IsShutdown || !Start.Alive || !End.Alive)
            {
                Simulation.Destroy(this.Entity);
            }
        }

        public override void Shutdown()
        {
            // Slices are passed to FxManager.KillGracefully with this entity's VisualExt instead
            // of being destroyed directly.
            foreach(var kit in mSubBeams)
            {
                foreach (var sub in kit.Value)
                    Simulation.Destroy(sub);
            }
            mSubBeams.Clear();

            var vis = this.Entity.GetExtension<VisualExt>();
            foreach (var s in mSlices)
            {
                Game.Instance.FxManager.KillGracefully(vis, s);
            }
            mSlices.Clear();
        }
    }
}
