/*
 * Stores restorable spawn settings, a room choice and a spawn table, and exposes both read-only;
 * nothing here acts on them.
 */
namespace Landetor
{
	using UnityEngine;

	public class RequireExt : Extension
	{
		public enum SpawnLocation
		{
			RandomRoom,
			SameRoom,
		}

		[Restorable]
		[SerializeField]
		private SpawnLocation m_location = SpawnLocation.RandomRoom;

		[Restorable]
		[SerializeField]
		private Spawner.SpawnTable m_spawnTable = null;

		public SpawnLocation Location
		{
			get { return m_location; }
		}

		public Spawner.SpawnTable SpawnTable
		{
			get { return m_spawnTable; }
		}
	}
}
