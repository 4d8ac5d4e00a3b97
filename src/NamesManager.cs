/*
 * Loads name lists from the PeonNames text resource and builds random names from them.
 */
namespace Landetor
{
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;

    public class NamesManager : MonoBehaviour
    {
        private List<List<string>> mNames = new List<List<string>>()
        {
            new List<string>(),
            new List<string>(),
            new List<string>(),
            new List<string>()
        };

        private void Awake()
        {
            // Each blank line moves to the next list, giving male first names, male last names,
            // female first names and female last names in that order; a fourth blank line followed
            // by a name would index past the four lists.
            int listIndex = 0;
            var file = Resources.Load("Localization/PeonNames") as TextAsset;
            using (StringReader stringReader = new StringReader(file.text))
            {
                string line;
                while ((line = stringReader.ReadLine()) != null)
                {
                    if(line == string.Empty)
                    {
                        ++listIndex;
                        continue;
                    }
                    mNames[listIndex].Add(line);
                }
            }
        }

        public string GetRandomName(PlayerCharacterData.GenderType gender)
        {
            List<string> firstNames =  (gender == PlayerCharacterData.GenderType.Male) ? mNames[0] : mNames[2];
            List<string> lastNames = (gender == PlayerCharacterData.GenderType.Male) ? mNames[1] : mNames[3];
            // First and last names are joined with no separator; any gender other than Male uses
            // the female lists.
            return string.Format("{0}{1}", firstNames[Rand.Range(0, firstNames.Count)], lastNames[Rand.Range(0, lastNames.Count)]);
        }
    }
}
