/*
 * Adds scrolling to the base popup input handling. After base.Tick runs, two scroll axes are
 * summed, and any nonzero total scrolls the StatsPopup one step per tick.
 */
namespace Landetor
{
  using Rewired;
  using UnityEngine;

  public class StatsPopupContenxt : PopupContext
  {
    [SerializeField, ActionIdProperty(typeof(RewiredConsts.Action))]
    private int m_scrollAction = 3;

    [SerializeField, ActionIdProperty(typeof(RewiredConsts.Action))]
    private int m_scrollActionSecondary = 28;

    public override void Tick(SimulationPlayer player)
    {
      base.Tick(player);

      StatsPopup popup = mPopup as StatsPopup;

      float spin = player.Input.GetAxis(m_scrollAction) + player.Input.GetAxis(m_scrollActionSecondary);

      // Only the sign matters: totals of 0.3 and 1.0 both scroll by +1, and held input scrolls
      // every tick.
      if (spin != 0.0f)
      {
        popup.Scroll((spin > 0.0f) ? 1 : -1);
      }
    }
  }
} // Landetor
