/*
 * Scrolls the renderer's material texture offset along m_direction at m_speed.
 */
using UnityEngine;

public class TextureUVCycle : MonoBehaviour
{
    [SerializeField]
    private Vector2 m_direction;

    [SerializeField]
    private float m_speed = 1f;

    private Renderer m_renderer;

    private void Awake()
    {
        m_renderer = GetComponent<Renderer>();
    }

    private void Update()
    {
        float offset = Time.time * m_speed;
        // Each axis wraps with % 1. For example, direction (1,0), speed 1 and time 2.5 give an x
        // offset of 0.5.
        m_renderer.material.mainTextureOffset = new Vector2(m_direction.x * offset % 1f, m_direction.y * offset % 1f);
    }
}
