/*
 * Recipe asset pairing a list of ingredient assets with an ability, both exposed read-only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class RecipeData : DataObject
    {

		[SerializeField] List<IngredientData> m_ingredients;
	    [SerializeField] AbilityExt           m_ability;

        public List<IngredientData> Ingredients => m_ingredients;
        public AbilityExt Ability => m_ability;

    }
}
