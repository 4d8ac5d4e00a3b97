/*
 * Arranges child transforms evenly on a circle and spins the ring one slot at a time with DOTween,
 * tracking which child is selected. Layout places child i at angle 2πi/n, and Update keeps each
 * child facing forward and scaled by depth. SpinCW and SpinCCW rotate this transform by one slot
 * while pulsing m_target's scale. A spin request is ignored while the previous rotation tween is
 * still playing.
 */
using DG.Tweening;
using UnityEngine;

namespace Landetor
{
  public class RadialLayoutGroup : MonoBehaviour
  {
    [SerializeField]
    private bool m_invert;
    [SerializeField]
    private float m_radius;
    [SerializeField]
    private float m_scale;
    [SerializeField]
    private float m_spinSpeed;
    [SerializeField]
    private Ease m_ease;
    [SerializeField]
    private Transform m_target;
    private int mSelectedIndex;
    private Tweener mTween;

    public GameObject SelectedItem
    {
      get
      {
        // Returns null if children were removed after the index was set.
        if (this.mSelectedIndex >= this.transform.childCount)
          return (GameObject) null;
        return this.transform.GetChild(this.mSelectedIndex).gameObject;
      }
    }

    public bool Invert
    {
      get
      {
        return this.m_invert;
      }
      // Unlike Radius, setting Invert does not call Layout, so it takes effect on the next Layout
      // call.
      set
      {
        this.m_invert = value;
      }
    }

    public float Radius
    {
      get
      {
        return this.m_radius;
      }
      set
      {
        this.m_radius = value;
        this.Layout();
      }
    }

    public void ClearSpin()
    {
      // The rotation tween is stopped where it is, while m_target's scale pulse is completed
      // first. The ring rotation is then reset, but mSelectedIndex keeps its value.
      DOTween.Kill((object) this.transform, false);
      DOTween.Kill((object) this.m_target, true);
      this.transform.rotation = Quaternion.identity;
    }

    public void SpinCW()
    {
      if (this.mTween != null && this.mTween.IsPlaying())
        return;
      if (this.transform.childCount > 0)
      {
        // Steps the index down by one, wrapped with Mod over the child count.
        this.mSelectedIndex = (this.mSelectedIndex - 1).Mod(this.transform.childCount);
        // A Yoyo loop run twice grows to m_scale over half the spin time and returns over the
        // other half.
        this.m_target.DOScale(this.m_scale, this.m_spinSpeed / 2f).SetLoops<Tweener>(2, LoopType.Yoyo);
        // Adds -360/n degrees about the local Z axis, so four children turn by -90°.
        this.mTween = this.transform.DORotate(Vector3.forward * (-360f / (float) this.transform.childCount), this.m_spinSpeed, RotateMode.LocalAxisAdd).SetEase<Tweener>(this.m_ease);
      }
    }

    public void SpinCCW()
    {
      if (this.mTween != null && this.mTween.IsPlaying())
        return;
      if (this.transform.childCount > 0)
      {
        this.mSelectedIndex = (this.mSelectedIndex + 1).Mod(this.transform.childCount);
        this.m_target.DOScale(this.m_scale, this.m_spinSpeed / 2f).SetLoops<Tweener>(2, LoopType.Yoyo);
        this.mTween = this.transform.DORotate(Vector3.forward * (360f / (float) this.transform.childCount), this.m_spinSpeed, RotateMode.LocalAxisAdd).SetEase<Tweener>(this.m_ease);
      }
    }

    private void Start()
    {
      this.Layout();
    }

    private void Update()
    {
      for (int index = 0; index < this.transform.childCount; ++index)
      {
        Transform child = this.transform.GetChild(index);
        // Makes each child face world +Z whatever the ring's rotation is.
        child.LookAt(child.position + Vector3.forward);
        // Scale shrinks with depth: z 0.6 gives 0.8, z -0.3 gives 1.1, and z 3 gives 0.
        child.localScale = Vector3.one * (float) (1.0 - (double) child.position.z / 3.0);
      }
    }

    public void Layout()
    {
      // With four children, radius 100 and no inversion, children land at (0,-100), (-100,0),
      // (0,100) and (100,0); inversion mirrors every position through the centre.
      float sign = this.m_invert ? 1f : -1f;
      // Max(1, …) prevents division by zero when there are no children; the loop then does not
      // run.
      float angleStep = 6.28318548f / (float) Mathf.Max(1, this.transform.childCount);
      for (int index = 0; index < this.transform.childCount; ++index)
      {
        Transform child = this.transform.GetChild(index);
        child.localPosition = new Vector3(Mathf.Sin(angleStep * (float) index) * this.m_radius * sign, Mathf.Cos(angleStep * (float) index) * this.m_radius * sign, 0.0f);
      }
      // Selection resets to child 0, the child placed first on the circle.
      this.mSelectedIndex = 0;
    }
  }
}
