/*
 * Publishes reflection settings as global shader values: the camera's target texture, a
 * displacement texture and strength, and three tint colors. SetGlobalVars pushes them all at Start
 * and again whenever a field is edited in the inspector, and ExecuteInEditMode makes this happen
 * in the editor too, so every material reading these globals sees the same values.
 */
using UnityEngine;

namespace Landetor
{
    [ExecuteInEditMode]
    public class ScreenSpaceReflection : MonoBehaviour
    {
        [SerializeField]
        private Camera m_camera = null;

        [SerializeField]
        private Texture2D m_displacementTexture = null;

        [SerializeField]
        private float m_displacementMagnitude = 0.012f;

        [SerializeField]
        private Color m_waterReflectionColor;

        [SerializeField]
        private Color m_oilReflectionColor;

        [SerializeField]
        private Color m_marbleReflectionColor;

        /// <summary>
        /// Property IDs are resolved once per type; each string must match the name the shaders
        /// declare.
        /// </summary>
        private static int kGlobalTextureName = Shader.PropertyToID("_GlobalReflectiveTex");
        private static int kGlobalDisplacementTextureName = Shader.PropertyToID("_GlobalDisplacementTex");
        private static int kGlobalDisplacementMagnitudeName = Shader.PropertyToID("_GlobalDisplacemenMagnitude");
        private static int kGlobalWaterReflectionColorName = Shader.PropertyToID("_GlobalWaterReflectionColor");
        private static int kGlobalOilReflectionColorName = Shader.PropertyToID("_GlobalOilReflectionColor");
        private static int kGlobalMarbleReflectionColorName = Shader.PropertyToID("_GlobalMarbleReflectionColor");

        // Events

        private void Start()
        {
            SetGlobalVars();
        }

        private void OnValidate()
        {
            SetGlobalVars();
        }

        // Methods

        private void SetGlobalVars()
        {
            // The texture is read when this runs, so a target texture assigned to the camera later
            // is not published until SetGlobalVars runs again.
            Shader.SetGlobalTexture(kGlobalTextureName, m_camera.targetTexture);
            Shader.SetGlobalTexture(kGlobalDisplacementTextureName, m_displacementTexture);
            Shader.SetGlobalFloat(kGlobalDisplacementMagnitudeName, m_displacementMagnitude);
            Shader.SetGlobalColor(kGlobalWaterReflectionColorName, m_waterReflectionColor);
            Shader.SetGlobalColor(kGlobalOilReflectionColorName, m_oilReflectionColor);
            Shader.SetGlobalColor(kGlobalMarbleReflectionColorName, m_marbleReflectionColor);
        }
    }
}
