/*
 * Replaces the particle renderer's material shader with an assigned shader on Awake. Before each
 * camera render, it feeds that shader the object's world position, lossy scale, and the current
 * camera's world-to-camera matrix and its inverse.
 */
using UnityEngine;

public class ScaledParticleRenderer : MonoBehaviour
{
    [HideInInspector]
    public Shader m_modifiedParticleShader;

    private ParticleSystemRenderer m_renderer;

    private void Awake()
    {
        m_renderer = GetComponent<ParticleSystemRenderer>();
        if (m_renderer != null)
        {
            // Reading material creates a per-renderer instance, so the shader swap affects only
            // this renderer.
            m_renderer.material.shader = m_modifiedParticleShader;
        }
        else
        {
            Debug.LogWarningFormat("ScaledParticleRenderer on object [{0}] has no required ParticleRenderer attached.", name);
        }
    }

    /// <summary>
    /// Unity calls this once for each camera that will render the object. Camera.current is
    /// therefore the camera about to draw, and the matrices are refreshed per camera.
    /// </summary>
    public void OnWillRenderObject()
    {
        if (m_renderer != null)
        {
            m_renderer.material.SetVector("_Center", transform.position);
            m_renderer.material.SetVector("_Scaling", transform.lossyScale);
            m_renderer.material.SetMatrix("_Camera", Camera.current.worldToCameraMatrix);
            m_renderer.material.SetMatrix("_CameraInv", Camera.current.worldToCameraMatrix.inverse);
        }
    }
}
