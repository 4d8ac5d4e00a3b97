/*
 * Describes one event hook: either a callback supplied in code, or a serialized target object plus
 * a component type name and method name that are resolved by reflection when the hook fires. Fire
 * prefers the callback, and the reflection path does nothing if the target, type or method cannot
 * be found.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Landetor
{
  [Serializable]
  public class EventBinding
  {
    /// <summary>
    /// This field is not serialized, so it is set only through the two-argument constructor.
    /// </summary>
    private EventBinding.Callback m_callback;
    [SerializeField]
    private EventBinding.EventType m_type;
    [SerializeField]
    private GameObject m_target;
    [SerializeField]
    private string m_componentTypeName;
    [SerializeField]
    private string m_componentMethodName;

    public EventBinding()
    {
    }

    public EventBinding(EventBinding.EventType type, EventBinding.Callback callback)
    {
      this.m_type = type;
      this.m_callback = callback;
    }

    public EventBinding.EventType type
    {
      get
      {
        return this.m_type;
      }
    }

    public void Fire(EventData eventData)
    {
      if (this.m_callback != null)
      {
        this.m_callback(eventData);
      }
      else
      {
        if (!((UnityEngine.Object) this.m_target != (UnityEngine.Object) null))
          return;
        // Type.GetType needs an assembly-qualified name unless the type lives in the calling
        // assembly or mscorlib.
        Type type = Type.GetType(this.m_componentTypeName);
        if (!(type != (Type) null))
          return;
        // The name must resolve to a public method that accepts a single EventData argument,
        // because Invoke passes exactly that.
        MethodInfo method = type.GetMethod(this.m_componentMethodName);
        if (!(method != (MethodInfo) null))
          return;
        method.Invoke((object) this.m_target.GetComponent(type), new object[1]
        {
          (object) eventData
        });
      }
    }

    public delegate void Callback(EventData eventData);

    public enum EventType
    {
      Click,
      Select,
      Deselect,
      ItemClick,
      MouseDown,
      MouseUp,
    }
  }
}
