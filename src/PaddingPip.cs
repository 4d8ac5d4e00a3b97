/*
 * One padding point: Fill and Empty toggle the bar, Lose plays the particle effect, and each frame
 * the retaliation marker shows only while the bar is filled and the retaliation upgrade has any
 * level.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class PaddingPip : MonoBehaviour
    {
        [SerializeField]
        private Image m_bar;

        [SerializeField]
        private GameObject m_retaliationIndicator;

        [SerializeField]
        private ParticleSystem m_emitter;

        public void Fill()
        {
            m_bar.gameObject.SetActive(true);
        }

        public void Empty()
        {
            m_bar.gameObject.SetActive(false);
        }

        public void Lose()
        {
            m_emitter.Play();
        }

        void Update()
        {
            m_retaliationIndicator.SetActive((GameData.Instance.GetUpgradeValue(Upgrade.retaliation) > 0) && m_bar.gameObject.activeSelf);
        }
    }
}
