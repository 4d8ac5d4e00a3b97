/*
 * Runs a popup with two buttons whose labels come from a KeyValuePair of LocIDs passed as data:
 * the key labels the primary button and the value labels the secondary one. Each handler looks up
 * the player by the popup's mPlayerID. If the followed entity has an InteractableExt, the handler
 * sends it a Primary or Secondary prompt from that player's avatar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landetor
{
  public class MultiPrompt : Popup
  {
    [SerializeField]
    private UIButton m_buttonPrimary;
    [SerializeField]
    private LocalizedText m_textPrimary;
    [SerializeField]
    private UIButton m_buttonSecondary;
    [SerializeField]
    private LocalizedText m_textSecondary;

    public UIButton ButtonPrimary
    {
      get
      {
        return this.m_buttonPrimary;
      }
    }

    public UIButton ButtonSecondary
    {
      get
      {
        return this.m_buttonSecondary;
      }
    }

    public override void Initialize(object data, Entity owner)
    {
      base.Initialize(data, owner);
      // Unboxing requires data to be exactly this pair type; any other data throws
      // InvalidCastException.
      KeyValuePair<LocID, LocID> keyValuePair = (KeyValuePair<LocID, LocID>) data;
      if ((Object) this.m_textPrimary != (Object) null)
        this.m_textPrimary.LocID = keyValuePair.Key;
      if (!((Object) this.m_textSecondary != (Object) null))
        return;
      this.m_textSecondary.LocID = keyValuePair.Value;
    }

    public void HandleOkPrimary(BaseEventData data)
    {
      SimulationPlayer playerById = Game.Instance.Simulation.GetPlayerByID(this.mPlayerID);
      InteractableExt extension = this.mFollowing.GetExtension<InteractableExt>();
      // Without an InteractableExt on the followed entity the click does nothing, and the popup is
      // not closed here.
      if (!((Object) extension != (Object) null))
        return;
      extension.Prompt(playerById.Avatar, InteractableExt.PromptType.Primary);
    }

    public void HandleOkSecondary(BaseEventData data)
    {
      SimulationPlayer playerById = Game.Instance.Simulation.GetPlayerByID(this.mPlayerID);
      InteractableExt extension = this.mFollowing.GetExtension<InteractableExt>();
      if (!((Object) extension != (Object) null))
        return;
      extension.Prompt(playerById.Avatar, InteractableExt.PromptType.Secondary);
    }
  }
}
