using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class RevealMap : Action
    {
        public override TaskStatus OnUpdate()
        {
            foreach (var room in Game.Instance.Simulation.Zone.Rooms)
            {
                // Marks every room discovered except those with Unused or Hidden doors, which
                // stay as they were.
                if (room.Encounter.DoorType != DoorExt.DoorType.Unused && room.Encounter.DoorType != DoorExt.DoorType.Hidden)
                {
                    room.Discovered = true;
                }
            }

            return TaskStatus.Success;
        }

    }
}
