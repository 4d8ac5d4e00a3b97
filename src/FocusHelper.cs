/*
 * Restores a chosen EventSystem selection each time the object is enabled, applying it in the
 * first LateUpdate after OnEnable. In Persist mode, disabling records whatever is selected at that
 * moment, so the next enable returns to it. In Reset mode the serialized focus is reused. After
 * selecting, the focused object's Animator is stepped by one frame's delta.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Landetor
{
  public class FocusHelper : MonoBehaviour
  {
    [SerializeField]
    private GameObject m_focus;
    [SerializeField]
    private FocusHelper.FocusBehavior m_behavior;
    private bool mNeedsUpdate;

    private void OnEnable()
    {
      this.mNeedsUpdate = true;
    }

    private void OnDisable()
    {
      if (this.m_behavior != FocusHelper.FocusBehavior.Persist)
        return;
      this.m_focus = EventSystem.current.currentSelectedGameObject;
    }

    private void LateUpdate()
    {
      // The flag stays set while m_focus is null, so the restore is retried every frame until a
      // focus object exists.
      if (!this.mNeedsUpdate || !((Object) this.m_focus != (Object) null))
        return;
      this.mNeedsUpdate = false;
      EventSystem.current.SetSelectedGameObject(this.m_focus, (BaseEventData) null);
      if (!this.m_focus.activeInHierarchy)
        return;
      Animator component = this.m_focus.GetComponent<Animator>();
      if (!((Object) component != (Object) null))
        return;
      component.Update(Time.deltaTime);
    }

    public enum FocusBehavior
    {
      Reset,
      Persist,
    }
  }
}
