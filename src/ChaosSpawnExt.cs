/*
 * Hides one of five serialized objects when the entity raises a custom event named for that
 * colour, and shows all five again on chaos_reset. Initialize subscribes the handler to the
 * entity's Custom events, so nothing reacts until it has run.
 */
using UnityEngine;

namespace Landetor
{
    public class ChaosSpawnExt : Extension
    {
        [SerializeField]
        private GameObject m_white;
        [SerializeField]
        private GameObject m_green;
        [SerializeField]
        private GameObject m_blue;
        [SerializeField]
        private GameObject m_red;
        [SerializeField]
        private GameObject m_black;

        public override void Initialize()
        {
            base.Initialize();
            Entity.RegisterEvent(EntityEvent.EventType.Custom, OnCustomEvent);
        }

        private void OnCustomEvent(Entity target, EntityEvent entityEvent)
        {
            // The cast assumes every Custom-type event is an EntityEvent.Custom. Names not listed
            // in the switch fall through and change nothing.
            var e = entityEvent as EntityEvent.Custom;
            switch (e.Name)
            {
                case "chaos_white":
                    m_white.SetActive(false);
                    break;
                case "chaos_green":
                    m_green.SetActive(false);
                    break;
                case "chaos_blue":
                    m_blue.SetActive(false);
                    break;
                case "chaos_red":
                    m_red.SetActive(false);
                    break;
                case "chaos_black":
                    m_black.SetActive(false);
                    break;
                case "chaos_reset":
                    Reset();
                    break;
            }
        }

        /// <summary>
        /// Reactivates all five objects, including ones that were never hidden, so calling it twice
        /// gives the same result.
        /// </summary>
        private void Reset()
        {
            m_white.SetActive(true);
            m_green.SetActive(true);
            m_blue.SetActive(true);
            m_red.SetActive(true);
            m_black.SetActive(true);
        }
    }
}
