/*
 * Keeps the halo camera rendering into a texture sized to the screen divided by a power of two,
 * rebuilding it whenever the screen size changes.
 */
using UnityEngine;

namespace Landetor
{
    public class HaloScaler : MonoBehaviour
    {
        [SerializeField]
        private Camera m_haloCamera = null;

        [SerializeField]
        private int m_downresFactor = 0;

        // Variables

        private Vector2 mScreenSize = Vector2.zero;

        // Events

        private void Update()
        {
            // The stored size starts at zero, so the first Update always builds a texture.
            if (Screen.width != mScreenSize.x || Screen.height != mScreenSize.y)
            {
                mScreenSize = new Vector2(Screen.width, Screen.height);

                Camera halo_cam = m_haloCamera;
                // Each shift halves a side: 1920x1080 with a factor of 2 gives 480x270.
                RenderTexture rt = new RenderTexture(Screen.width >> m_downresFactor, Screen.height >> m_downresFactor, 0)
                {
                    name = "Dynamic Halo Texture",
                    format = RenderTextureFormat.ARGB32
                };
                rt.filterMode = FilterMode.Point;
                rt.wrapMode = TextureWrapMode.Clamp;
                rt.autoGenerateMips = false;
                halo_cam.targetTexture = rt;
            }
        }
    }
}
