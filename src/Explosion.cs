/*
 * Cycles the renderer's "_ChannelFactor" red, green and blue weights on sine waves spaced a third
 * of m_wobblePeriod apart.
 */
using UnityEngine;

namespace Landetor
{
    public class Explosion : MonoBehaviour
    {
        [SerializeField]
        private float m_wobblePeriod = 2f;

        void Update()
        {
            var wobbleR = Mathf.Sin(Time.time / m_wobblePeriod * 2f * Mathf.PI) * 0.5f + 0.25f;
            var wobbleG = Mathf.Sin((Time.time / m_wobblePeriod + 1f / 3f) * 2f * Mathf.PI) * 0.5f + 0.25f;
            var wobbleB = Mathf.Sin((Time.time / m_wobblePeriod + 2f / 3f) * 2f * Mathf.PI) * 0.5f + 0.25f;

            // Three such shifted sines sum to zero, so the total is 0.75 and this factor is always
            // 4/3.
            var normalization = 1f / (wobbleR + wobbleG + wobbleB);

            wobbleR *= normalization;
            wobbleG *= normalization;
            wobbleB *= normalization;

            GetComponent<Renderer>().material.SetVector("_ChannelFactor", new Vector4(wobbleR, wobbleG, wobbleB, 0f));
        }
    }
}
