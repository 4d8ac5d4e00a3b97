/*
 * Runs shared visual effects: named one-shot particles, lightning bolts, freeze-frame and
 * slow-motion time changes, and the "disperse" effect that breaks a sprite into particles.
 * Particle systems whose owners go away are handed over with KillGracefully, parked under a pooled
 * SortingGroup that keeps their draw order, and then restored or destroyed in Update once their
 * particles die out. Disperse clones a sprite and renders the disperse camera into a texture.
 * OnPostRender later reads that texture back, colours the particles of an idle pooled emitter from
 * it, and dissolves the clone. Initialize must run before Disperse or KillGracefully, because it
 * creates the textures and both pools.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace Landetor
{
    public class FXManager : MonoBehaviour
    {
        /// <summary>
        /// Fixed size of the disperse emitter pool; no more are made after Initialize.
        /// </summary>
        private const int kDisperseEmitterCount = 25;
        /// <summary>
        /// Number of pooled sorting groups; if all of them hold a child, a handed-over emitter or
        /// slice keeps its current parent.
        /// </summary>
        private const int kSortingGroupCount = 500;
        /// <summary>
        /// Scratch list for Update, because entries cannot be removed from the map while it is
        /// being enumerated; being static, it is shared by every instance.
        /// </summary>
        private static List<ParticleSystem> sRecycledEmitters = new List<ParticleSystem>();

        #region FX
        [System.Serializable]
        public class FXData
        {
            public string name;
            public ParticleSystem emitter;
        }

        [SerializeField]
        private int m_freezeFrameCount = 8;

        [SerializeField]
        private float m_slowMotionScale = 0.25f;

        [SerializeField]
        private float m_slowMotionDuration = 1f;

        [SerializeField]
        private Transform m_container;

        [SerializeField]
        private DigitalRuby.ThunderAndLightning.LightningBoltPrefabScript m_lightningBolt;

        [SerializeField]
        private DigitalRuby.ThunderAndLightning.LightningBoltPrefabScript m_lightningBoltField;

        [SerializeField]
        private DigitalRuby.ThunderAndLightning.LightningBoltPrefabScript m_lightningBoltLarge;

        [SerializeField]
        private float m_fadeRate = 1f;

        [SerializeField]
        private ParticleSystem m_disperseEmitter;

        [SerializeField]
        private SpriteRenderer m_disperseTemplate;

        [SerializeField]
        private Camera m_disperseCamera;

        [SerializeField]
        private List<FXData> m_fx;
        #endregion

        /// <summary>
        /// Clones queued by Disperse this frame; OnPostRender consumes and clears them.
        /// </summary>
        private List<SpriteRenderer> mDisperseClones = new List<SpriteRenderer>();
        private List<ParticleSystem> mDisperseEmitters = new List<ParticleSystem>();

        private Rect mViewRect;
        /// <summary>
        /// Holds the camera rect's full width and height, which size both textures.
        /// </summary>
        private Vector2 mViewRectDownsampled;
        private RenderTexture mRenderTexture;
        private Texture2D mTexture;

        /// <summary>
        /// Emitters handed back with recycle set, mapped to the VisualExt that restores them once
        /// no particles remain.
        /// </summary>
        private Dictionary<ParticleSystem, VisualExt> mEmitterRecycleMap = new Dictionary<ParticleSystem, VisualExt>();
        /// <summary>
        /// Emitters that are destroyed once no particles remain.
        /// </summary>
        private List<ParticleSystem> mEmitterDestroyList = new List<ParticleSystem>();

        private List<SortingGroup> mSortingGroups = new List<SortingGroup>();

        public void Initialize()
        {
            // The render texture and readback texture are sized from the camera rect here, and
            // Disperse recreates them when the rect size changes.
            mViewRect = m_disperseCamera.pixelRect;
            mViewRectDownsampled = new Vector2(mViewRect.width, mViewRect.height);
            mRenderTexture = new RenderTexture((int)mViewRectDownsampled.x,
                (int)mViewRectDownsampled.y, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
            mTexture = new Texture2D((int)mViewRectDownsampled.x,
                (int)mViewRectDownsampled.y, TextureFormat.RGBA32, false, true);

            for (int i = 0; i < kDisperseEmitterCount; i++)
            {
                // Copies are parented to this object, so they share its lifetime.
                mDisperseEmitters.Add(Instantiate(m_disperseEmitter, transform));
            }

            for(int i = 0; i < kSortingGroupCount; i++)
            {
                // Empty children named SortingGroup1 to SortingGroup500.
                var go = new GameObject(string.Format("SortingGroup{0}", i + 1));
                go.transform.SetParent(transform);
                var sortingGroup = go.AddComponent<SortingGroup>();
                mSortingGroups.Add(sortingGroup);
            }
        }

        public void Shutdown()
        {

        }

        void Update()
        {
            // Phase one gives each finished emitter back to its VisualExt and turns playOnAwake
            // back on, reversing KillGracefully.
            foreach(var pair in mEmitterRecycleMap)
            {
                var emitter = pair.Key;
                if(!emitter.IsAlive())
                {
                    sRecycledEmitters.Add(emitter);
                    var visual = pair.Value;
                    visual.RestoreEmitter(emitter);
                    var main = emitter.main;
                    main.playOnAwake = true;
                }
            }
            foreach(var emitter in sRecycledEmitters)
            {
                mEmitterRecycleMap.Remove(emitter);
            }
            sRecycledEmitters.Clear();

            // Destroy takes effect later, so an emitter is still present here and RemoveAll below
            // drops exactly those just destroyed.
            foreach(var emitter in mEmitterDestroyList)
            {
                if(!emitter.IsAlive())
                {
                    Destroy(emitter.gameObject);
                }
            }
            mEmitterDestroyList.RemoveAll(element => {
                return !element.IsAlive();
            });
        }

        public void ClearFX()
        {
            foreach(var pair in mEmitterRecycleMap)
            {
                pair.Key.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
            foreach(var emitter in mEmitterDestroyList)
            {
                emitter.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
            foreach(var fx in m_fx)
            {
                fx.emitter.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
            // Stopped-and-cleared systems are no longer alive, so this call recycles or destroys
            // them right away instead of next frame.
            Update();
        }

        public bool KillGracefully(VisualExt visualExt, ParticleSystem emitter, bool recycle)
        {
            // With no live particles nothing is changed and false is returned; the caller keeps
            // the emitter.
            if(emitter.particleCount > 0)
            {
                if(recycle)
                {
                    // Indexer assignment, so a second hand-off of the same emitter replaces its
                    // VisualExt instead of adding a duplicate.
                    mEmitterRecycleMap[emitter] = visualExt;
                }
                else
                {
                    mEmitterDestroyList.Add(emitter);
                }

                foreach(var sortingGroup in mSortingGroups)
                {
                    // A group counts as free only while it has no children; the first free one
                    // takes the owner's sorting layer and order so the remaining particles keep
                    // drawing at the same depth.
                    if(sortingGroup.transform.childCount == 0)
                    {
                        sortingGroup.sortingLayerID = visualExt.Visual.sortingLayerID;
                        sortingGroup.sortingOrder = visualExt.Visual.sortingOrder;
                        // worldPositionStays keeps particles where they are on screen when the
                        // parent changes.
                        emitter.transform.SetParent(sortingGroup.transform, true);
                        break;
                    }
                }
                // Only emission stops; live particles finish their lifetime, which is what Update
                // waits for.
                emitter.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                var main = emitter.main;
                // Off while parked, and turned back on in Update when the emitter is recycled.
                main.playOnAwake = false;
                return true;
            }
            return false;
        }

        public void KillGracefully(VisualExt visualExt, BeamSlice slice)
        {
            if(visualExt != null)
            {
                foreach (var sortingGroup in mSortingGroups)
                {
                    if(sortingGroup.transform.childCount == 0)
                    {
                        sortingGroup.sortingLayerID = visualExt.Visual.sortingLayerID;
                        // Order adds the beam's own offset, e.g. a visual at 10 with a line at 2
                        // gives 12.
                        sortingGroup.sortingOrder = visualExt.Visual.sortingOrder + slice.LineRenderer.sortingOrder;
                        slice.transform.SetParent(sortingGroup.transform, true);
                        break;
                    }
                }
            }
            // Runs even with no visual, in which case the slice stays under its parent.
            slice.Shutdown();
        }

        public bool Emit(string name, Vector3 position, float scale = 1f)
        {
            foreach(var fx in m_fx)
            {
                if(fx.name == name)
                {
                    var emitParams = new ParticleSystem.EmitParams()
                    {
                        position = position,
                        startSize = fx.emitter.main.startSizeMultiplier * scale
                    };
                    // One particle per call, at a world position; returns false when no entry has
                    // this name.
                    fx.emitter.Emit(emitParams, 1);
                    return true;
                }
            }
            return false;
        }

        public void Disperse(SpriteRenderer renderer, int sortingLayerID, int sortingOrder)
        {
            mViewRect = m_disperseCamera.pixelRect;
            mViewRectDownsampled = new Vector2(
                mViewRect.width, mViewRect.height);
            // Recreates both textures only when the camera's pixel size has changed since the last
            // call.
            if(mRenderTexture.width != (int)mViewRectDownsampled.x || mRenderTexture.height != (int)mViewRectDownsampled.y)
            {
                // The camera's target is cleared before the texture it points at is released and
                // destroyed.
                m_disperseCamera.targetTexture = null;
                mRenderTexture.Release();
                Destroy(mRenderTexture);
                Destroy(mTexture);
                mRenderTexture = new RenderTexture((int)mViewRectDownsampled.x,
                    (int)mViewRectDownsampled.y, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
                mTexture = new Texture2D((int)mViewRectDownsampled.x,
                    (int)mViewRectDownsampled.y, TextureFormat.RGBA32, false, true);
            }

            var clone = Instantiate(m_disperseTemplate,
                renderer.transform.position, renderer.transform.rotation, m_container);
            // Copies world scale into local scale so that the clone, under m_container, is drawn
            // at the size of the source.
            clone.transform.localScale = renderer.transform.lossyScale;
            clone.sprite = renderer.sprite;
            clone.sortingLayerID = sortingLayerID;
            clone.sortingOrder = sortingOrder;

            mDisperseClones.Add(clone);

            m_disperseCamera.targetTexture = mRenderTexture;
            // Renders now, so the texture holds the clone when OnPostRender reads it back.
            m_disperseCamera.Render();
        }

        Vector2 ClampDownsampleParticlePos(Vector2 position)
        {
            // Keeps a one-pixel margin inside the view, e.g. on a 1920-wide rect x -5 becomes 1
            // and x 1925 becomes 1919.
            return new Vector2(
                Mathf.Clamp(position.x, 1f, mViewRect.width - 1f),
                Mathf.Clamp(position.y, 1f, mViewRect.height - 1f));
        }

        /// <summary>
        /// Unity calls this only when the component sits on a camera. The clones queued during the
        /// frame are processed here.
        /// </summary>
        void OnPostRender()
        {
            foreach(var clone in mDisperseClones)
            {
                var cachedTarget = RenderTexture.active;
                // ReadPixels copies from the active render texture, so it is swapped in and then
                // restored.
                RenderTexture.active = mRenderTexture;
                mTexture.ReadPixels(mViewRect, 0, 0, false);
                mTexture.Apply();
                RenderTexture.active = cachedTarget;

                ParticleSystem disperse = null;
                // Only idle emitters are used; when all 25 are playing the clone is not dispersed
                // and is destroyed at once.
                foreach(var d in mDisperseEmitters)
                {
                    if(!d.isPlaying)
                    {
                        disperse = d;
                        break;
                    }
                }
                if(disperse != null)
                {
                    disperse.transform.position = clone.transform.position;
                    // Fills the emitter to capacity, then reads the particles back to set each
                    // one's colour from the sprite beneath it.
                    disperse.Emit(disperse.main.maxParticles);
                    var particles = new ParticleSystem.Particle[disperse.main.maxParticles];
                    int count = disperse.GetParticles(particles);

                    for(int i = 0; i < count; i++)
                    {
                        // Screen pixel coordinates index the read-back texture directly.
                        Vector2 viewportPos = m_disperseCamera.WorldToScreenPoint(particles[i].position);
                        viewportPos = ClampDownsampleParticlePos(viewportPos);
                        var color = mTexture.GetPixel((int)viewportPos.x, (int)viewportPos.y);

                        // Pixels that are not fully opaque end the particle, so only the sprite's
                        // shape keeps particles, each in the colour of its pixel.
                        if(color.a < 1f)
                        {
                            particles[i].remainingLifetime = 0f;
                        }
                        else
                        {
                            particles[i].startColor = (Color32)color;
                        }
                    }
                    disperse.SetParticles(particles, count);

                    var dissolveHelper = clone.GetComponent<DissolveHelper>();
                    // Tweens the clone's Dissolve value to -0.2 over m_fadeRate seconds, then
                    // destroys the clone.
                    DOTween.To(() => { return dissolveHelper.Dissolve; }, x => dissolveHelper.Dissolve = x, -0.2f, m_fadeRate).OnComplete(() => {
                        Destroy(clone.gameObject);
                    });
                }
                else
                {
                    Destroy(clone.gameObject);
                }
            }
            mDisperseClones.Clear();
        }

        public void Zap(GameObject source, GameObject destination, Vector3 sourceOffset, Vector3 destinationOffset, Color color)
        {
            // Each bolt kind is one shared prefab script, so every call overwrites the previous
            // endpoints and colour before triggering.
            m_lightningBolt.GlowTintColorOverride = color;
            m_lightningBolt.Source = source;
            m_lightningBolt.SourceOffset = sourceOffset;

            m_lightningBolt.Destination = destination;
            m_lightningBolt.DestinationOffset = destinationOffset;

            m_lightningBolt.Trigger();
        }

        public void ZapField(GameObject source, GameObject destination, Vector3 sourceOffset, Vector3 destinationOffset, Color color)
        {
            m_lightningBoltField.GlowTintColorOverride = color;
            m_lightningBoltField.Source = source;
            m_lightningBoltField.SourceOffset = sourceOffset;

            m_lightningBoltField.Destination = destination;
            m_lightningBoltField.DestinationOffset = destinationOffset;

            m_lightningBoltField.Trigger();
        }

        public void ZapLarge(GameObject source, GameObject destination, Vector3 sourceOffset, Vector3 destinationOffset, int sortingFudge, Color color)
        {
            m_lightningBoltLarge.GlowTintColorOverride = color;
            m_lightningBoltLarge.Source = source;
            m_lightningBoltLarge.SourceOffset = sourceOffset;

            m_lightningBoltLarge.Destination = destination;
            m_lightningBoltLarge.DestinationOffset = destinationOffset;

            var viewportPos = Camera.main.WorldToViewportPoint(destination.transform.position);
            // Orders by the destination's distance from the top of the screen: viewport y 0.25 on
            // a 1080-pixel screen gives floor(810) plus sortingFudge, so lower targets draw on
            // top.
            m_lightningBoltLarge.SortOrderInLayer = Mathf.FloorToInt(Screen.height * (1f - viewportPos.y)) + sortingFudge;

            m_lightningBoltLarge.Trigger();
        }

        public void FreezeFrame(int frameCount)
        {
            var cachedFrameCount = frameCount > 0 ? frameCount : m_freezeFrameCount;
            StartCoroutine(FreezeFrameCoroutine(cachedFrameCount));
        }

        /// <summary>
        /// yield return null resumes on the next frame even at time scale 0, so this counts real
        /// frames.
        /// </summary>
        IEnumerator FreezeFrameCoroutine(int frameCount)
        {
            // When already paused nothing happens, so a freeze cannot store 0 as the rate to bring
            // back.
            if(Time.timeScale != 0f)
            {
                float temp = Time.timeScale;
                Time.timeScale = 0f;
                for(int i = 0; i < frameCount; i++)
                {
                    yield return null;
                }
                // The old scale comes back only if nothing else changed it during the freeze.
                if(Time.timeScale == 0f)
                {
                    Time.timeScale = temp;
                }
            }
        }

        /// <summary>
        /// Slows time to m_slowMotionScale of its current rate for m_slowMotionDuration real
        /// seconds. As with the freeze, nothing happens while paused, and the old rate comes back
        /// only if nothing else changed the time scale meanwhile.
        /// </summary>
        public void SlowMotion()
        {
            StartCoroutine(SlowMotionCoroutine());
        }

        IEnumerator SlowMotionCoroutine()
        {
            if(Time.timeScale != 0f)
            {
                float temp = Time.timeScale;
                float slow = temp * m_slowMotionScale;
                Time.timeScale = slow;
                // Real-time wait, because a scaled wait would be stretched by the slow-down
                // itself.
                yield return new WaitForSecondsRealtime(m_slowMotionDuration);
                if(Time.timeScale == slow)
                {
                    Time.timeScale = temp;
                }
            }
        }
    }
}
