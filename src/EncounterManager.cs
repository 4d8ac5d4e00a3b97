/*
 * Collects encounter groups from a list of additively loaded scenes and hands rooms a cloned
 * encounter picked by tag. InitializeAsync must finish before GetEncounter runs, because it fills
 * EncounterGroups by moving each group under this manager and then unloading the group's scene.
 * GetEncounter tries the room's tags in order. For each tag it first asks matching groups for a
 * weighted pick, then falls back to a plain tag search across every group, and it clones the first
 * encounter that passes Encounter.CheckEncounter.
 */
namespace Landetor
{
    using System.Collections.Generic;
    using System.Collections;

    using UnityEngine;

    using UnityEngine.SceneManagement;

    public class EncounterManager : MonoBehaviour
    {
        /// <summary>
        /// Shared scratch list for the fallback search; it is cleared before each use and holds
        /// results only during one GetEncounter call.
        /// </summary>
        static private List<Encounter> sEncounters = new List<Encounter>();
        [SerializeField] private List<string> m_encounterSceneNames = null;
        public List<EncounterGroup> EncounterGroups { get; private set; }

        public IEnumerator InitializeAsync()
        {
            EncounterGroups = new List<EncounterGroup>();
            foreach (var encounterSceneName in m_encounterSceneNames)
            {
                var loadOperation = SceneManager.LoadSceneAsync(encounterSceneName, LoadSceneMode.Additive);
                while (!loadOperation.isDone)
                    yield return null;

                var scene = SceneManager.GetSceneByName(encounterSceneName);
                // An invalid scene ends the whole loop, so any later scene names in the list are
                // not loaded.
                if (!scene.IsValid())
                    break;

                foreach (var root in scene.GetRootGameObjects())
                {
                    var encounterGroups = root.GetComponentsInChildren<EncounterGroup>(true);
                    foreach (var encounterGroup in encounterGroups)
                    {
                        // Reparenting keeps the groups alive after their scene is unloaded below;
                        // false keeps their local position, rotation and scale.
                        encounterGroup.transform.SetParent(transform, false);
                        EncounterGroups.Add(encounterGroup);
                    }
                }

                var unloadOperation = SceneManager.UnloadSceneAsync(encounterSceneName);
                while (!unloadOperation.isDone)
                    yield return null;
            }
        }

        public void Shutdown()
        {
        }

        public Encounter GetEncounter(Room room)
        {
            Encounter encounter = null;

            // Tags are comma separated and tried in order. For example, "cave, boss" tries "cave"
            // then "boss", stopping at the first tag that yields an encounter.
            var tags = room.EncounterTags.Split(',');
            foreach (var tag in tags)
            {
                string trimmedTag = tag.Trim();
                // A group's Tags must equal the trimmed tag exactly. Only this weighted path
                // records the tag on the chosen encounter; the fallback search below does not.
                var encounterGroups = EncounterGroups.FindAll(element => element.Tags == trimmedTag);
                if (encounterGroups.Count > 0)
                {
                    foreach (var encounterGroup in encounterGroups)
                    {
                        encounter = encounterGroup.GetWeightedEncounter(element => { return Encounter.CheckEncounter(element, room); });
                        if (encounter != null)
                        {
                            encounter.AddTag(trimmedTag);
                            break;
                        }
                    }
                }

                if (encounter == null)
                {
                    sEncounters.Clear();
                    if (GetEncountersByTag(trimmedTag, sEncounters))
                    {
                        foreach (var tempEncounter in sEncounters)
                        {
                            if (Encounter.CheckEncounter(tempEncounter, room))
                            {
                                encounter = tempEncounter;
                                break;
                            }
                        }
                    }
                }

                if (encounter != null)
                    break;
            }

            if (encounter != null)
            {
                var encounterName = encounter.name;
                // The chosen encounter is a template. The clone is placed under the room keeping
                // its world pose, gets back the template's name without the clone suffix Unity
                // appends, and is activated.
                encounter = Instantiate(encounter, room.transform, true);
                encounter.name = encounterName;
                encounter.gameObject.SetActive(true);
                return encounter;
            }
            else
            {
                return null;
            }
        }

        private bool GetEncountersByTag(string tag, List<Encounter> results)
        {
            foreach (var encounterGroup in EncounterGroups)
            {
                encounterGroup.GetEncountersByTag(tag, results);
            }

            return results.Count > 0;
        }
    }
}
