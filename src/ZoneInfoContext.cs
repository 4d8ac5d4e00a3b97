/*
 * Opens an info popup titled with the current zone's localized name and its index plus one, so
 * index 0 shows as 1.
 */
using UnityEngine;

namespace Landetor
{
    public class ZoneInfoContext : InfoContext
    {
        public override void Activate(SimulationPlayer player)
        {
            var data = Game.Instance.Simulation.Zone.Data;
            m_info = Game.Instance.PopupManager.CreatePopup(m_infoPopup, string.Format("{0} {1}", Localizer.instance.GetLocString(data.DisplayName), (data.Index + 1)), player.Avatar, transform.position, GetComponent<Entity>());
        }
    }
}
