/*
 * Works out how two entities relate from a serialized table of team pairs, matched in either
 * order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	public class AllianceManager : MonoBehaviour
	{
		public enum Team
		{
			Team1,
			Team2,
			Team3
		}

		public enum Alliance
		{
			Neutral = 0,
			Friendly,
			Hostile,
			Self,
			Invalid,
		}

		[System.Serializable]
		public struct TeamAlliance
		{
			public Team team1;
			public Team team2;
			public Alliance alliance;
		}

		[SerializeField]
		private List<TeamAlliance> m_alliances;

		public Alliance GetAlliance(Entity entity1, Entity entity2) {
			if (entity1 == null || entity2 == null)
				return Alliance.Invalid;

			if (entity1 == entity2)
				return Alliance.Self;

			// If no pair matches, List.Find returns a default TeamAlliance whose alliance is
			// Neutral (0). When pairs repeat, the first match in the list wins.
			return m_alliances.Find(element =>
				(element.team1 == entity1.Team && element.team2 == entity2.Team) ||
				(element.team1 == entity2.Team && element.team2 == entity1.Team)).alliance;
		}
	}
}
