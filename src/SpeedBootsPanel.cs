/*
 * Tooltip-capable indicator for the avatar's boots. Initialize keeps the entity and looks up its
 * "boots" equipment, and Process refreshes the indicators and the panel's visibility. Shutdown
 * drops both references, so Data returns null afterwards.
 */
using UnityEngine;

namespace Landetor
{
	/*
		SpeedBootsPanel
	*/
	public class SpeedBootsPanel : MonoBehaviour, ITooltipable
	{
		[SerializeField] private GameObject m_autoIndicator;
		[SerializeField] private GameObject m_disabledIndicator;
		
        Entity mEntity;
		EquipmentExt mBoots;

		//--------------------------------------------------
		// Properties:
		//--------------------------------------------------
		public DataObject Data => mBoots != null ? mBoots.Entity.Data : null;
		public LocID LocID => Localizer.InvalidLocID;
		public int Level => 1;
		public bool Sticky => false;



		//--------------------------------------------------
		// Initialize:
		//--------------------------------------------------
		public void Initialize(Entity entity)
		{
			mEntity = entity;

			var inventory = mEntity.GetExtension<InventoryExt>();
			if (inventory != null)
			{
				mBoots = inventory.GetEquipment("boots"); 
            }
        }
		//--------------------------------------------------
		// Process:
		//--------------------------------------------------
		public void Process()
		{
			// With no current room, neither the indicators nor the panel's visibility change.
			if (Game.Instance.Simulation.Zone.CurrentRoom != null)
			{
				// The auto indicator follows the SpeedBoots setting, and the disabled indicator
				// shows while the room's doors are closed. The whole panel is shown only with the
				// speedboost_boots upgrade.
				m_autoIndicator.SetActive(GameData.Instance.SpeedBoots);
				m_disabledIndicator.SetActive(Game.Instance.Simulation.Zone.CurrentRoom.DoorState == Room.DoorStateType.Closed);
				gameObject.SetActive(GameData.Instance.GetUpgradeValue(Upgrade.speedboost_boots) > 0);
			}
		}
		//--------------------------------------------------
		// Shutdown:
		//--------------------------------------------------
		public void Shutdown()
		{
			mEntity = null;
			mBoots = null; 
        }

    }
}
