/*
 * Lights a flat grid mesh with vertex colours and drives a halo camera's grey level from the
 * lights in the scene. Update eases a scalar brightness toward the sum of the registered light
 * brightnesses. A worker thread started in Awake adds each light's colour to the grid vertices,
 * handing work back and forth with the main thread through mThreadRunning. When that flag is
 * clear, LateUpdate publishes the last colours to the mesh, resets them to white, projects the
 * lights into grid space and sets the flag again. The worker then accumulates colours, clears the
 * flag and sleeps m_threadSleepTime milliseconds between checks.
 */
using UnityEngine;
using System;
using System.Threading;
using System.Collections.Generic;

namespace Landetor
{
	[RequireComponent(typeof(MeshFilter))]
	[RequireComponent(typeof(MeshRenderer))]
	public class LightView : MonoBehaviour
	{
        /// <summary>
        /// Carries a copy of the curve keys made on the main thread.
        /// </summary>
        private class ThreadData
        {
            public AnimationCurve lightCurve;
        }

        [SerializeField]
        private int m_threadSleepTime = 10;

        /// <summary>
        /// Grid extent in local units; it also scales light viewport points into grid space.
        /// </summary>
        [SerializeField]
        private Vector2 m_size;

        /// <summary>
        /// Cells per axis; the grid has one more vertex than cells along each axis.
        /// </summary>
        [SerializeField]
        private Vector2Int m_resolution;

        /// <summary>
        /// UV units per grid unit, divided by 100.
        /// </summary>
        [SerializeField]
        private Vector2 m_scale;

        /// <summary>
        /// Evaluated on distance over range; 0 gives the full light colour and 1 gives black.
        /// </summary>
        [SerializeField]
        private AnimationCurve m_lightCurve;

        [Range(0,1)]
        [SerializeField]
        private float m_minBrightness;

        [Range(0,1)]
        [SerializeField]
        private float m_brightness = 0.5f;

        [Range(0,1)]
        [SerializeField]
        private float m_maxBrightness = 1f;

        [SerializeField]
        private bool m_dark;

        [SerializeField]
        private Camera m_haloCamera;

        private Mesh mMesh;
        private Vector3[] mVertices;
        private Vector2[] mUVs;
        private int[] mTriangles;
        private Color[] mColors;
        /// <summary>
        /// Eased light contribution added to m_brightness in AdjustedBrightness.
        /// </summary>
        private float mLightBrightness;
        private List<LightExt> mLights;
        private List<LightExt> mLightsThread;
        private bool mThreadRunning;

        public float Brightness
        {
            get
            {
                return m_brightness;
            }
            set
            {
                m_brightness = Mathf.Clamp01(value);
            }
        }
        
        public float MinBrightness
        {
            get
            {
                return m_minBrightness;
            }
            set
            {
                m_minBrightness = Mathf.Clamp01(value);
            }
        }
        
        public float MaxBrightness
        {
            get
            {
                return m_maxBrightness;
            }
            set
            {
                m_maxBrightness = Mathf.Clamp01(value);
            }
        }
        
        public bool Dark
        {
            get
            {
                return m_dark;
            }
            set
            {
                m_dark = value;
            }
        }
        
        public float AdjustedBrightness
        {
            get
            {
                // For example, 0.5 plus 0.7 of light gives 1.2, which is clamped to a maximum of
                // 1.
                return Mathf.Clamp(m_brightness + mLightBrightness, m_minBrightness, m_maxBrightness);
            }
        }

        public Texture2D Texture1
        {
            get;
            set;
        }

        public Texture2D Texture2
        {
            get;
            set;
        }

        public void AddLight(LightExt light)
        {
            mLights.Add(light);
        }

        public void RemoveLight(LightExt light)
        {
            mLights.Remove(light);
        }

        void Awake()
        {
            // Builds the grid, and with it mColors, before the worker starts.
            GenerateGrid();
            mLights = new List<LightExt>();
            mLightsThread = new List<LightExt>();
            Thread thread = new Thread(ColorColumn);
            thread.Start(new ThreadData() { lightCurve = new AnimationCurve(m_lightCurve.keys) });
        }

        void Update()
        {
            // Frozen while paused, but steps use unscaled time, so the value moves one unit per
            // real second: from 0 to 0.6 takes 0.6 seconds.
            if(UnityEngine.Time.timeScale > 0f)
            {
                //Determine objective light brightness
                float objLight = 0f;
                // Dark removes all light contribution here, while the worker only shrinks ranges.
                if(!Dark)
                {
                    foreach(var light in mLights)
                    {
                        objLight += light.Disabled ? 0f : light.Brightness;
                    }
                }

                //Move lightBrightness towards objective light brightness
                if(mLightBrightness < objLight)
                {
                    mLightBrightness += Mathf.Min(objLight - mLightBrightness, UnityEngine.Time.unscaledDeltaTime);
                }
                else if(mLightBrightness > objLight)
                {
                    mLightBrightness -= Mathf.Min(mLightBrightness - objLight, UnityEngine.Time.unscaledDeltaTime);
                }

                m_haloCamera.backgroundColor = Color.Lerp(Color.black, Color.white, AdjustedBrightness);
            }
        }

        void ColorColumn(object data)
        {
            var threadData = data as ThreadData;
            var lightCurve = threadData.lightCurve;

            while(true)
            {
                if (mThreadRunning)
                {
                    foreach (var light in mLightsThread)
                    {
                        if(!light.Disabled && light.LightRange != 0f && light.LightIntensity != 0f)
                        {
                            // For example, range 4 with DarknessMultiplier 0.5 lights only within
                            // 2 units while Dark.
                            float lightRange = light.LightRange * (Dark ? light.DarknessMultiplier : 1f);
                            for(int j = 0; j < mColors.Length; j++)
                            {
                                // Light points and vertices both have z 0, so this is a flat
                                // distance on the grid.
                                float distance = Vector3.Distance(light.Point, mVertices[j]);
                                if (distance < lightRange)
                                {
                                    // Intensity scales the colour and the curve fades it toward
                                    // black, e.g. intensity 0.5 and curve 0.5 adds a quarter of
                                    // the light colour on top of the white base.
                                    var lightColor = Color.Lerp(Color.Lerp(Color.black, light.LightColor, light.LightIntensity), Color.black, Mathf.Clamp01(m_lightCurve.Evaluate(distance / lightRange)));
                                    mColors[j] += lightColor;
                                }
                            }
                        }
                    }
                    // Hands the colours back; LateUpdate will not touch mColors until this is
                    // false.
                    mThreadRunning = false;
                }
                Thread.Sleep(m_threadSleepTime);
            }
        }

        void LateUpdate()
        {
            // Runs only while the worker is idle, so the two threads do not use mColors at once.
            if(!mThreadRunning)
            {
                // Publishes the colours from the previous pass before resetting them to the white
                // base.
                mMesh.colors = mColors;
                for(int i = 0; i < mColors.Length; i++)
                {
                    mColors[i] = Color.white;
                }

                foreach(var light in mLights)
                {
                    //Convert light position to view coordinates
                    var lightPos = new Vector3(
                        light.transform.position.x,
                        light.transform.position.y,
                        light.transform.position.z + Mathf.Max(0f, light.transform.position.y / 2f));
                    light.Point = Camera.main.WorldToViewportPoint(lightPos + light.Offset);
                    // Viewport coordinates become grid units, e.g. (0.5, 0.25) with size (20, 10)
                    // gives (10, 2.5); scaling by a Vector2 sets z to 0.
                    light.Point = Vector3.Scale(light.Point, m_size);
                }

                // The thread reads its own copy of the light list, refreshed each pass.
                mLights.CopyTo(mLightsThread);
                mThreadRunning = true;
            }
        }

        public void GenerateGrid()
        {
            MeshFilter meshFilter = GetComponent<MeshFilter>();
            // Reuses the shared mesh if one is already assigned, clearing it first.
            if (meshFilter.sharedMesh == null) {
                meshFilter.sharedMesh = new Mesh();
                meshFilter.sharedMesh.name = name + " Mesh";
            }
            mMesh = meshFilter.sharedMesh;
            mMesh.Clear();

            mVertices = new Vector3[(m_resolution.x + 1) * (m_resolution.y + 1)];
            mUVs = new Vector2[mVertices.Length];
            // Vertices are row-major, so vertex (x, y) sits at index y * (resolution.x + 1) + x.
            for (int i = 0, y = 0; y <= m_resolution.y; y++) {
                for (int x = 0; x <= m_resolution.x; x++, i++) {
                    mVertices[i] = new Vector3(x * (m_size.x / m_resolution.x), y * (m_size.y / m_resolution.y));
                    mUVs[i] = new Vector2(x * (m_size.x / m_resolution.x)*m_scale.x/100f, y * (m_size.y / m_resolution.y)*m_scale.y/100f);
                }
            }

            mTriangles = new int[m_resolution.x * m_resolution.y * 6];
            // Two triangles per cell; the extra vi++ at each row end skips the last column, so
            // with resolution.x 2 the first cell uses 0, 3, 1 and 1, 3, 4.
            for (int ti = 0, vi = 0, y = 0; y < m_resolution.y; y++, vi++) {
                for (int x = 0; x < m_resolution.x; x++, ti += 6, vi++) {
                    mTriangles[ti] = vi;
                    mTriangles[ti + 3] = mTriangles[ti + 2] = vi + 1;
                    mTriangles[ti + 4] = mTriangles[ti + 1] = vi + m_resolution.x + 1;
                    mTriangles[ti + 5] = vi + m_resolution.x + 2;
                }
            }
            mMesh.vertices = mVertices;
            mMesh.triangles = mTriangles;
            mMesh.uv = mUVs;
            mMesh.RecalculateNormals();

            // Filled with white by LateUpdate before the first colour pass.
            mColors = new Color[mVertices.Length];
        }
    }
}
