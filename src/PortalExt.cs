/*
 * Holds a portal entity's settings: destination kind, zone, encounter tag, direction, delay and
 * launch direction. It also keeps the portal's interactable usable only while its room's doors are
 * open.
 */
namespace Landetor
{
	using UnityEngine;

	public class PortalExt : Extension
	{
		public enum PortalType
		{
			CustomZone,
			NextZone,
			EncounterByTag,
			EncounterByLink
		}

		[Restorable]
		[SerializeField]
		private PortalType m_type = PortalType.CustomZone;

		[Restorable]
		[SerializeField]
		private ZoneData m_zone;

		[Restorable]
		[SerializeField]
		private string m_encounterTag = string.Empty;

		[Restorable]
		[SerializeField]
		private Direction m_direction = Direction.Up;

		[Restorable]
		[SerializeField]
		private float m_delay = 0.0f;

		[Restorable]
		[SerializeField]
		private Vector3 m_launchDirection = Vector3.zero;

		private Room mRoom = null;
		private InteractableExt mInteractableExt = null;

		[BehaviorProperty]
		public PortalType Type
		{
			get { return m_type; }
			set { m_type = value; }
		}

		[BehaviorProperty]
		public ZoneData Zone
		{
			get { return m_zone; }
			set { m_zone = value; }
		}

		public string EncounterTag
		{
			get { return m_encounterTag; }
		}

		[BehaviorProperty]
		public Direction Direction
		{
			get { return m_direction; }
			set { m_direction = value; }
		}

		[BehaviorProperty]
		public float Delay
		{
			get { return m_delay; }
			set { m_delay = value; }
		}

		[BehaviorProperty]
		public Vector3 LaunchDirection
		{
			get { return m_launchDirection; }
		}

		public override void Setup()
		{
			// The room and interactable are looked up at Setup. If either is missing, Process
			// leaves usability untouched.
			mRoom = GetComponentInParent<Room>();
			mInteractableExt = Entity.GetExtension<InteractableExt>();
		}

		public override void Process()
		{
			if (mRoom != null &&
				mInteractableExt != null)
			{
				// This is re-evaluated every frame, so closing the room's doors turns off
				// interaction at once.
				mInteractableExt.Useable = mRoom.DoorState == Room.DoorStateType.Open;
			}
		}
	}
}
