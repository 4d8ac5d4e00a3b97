/*
 * Applies outline size and color to the shader of a SpriteRenderer and/or Image on the same object
 * every frame. It uses the serialized values while override is set, and size 0 with white
 * otherwise. mOutline and mOutlineColor cache the last values written, so materials are touched
 * only when a value changes. Components are looked up in Start, which runs before the first
 * Update.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
  [DisallowMultipleComponent()]
  public class OutlineHelper : MonoBehaviour
  {
    [SerializeField]
    private bool m_override;
    [SerializeField]
    private float m_outline;
    [SerializeField]
    private Color m_outlineColor = Color.white;
    private SpriteRenderer mSpriteRenderer;
    private Image mImage;
    /// <summary>
    /// Because the cache starts at 0 and white, an object whose override is off never writes
    /// anything, and its material keeps its own outline values.
    /// </summary>
    private float mOutline;
    private Color mOutlineColor = Color.white;

    private void Start()
    {
      this.mSpriteRenderer = this.GetComponent<SpriteRenderer>();
      this.mImage = this.GetComponent<Image>();
      if ((Object) this.mImage != (Object) null)
        this.mImage.material = Object.Instantiate<Material>(this.mImage.material);
    }

    private void Update()
    {
      this.SetOutline(this.m_override ? this.m_outline : 0.0f);
      this.SetOutlineColor(this.m_override ? this.m_outlineColor : Color.white);
    }

    public void SetOutline(float outline)
    {
      if ((double) this.mOutline == (double) outline)
        return;
      this.mOutline = outline;
      if ((Object) this.mSpriteRenderer != (Object) null)
        this.mSpriteRenderer.material.SetFloat("_OutlineSize", this.mOutline);
      if (!((Object) this.mImage != (Object) null))
        return;
      // When masking applies, GetModifiedMaterial can return a stencil variant rather than
      // mImage.material, whereas the color below is always written to mImage.material.
      this.mImage.GetModifiedMaterial(this.mImage.material).SetFloat("_OutlineSize", this.mOutline);
    }

    public void SetOutlineColor(Color color)
    {
      if (this.mOutlineColor == color)
        return;
      this.mOutlineColor = color;
      if ((Object) this.mSpriteRenderer != (Object) null)
        this.mSpriteRenderer.material.SetColor("_OutlineColor", this.mOutlineColor);
      if (!((Object) this.mImage != (Object) null))
        return;
      this.mImage.material.SetColor("_OutlineColor", this.mOutlineColor);
    }
  }
}
