/*
 * Shows which of five tokens have been discovered. A token's object is active when that token is
 * discovered, each pair object is active when both of its tokens are, and the runes grow more
 * opaque with each discovery. Discovery is read only in Initialize, so later discoveries show up
 * only when Initialize runs again.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;

namespace Landetor
{
    public class GateExt : Extension
    {
        [SerializeField]
        ItemData m_seltToken;
        [SerializeField]
        ItemData m_mortarToken;
        [SerializeField]
        ItemData m_nooriToken;
        [SerializeField]
        ItemData m_ponzuToken;
        [SerializeField]
        ItemData m_seerToken;

        [SerializeField]
        GameObject m_selt;
        [SerializeField]
        GameObject m_mortar;
        [SerializeField]
        GameObject m_noori;
        [SerializeField]
        GameObject m_ponzu;
        [SerializeField]
        GameObject m_seer;

        /// <summary>
        /// Ten pair objects, one for every combination of two of the five tokens.
        /// </summary>
        [SerializeField]
        GameObject m_seltMortar;
        [SerializeField]
        GameObject m_seltNoori;
        [SerializeField]
        GameObject m_seltPonzu;
        [SerializeField]
        GameObject m_seltSeer;
        [SerializeField]
        GameObject m_mortarNoori;
        [SerializeField]
        GameObject m_mortarPonzu;
        [SerializeField]
        GameObject m_mortarSeer;
        [SerializeField]
        GameObject m_nooriPonzu;
        [SerializeField]
        GameObject m_nooriSeer;
        [SerializeField]
        GameObject m_ponzuSeer;

        [SerializeField]
        SpriteRenderer m_runes;

        public override void Initialize()
        {
            bool selt = m_seltToken.IsDiscovered;
            bool mortar = m_mortarToken.IsDiscovered;
            bool noori = m_nooriToken.IsDiscovered;
            bool ponzu = m_ponzuToken.IsDiscovered;
            bool seer = m_seerToken.IsDiscovered;

            m_selt.SetActive(selt);
            m_mortar.SetActive(mortar);
            m_noori.SetActive(noori);
            m_ponzu.SetActive(ponzu);
            m_seer.SetActive(seer);

            // A pair needs both of its tokens; e.g. with only selt and noori discovered,
            // m_seltNoori is the only active pair.
            m_seltMortar.SetActive(selt && mortar);
            m_seltNoori.SetActive(selt && noori);
            m_seltPonzu.SetActive(selt && ponzu);
            m_seltSeer.SetActive(selt && seer);
            m_mortarNoori.SetActive(mortar && noori);
            m_mortarPonzu.SetActive(mortar && ponzu);
            m_mortarSeer.SetActive(mortar && seer);
            m_nooriPonzu.SetActive(noori && ponzu);
            m_nooriSeer.SetActive(noori && seer);
            m_ponzuSeer.SetActive(ponzu && seer);

            // Alpha adds 0.2 per discovered token, from 0 with none to 1 with all five; three
            // discovered gives 0.6.
            m_runes.color = new Color(1, 1, 1, (selt ? 0.2f : 0) + (mortar ? 0.2f : 0) + (noori ? 0.2f : 0) + (ponzu ? 0.2f : 0) + (seer ? 0.2f : 0));
        }
    }
}
