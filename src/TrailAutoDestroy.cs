/*
 * Stop turns on the trail's autodestruct, so the TrailRenderer removes its GameObject once the
 * trail fades; the renderer is looked up in Start.
 */
using UnityEngine;

namespace Landetor
{
    public class TrailAutoDestroy : MonoBehaviour
    {
        private TrailRenderer m_trailRenderer;

        private void Start()
        {
            m_trailRenderer = GetComponent<TrailRenderer>();
        }

        public void Stop()
        {
            m_trailRenderer.autodestruct = true;
        }
    }
}
