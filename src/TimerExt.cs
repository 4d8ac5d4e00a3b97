/*
 * Fires a Timer event at the entity's position each time game time plus m_offset crosses a
 * multiple of m_interval.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
   public class TimerExt : Extension
   {
      [Restorable, SerializeField]
      float m_interval = 1.0f;
      [Restorable]
      int mPrevious;
      [Restorable, SerializeField]
      float m_offset;

      public override void Process()
      {
         // For example, with interval 1 and offset 0.5, time 2.4 gives floor(2.9) = 2 and time 2.6
         // gives 3, so the event fires; a frame that skips several intervals still fires once.
         int current = Mathf.FloorToInt((Time.time + m_offset) / m_interval);
         if(current != mPrevious)
         {
            Entity.FireEvent(new EntityEvent.Timer(Entity.Position));
            mPrevious = current;
         }
      }
   }
}
