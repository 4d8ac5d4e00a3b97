/*
 * Publishes the refraction camera's target texture, a visibility and a distortion strength as
 * global shader values, on enable and on every inspector edit, in edit mode as well as play mode.
 */
using UnityEngine;

namespace Landetor
{
    [ExecuteInEditMode]
    public class ScreenSpaceRefraction : MonoBehaviour
    {
        [SerializeField]
        private Camera m_camera = null;

        /// <summary>
        /// Range limits the inspector slider only; values set from code are not clamped.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float m_refractionVisibility = 0f;

        [SerializeField, Range(0f, 0.1f)]
        private float m_refractionMagnitude = 0f;

        private static int kGlobalTextureName = Shader.PropertyToID("_GlobalRefractionTex");
        private static int kGlobalVisibilityName = Shader.PropertyToID("_GlobalVisibility");
        private static int kGlobalMagnitudeName = Shader.PropertyToID("_GlobalRefractionMag");

        // Events

        private void OnEnable()
        {
            // Values are copied at this moment; later changes reach shaders only on the next
            // enable or edit.
            Shader.SetGlobalTexture(kGlobalTextureName, m_camera.targetTexture);
            Shader.SetGlobalFloat(kGlobalVisibilityName, m_refractionVisibility);
            Shader.SetGlobalFloat(kGlobalMagnitudeName, m_refractionMagnitude);
        }

        private void OnValidate()
        {
            Shader.SetGlobalTexture(kGlobalTextureName, m_camera.targetTexture);
            Shader.SetGlobalFloat(kGlobalVisibilityName, m_refractionVisibility);
            Shader.SetGlobalFloat(kGlobalMagnitudeName, m_refractionMagnitude);
        }
    }
}
