using UnityEngine;

namespace Landetor
{
	public class FadeSprite : MonoBehaviour
	{
        [SerializeField]
        private float m_duration;
        [SerializeField]
        private SpriteRenderer m_sprite;
        [SerializeField]
        private Gradient m_gradient;
        
        private float m_timer;

		void Start()
		{
            // Shifts depth by half the height once, matching the offset used for other sprites.
            transform.position = new Vector3(
                transform.position.x,
                transform.position.y,
                transform.position.z + transform.position.y / 2f);
		}

        void Update()
        {
            m_sprite.color = m_gradient.Evaluate(m_timer / m_duration);
            // The timer advances in seconds and is compared to the duration,
            // so the sprite lives for m_duration and the gradient spans its full range.
            m_timer += Time.deltaTime;
            if(m_timer >= m_duration)
            {
                Destroy(gameObject);
            }
        }
	}
}
