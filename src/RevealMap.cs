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
                // Marks every room discovered except those with Entrance or Hidden doors, which
                // stay as they were.
                if (room.Encounter.DoorType != DoorExt.DoorType.Entrance && room.Encounter.DoorType != DoorExt.DoorType.Hidden)
                {
                    room.Discovered = true;
                }
            }

            return TaskStatus.Success;
        }

    }
}
