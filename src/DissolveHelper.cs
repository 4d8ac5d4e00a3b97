/*
 * Pushes a dissolve texture and amount into the material of a SpriteRenderer and/or Image on the
 * same object, but only while the override flag is set. Awake caches both components, gives the
 * Image its own material copy and applies once; Update then re-applies texture and value every
 * frame, and the Dissolve setter applies a changed value at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
  [DisallowMultipleComponent()]
  public class DissolveHelper : MonoBehaviour
  {
    [SerializeField]
    private bool m_override;
    [SerializeField]
    private Texture2D m_texture;
    [SerializeField]
    [Range(-0.2f, 1.2f)]
    private float m_dissolve;
    private SpriteRenderer m_spriteRenderer;
    private Image m_image;

    public float Dissolve
    {
      get
      {
        return m_dissolve;
      }
      set
      {
        // Skips the material write when the amount is unchanged.
        if (m_dissolve == value)
          return;
        m_dissolve = value;
        SetDissolveValue();
      }
    }

    private void Awake()
    {
      m_spriteRenderer = GetComponent<SpriteRenderer>();
      m_image = GetComponent<Image>();
      // The Image gets a material copy, so the values written below change only this object and
      // not a material shared with other Images.
      if ((Object) m_image != (Object) null)
        m_image.material = Instantiate(m_image.material);
      Update();
    }

    private void Update()
    {
      SetDissolveTexture();
      SetDissolveValue();
    }

    public void SetDissolveTexture()
    {
      // With override off nothing is written, so the material keeps whatever values it already
      // has.
      if (!m_override)
        return;
      if ((Object) m_spriteRenderer != (Object) null)
        m_spriteRenderer.material.SetTexture("_DissolveTex", (Texture) m_texture);
      if (!((Object) m_image != (Object) null))
        return;
      m_image.material.SetTexture("_DissolveTex", (Texture) m_texture);
    }

    public void SetDissolveValue()
    {
      if (!m_override)
        return;
      if ((Object) m_spriteRenderer != (Object) null)
        m_spriteRenderer.material.SetFloat("_DissolveVal", m_dissolve);
      if (!((Object) m_image != (Object) null))
        return;
      m_image.material.SetFloat("_DissolveVal", m_dissolve);
    }
  }
}
