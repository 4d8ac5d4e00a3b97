/*
 * Pauses the simulation and shows a copy of an entity's sprite that matches its size, pivot,
 * scale, flip and rotation, while hiding every renderer the entity lists. PreShutdown resumes the
 * simulation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class DeathPopup : Popup
    {
        [SerializeField]
        private RectTransform m_content;

        [SerializeField]
        private Image m_icon;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);
            Entity entity = data as Entity;
            VisualExt extension = entity.GetExtension<VisualExt>();
            if (extension != null)
            {
                // The first child SpriteRenderer is the default; a SpriteRenderer named
                // "DeathSprite" among the renderers replaces it.
                SpriteRenderer spriteRenderer = extension.Visual.GetComponentInChildren<SpriteRenderer>();
                var renderers = extension.Renderers;
                foreach (Renderer renderer in renderers)
                {
                    if (renderer is SpriteRenderer && renderer.name == "DeathSprite")
                    {
                        spriteRenderer = (renderer as SpriteRenderer);
                    }
                    renderer.enabled = false;
                }
                Sprite sprite = spriteRenderer.sprite;
                m_icon.sprite = sprite;
                m_icon.SetNativeSize();
                Vector2 size = sprite.rect.size;
                m_content.sizeDelta = size;
                Vector2 pivot = sprite.pivot;
                // The sprite pivot is in pixels; dividing by the rect size gives the normalized
                // pivot a RectTransform uses, so pivot (16, 0) on a 32x32 sprite gives (0.5, 0).
                Vector2 pivot2 = new Vector2(pivot.x / size.x, pivot.y / size.y);
                m_content.pivot = pivot2;
                m_content.localScale = spriteRenderer.transform.lossyScale;
                if (spriteRenderer.flipX)
                {
                    m_content.localScale = new Vector3(-m_content.localScale.x, m_content.localScale.y, m_content.localScale.z);
                }
                // The sprite's world Y rotation becomes a negated Z rotation in the UI.
                m_content.eulerAngles = new Vector3(0f, 0f, 0f - spriteRenderer.transform.eulerAngles.y);
            }
            Game.Instance.Simulation.Pause();
        }

        public void PreShutdown()
        {
            Game.Instance.Simulation.Unpause();
        }
    }
}
