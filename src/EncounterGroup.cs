/*
 * Keeps a weighted list of encounters that can be picked, cleared and looked up.
 * GetWeightedEncounter and Clear both filter entries through a callback into one static scratch
 * list shared by every group. The filtered list then feeds either a weighted random pick from the
 * Layout random state, or the destruction of those encounters' GameObjects. GUID and tag lookups
 * scan the list directly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	[ExecuteInEditMode]
	public class EncounterGroup : MonoBehaviour
	{
		public delegate bool EncounterCallback(Encounter encounter);

		[SerializeField]
		private string m_tags;

		[SerializeField]
		private List<EncounterData> m_encounters;

		public string Tags
		{
			get { return m_tags; }
		}

		public List<EncounterData> Encounters
		{
			get { return m_encounters; }
		}

		/// <summary>
		/// This list is shared across all instances and cleared at the start of each filtering
		/// call, so its contents are valid only until the next one.
		/// </summary>
		static List<EncounterData> sScratchpad = new List<EncounterData>(50);
		public Encounter GetWeightedEncounter(EncounterCallback callback)
		{
            sScratchpad.Clear();
			for (int i = 0; i < m_encounters.Count; i++)
			{
				EncounterData encData = m_encounters[i];
				if (callback.Invoke(encData.encounter))
				{
                    sScratchpad.Add(encData);
				}
			}
            using (var scope = new Rand.Scope(Rand.StateType.Layout))
			{
                EncounterData result;
                if (Rand.GetWeightedElement(sScratchpad, out result))
                {
                    return result.encounter;
                }
            }
			// The result is null when no encounter passes the callback or the weighted pick
			// reports failure.
			return null;
		}

		public void Clear(EncounterCallback callback)
		{
            sScratchpad.Clear();
			for (int i = 0; i < m_encounters.Count; i++)
			{
				EncounterData encData = m_encounters[i];
				if (callback.Invoke(encData.encounter))
				{
                    sScratchpad.Add(encData);
				}
			}
            // Matches are gathered first and removed afterward, because removing from m_encounters
            // during the indexed scan would skip entries.
            foreach (EncounterData encData in sScratchpad)
            {
                Destroy(encData.encounter.gameObject);
                m_encounters.Remove(encData);
            }
        }

		public Encounter GetEncounterByGUID(string guid)
		{
			EncounterData encData = m_encounters.Find(element => { return element.encounter.GUID == guid; });
			if (encData != null)
			{
				return encData.encounter;
			}
			return null;
		}

		public bool GetEncountersByTag(string tag, List<Encounter> results)
		{
			for (int i = 0; i < m_encounters.Count; i++)
			{
				EncounterData encData = m_encounters[i];
				if (encData.encounter.HasTag(tag))
				{
					results.Add(encData.encounter);
				}
			}

			// Results are appended without clearing, so this returns true whenever the list is
			// non-empty, even if only earlier entries were in it.
			return results.Count > 0;
		}
	}
}
