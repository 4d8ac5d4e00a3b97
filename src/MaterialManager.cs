/*
 * Supplies fresh copies of seven serialized template materials, so callers can change the copies
 * without touching the shared assets.
 */
namespace Landetor
{
    using System.Collections.Generic;

    using UnityEngine;

    public class MaterialManager : MonoBehaviour
    {
        [SerializeField] private Material m_default = null;
        [SerializeField] private Material m_reflection = null;
        [SerializeField] private Material m_outline = null;
        [SerializeField] private Material m_hsv = null;
        [SerializeField] private Material m_ramp = null;
        [SerializeField] private Material m_color = null;
        [SerializeField] private Material m_occlude = null;

        public void Initialize()
        {
        }

        public void Shutdown()
        {
        }

        /// <summary>
        /// Appends to the list without clearing it, adding seven new materials in a fixed order:
        /// default, reflection, outline, hsv, ramp, color, occlude. On an empty list each kind
        /// therefore lands at the same index every time. Every call allocates new instances.
        /// </summary>
        public void PopulateMaterials(List<Material> materials)
        {
            Material defaultMat = new Material(m_default);
            // The name is built from the copied material's string form with " (Instance)"
            // appended; the same pattern repeats for each copy below.
            defaultMat.name = string.Format("{0} (Instance)", defaultMat);
            materials.Add(defaultMat);

            Material reflectionMat = new Material(m_reflection);
            reflectionMat.name = string.Format("{0} (Instance)", reflectionMat);
            materials.Add(reflectionMat);

            Material outlineMat = new Material(m_outline);
            outlineMat.name = string.Format("{0} (Instance)", outlineMat);
            materials.Add(outlineMat);

            Material hsvMat = new Material(m_hsv);
            hsvMat.name = string.Format("{0} (Instance)", hsvMat);
            materials.Add(hsvMat);

            Material rampMat = new Material(m_ramp);
            rampMat.name = string.Format("{0} (Instance)", rampMat);
            materials.Add(rampMat);

            Material colorMat = new Material(m_color);
            colorMat.name = string.Format("{0} (Instance)", colorMat);
            materials.Add(colorMat);

            Material occludeMat = new Material(m_occlude);
            occludeMat.name = string.Format("{0} (Instance)", occludeMat);
            materials.Add(occludeMat);
        }
    }
}
