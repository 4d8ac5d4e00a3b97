/*
 * Tracks one focused UIComponent among this object's children and moves focus between them by
 * direction. Setting focusedControl blurs the old control, focuses the new one, and raises a
 * FocusChanged UIEvent to handlers registered per event type. ChangeFocus picks the nearest
 * focusable child lying in the requested direction. ClickFocusedControl fires a Click on the
 * current control.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Landetor
{
  public class FocusManager : MonoBehaviour
  {
    [SerializeField]
    private UIComponent m_focusedControl;
    /// <summary>
    /// Holds one multicast delegate per UIEvent.EventType, indexed by the type's integer value.
    /// Register and unregister ignore types numbered 3 or higher.
    /// </summary>
    private FocusManager.EventHandler[] Events = new FocusManager.EventHandler[3];

    public void RegisterEvent(UIEvent.EventType type, FocusManager.EventHandler handler)
    {
      int index = (int) type;
      if (index >= this.Events.Length)
        return;
      FocusManager.EventHandler[] events = this.Events;
      events[index] = events[index] + handler;
    }

    public void UnregisterEvent(UIEvent.EventType type, FocusManager.EventHandler handler)
    {
      int index = (int) type;
      if (index >= this.Events.Length)
        return;
      FocusManager.EventHandler[] events = this.Events;
      events[index] = events[index] - handler;
    }

    public void FireEvent(UIEvent uiEvent)
    {
      int index = (int) uiEvent.Type;
      if (this.Events[index] == null)
        return;
      this.Events[index](uiEvent);
    }

    public UIComponent focusedControl
    {
      get
      {
        return this.m_focusedControl;
      }
      set
      {
        if ((Object) this.m_focusedControl != (Object) null)
          this.m_focusedControl.Blur();
        this.m_focusedControl = value;
        if ((Object) this.m_focusedControl != (Object) null)
          this.m_focusedControl.Focus();
        // The event fires even when the new value equals the old one, after that control has been
        // blurred and focused again.
        this.FireEvent((UIEvent) new UIEvent.FocusChanged());
      }
    }

    public void Initialize()
    {
    }

    public void Shutdown()
    {
    }

    private void Start()
    {
      // The inspector-assigned control is applied through the setter, so Focus() runs and
      // FocusChanged fires, but only if that control is focusable.
      if (!((Object) this.m_focusedControl != (Object) null) || !this.m_focusedControl.focusable)
        return;
      this.focusedControl = this.m_focusedControl;
    }

    public void ChangeFocus(Direction direction)
    {
      // A control must already be focused, because every direction test compares against its
      // position.
      List<UIComponent> candidates = this.GetComponentsInChildren<UIComponent>().ToList<UIComponent>();
      candidates.RemoveAll((System.Predicate<UIComponent>) (control =>
      {
        if (!control.focusable || (Object) control == (Object) this.m_focusedControl)
          return true;
        // Candidates on the wrong side, or exactly level with the focused control, are removed.
        // For example, North keeps only controls with a strictly greater y.
        switch (direction)
        {
          case Direction.North:
            return control.transform.position.y <= this.m_focusedControl.transform.position.y;
          case Direction.South:
            return control.transform.position.y >= this.m_focusedControl.transform.position.y;
          case Direction.East:
            return control.transform.position.x <= this.m_focusedControl.transform.position.x;
          case Direction.West:
            return control.transform.position.x >= this.m_focusedControl.transform.position.x;
          default:
            return true;
        }
      }));
      if (candidates.Count <= 0)
        return;
      // The distance difference is floored to an int, so 3.2 against 3.7 compares as -1 (lhs
      // first) while 3.7 against 3.2 compares as 0. Candidates that are a whole unit or more
      // closer always sort first.
      candidates.Sort((System.Comparison<UIComponent>) ((lhs, rhs) => Mathf.FloorToInt(Vector3.Distance(this.m_focusedControl.transform.position, lhs.transform.position) - Vector3.Distance(this.m_focusedControl.transform.position, rhs.transform.position))));
      this.focusedControl = candidates[0];
    }

    public void ClickFocusedControl()
    {
      // Fetches the first UIComponent on the focused control's GameObject and sends it a Click at
      // position zero.
      UIComponent component = this.focusedControl.GetComponent<UIComponent>();
      component.FireEvent(EventBinding.EventType.Click, new EventData(component, Vector2.zero));
    }

    public delegate void EventHandler(UIEvent uiEvent);
  }
}
