/*
 * Carries the UI component that raised an event and the position passed with it.
 */
using UnityEngine;

namespace Landetor
{
  public class EventData
  {
    public UIComponent Component;
    public Vector2 Position;

    public EventData(UIComponent component, Vector2 position)
    {
      this.Component = component;
      this.Position = position;
    }
  }
}
