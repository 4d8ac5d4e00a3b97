/*
 * Pairs one encounter with an integer weight for weighted random picks.
 */
namespace Landetor
{
	[System.Serializable]
	public class EncounterData : IWeighted
	{
		public int weight;
		public Encounter encounter;

		public int Weight
		{
			get { return weight; }
		}
	}
}
