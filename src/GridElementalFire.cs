/*
 * Adds fire particles to the elemental grid: Initialize creates one emitter copy per grid row from
 * a template and fixes a random pattern of which cells may emit. A cell emits one particle only
 * when it first becomes filled. Each frame, after the base expiry pass, every row's sub-emitter
 * gets a sorting order from its height on screen. Particles over cells outside the grid, or over
 * cells with a zero timer, have long remaining lifetimes cut short.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class GridElementalFire : GridElemental
    {
        [SerializeField]
        private ParticleSystem m_emitter;
        /// <summary>
        /// Added to every row's computed sorting order.
        /// </summary>
        [SerializeField]
        private int m_sortingFudge;
        /// <summary>
        /// Chance passed to Rand.Chance for each cell when the emit pattern is built.
        /// </summary>
        [SerializeField]
        private float m_chance = 0.5f;

        /// <summary>
        /// Indexed by row: mEmitters[y] and mSubEmitters[y] serve row y.
        /// </summary>
        private List<ParticleSystem> mEmitters = new List<ParticleSystem>();
        private List<ParticleSystemRenderer> mSubEmitters = new List<ParticleSystemRenderer>();
        protected bool[,] mEmitGrid;

        /// <summary>
        /// Scratch buffer sized to the template's maxParticles, so GetParticles can return every
        /// live particle of one emitter.
        /// </summary>
        private ParticleSystem.Particle[] mParticles;

        public override void Initialize()
        {
            if (!Initialized)
            {
                mEmitGrid = new bool[Width, Height];
                mParticles = new ParticleSystem.Particle[m_emitter.main.maxParticles];

                for (int aY = 0; aY < Height; aY++)
                {
                    ParticleSystem aEmitter = Instantiate(m_emitter, transform);
                    // The template needs a sub-emitter at index 0 that has a
                    // ParticleSystemRenderer.
                    ParticleSystem aSubEmitter = aEmitter.subEmitters.GetSubEmitterSystem(0);

                    mEmitters.Add(aEmitter);
                    mSubEmitters.Add(aSubEmitter.GetComponent<ParticleSystemRenderer>());
                }

                // The pattern is drawn once and stays fixed while the component lives.
                using (Rand.Scope aScope = new Rand.Scope(Rand.StateType.Default))
                {
                    for (int aX = 0; aX < Width; aX++)
                    {
                        for (int aY = 0; aY < Height; aY++)
                        {
                            mEmitGrid[aX, aY] = Rand.Chance(m_chance);
                        }
                    }
                }
            }

            base.Initialize();
        }

        /// <summary>
        /// Hides every cell and removes live particles, so a re-enabled grid starts empty.
        /// </summary>
        private void OnDisable()
        {
            Clear();

            foreach (var aEmitter in mEmitters)
            {
                aEmitter.Clear();
            }
        }

        protected override void Update()
        {
            base.Update();

            for (int aY = 0; aY < Height; aY++)
            {
                Vector3 aScreenPoint = Camera.main.WorldToViewportPoint(GetPosition(new Vector2Int(0, aY)));
                // Viewport y runs from 0 at the bottom to 1 at the top, so lower rows get higher
                // orders and draw in front. At y 0.25 on a 1080-pixel screen, the order is 810
                // plus m_sortingFudge.
                mSubEmitters[aY].sortingOrder = Mathf.FloorToInt(Screen.height * (1f - aScreenPoint.y)) + m_sortingFudge;

                int aCount = mEmitters[aY].GetParticles(mParticles);

                for (int aIndex = 0; aIndex < aCount; aIndex++)
                {
                    Vector2Int aCoordinate = GetCoordinate(mParticles[aIndex].position);

                    // A zero timer also covers cells filled with duration 0, so those lose their
                    // particles too, while negative durations keep them.
                    if (aCoordinate.x < 0 || aCoordinate.x >= Width || aCoordinate.y < 0 || aCoordinate.y >= Height || mTimeTracker[aCoordinate.x, aCoordinate.y] == 0)
                    {
                        // Only particles with more than a second left are cut, to a quarter
                        // second, so each particle is shortened at most once.
                        if (mParticles[aIndex].remainingLifetime > 1)
                        {
                            mParticles[aIndex].remainingLifetime = 0.25f;
                        }
                    }
                }

                // Writes back the edited lifetimes; the count keeps every particle.
                mEmitters[aY].SetParticles(mParticles, aCount);
            }
        }

        protected override void FillCoordinate(Vector2Int coordinate)
        {
            // Checked before the base adds the cell, so refilling a drawn cell emits nothing.
            if (!mFilledCoordinates.Contains(coordinate))
            {
                ParticleSystem.EmitParams aParams = new ParticleSystem.EmitParams()
                {
                    position = GetPosition(coordinate)
                };

                if (mEmitGrid[coordinate.x, coordinate.y])
                {
                    mEmitters[coordinate.y].Emit(aParams, 1);
                }
            }

            base.FillCoordinate(coordinate);
        }
    }
}
