/*
 * Behavior tree action that keeps returning Running until its wait duration has passed since it
 * started. OnStart records the start time and picks the duration: either the minimum, or a random
 * value between minimum and maximum. OnUpdate measures against Unity's scaled game time. OnPause
 * shifts the start time forward by the length of each pause, so paused time does not count toward
 * the wait.
 */
using System;
using UnityEngine;

namespace Landetor
{
  [BehaviorDesigner.Runtime.Tasks.TaskIcon ("{SkinColor}WaitIcon.png")]
  public class Wait : BehaviorDesigner.Runtime.Tasks.Action
  {
    [UnityEngine.SerializeField]
    private Wait.Data m_data = new Wait.Data ();
    private float mWaitDuration;
    private float mStartTime;
    private float mPauseTime;

    public Wait ()
    {
    }

    public Wait (float min, float max, bool random)
    {
      // The casts wrap the plain values in shared variables that replace the defaults from Data.
      this.m_data.min = (BehaviorDesigner.Runtime.SharedFloat) min;
      this.m_data.max = (BehaviorDesigner.Runtime.SharedFloat) max;
      this.m_data.random = (BehaviorDesigner.Runtime.SharedBool) random;
    }

    public override void OnStart ()
    {
      this.mStartTime = Time.time;
      // With random off, max is ignored. With min 1, max 3 and random on, the duration is drawn
      // between 1 and 3 via Rand.Range.
      this.mWaitDuration = this.m_data.random.Value ? Rand.Range (this.m_data.min.Value, this.m_data.max.Value) : this.m_data.min.Value;
    }

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate ()
    {
      // The comparison is strict: with start 10 and duration 2, the task is still Running at time
      // 12 and succeeds on the first update after that.
      return this.mStartTime + this.mWaitDuration < Time.time ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
    }

    public override void OnPause (bool paused)
    {
      if (paused)
      {
        this.mPauseTime = Time.time;
      }
      else
      {
        // Example: pausing at 15 and resuming at 18 moves a start of 10 to 13, so the 3 paused
        // seconds are not counted.
        this.mStartTime += Time.time - this.mPauseTime;
      }
    }

    public override void OnReset ()
    {
      // Restores the same fixed 1-second, non-random defaults that the Data fields start with.
      this.m_data.min = (BehaviorDesigner.Runtime.SharedFloat) 1f;
      this.m_data.max = (BehaviorDesigner.Runtime.SharedFloat) 1f;
      this.m_data.random = (BehaviorDesigner.Runtime.SharedBool) false;
    }

    [Serializable]
    public class Data
    {
      public BehaviorDesigner.Runtime.SharedFloat min = (BehaviorDesigner.Runtime.SharedFloat) 1f;
      public BehaviorDesigner.Runtime.SharedFloat max = (BehaviorDesigner.Runtime.SharedFloat) 1f;
      public BehaviorDesigner.Runtime.SharedBool random = (BehaviorDesigner.Runtime.SharedBool) false;
    }
  }
}
