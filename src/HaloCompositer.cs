/*
 * Post-render step on a camera: copies the scene image to the output, then draws the halo camera's
 * target texture over it through the halo material.
 */
using UnityEngine;

namespace Landetor
{
    public class HaloCompositer : MonoBehaviour
    {
        [SerializeField]
        private Camera m_haloCamera = null;

        [SerializeField]
        private Material m_haloMaterial = null;

        // Events

        private void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            Graphics.Blit(src, dest);
            Graphics.Blit(m_haloCamera.targetTexture, dest, m_haloMaterial);
        }
    }
}
