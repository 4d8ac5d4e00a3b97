/*
 * Remembers the sprite a SpriteRenderer had at Awake and puts it back every time the component is
 * enabled. This undoes sprite changes made while the object was active.
 */
using UnityEngine;

namespace Landetor
{
    public class SpriteRestorer : MonoBehaviour
    {
        private SpriteRenderer m_spriteRenderer;
        private Sprite m_sprite;

        private void Awake()
        {
            m_spriteRenderer = GetComponent<SpriteRenderer>();
            if (m_spriteRenderer != null)
            {
                m_sprite = m_spriteRenderer.sprite;
            }
        }

        /// <summary>
        /// Awake runs before the first OnEnable, so the stored sprite is already set on the initial
        /// enable.
        /// </summary>
        private void OnEnable()
        {
            if (m_spriteRenderer != null)
            {
                m_spriteRenderer.sprite = m_sprite;
            }
        }
    }
}
