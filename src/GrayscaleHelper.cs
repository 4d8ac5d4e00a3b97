/*
 * Writes a grayscale amount into the shader of a SpriteRenderer and/or Image on the same object
 * every frame. It writes the serialized value while override is set, and 0 otherwise. Awake gives
 * the Image its own material copy. The grayscale property only stores the value, which takes
 * effect on the next Update and only while override is on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
  [DisallowMultipleComponent()]
  public class GrayscaleHelper : MonoBehaviour
  {
    [SerializeField]
    private bool m_override;
    [SerializeField]
    private float m_grayscale;
    private SpriteRenderer m_spriteRenderer;
    private Image m_image;

    public float grayscale
    {
      get
      {
        return this.m_grayscale;
      }
      set
      {
        this.m_grayscale = value;
      }
    }

    private void Awake()
    {
      this.m_spriteRenderer = this.GetComponent<SpriteRenderer>();
      this.m_image = this.GetComponent<Image>();
      if ((Object) this.m_image != (Object) null)
        this.m_image.material = Object.Instantiate<Material>(this.m_image.material);
      // Applies the value once in Awake, before the first frame is drawn.
      this.Update();
    }

    private void Update()
    {
      this.SetGrayscale(this.m_override ? this.m_grayscale : 0.0f);
    }

    public void SetGrayscale(float grayscale)
    {
      if ((Object) this.m_spriteRenderer != (Object) null)
        this.m_spriteRenderer.material.SetFloat("_Grayscale", grayscale);
      if (!((Object) this.m_image != (Object) null))
        return;
      // materialForRendering is the material the Image actually draws with after material
      // modifiers have been applied.
      this.m_image.materialForRendering.SetFloat("_Grayscale", grayscale);
    }
  }
}
