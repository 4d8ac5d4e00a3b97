/*
 * Ingredient asset exposing an icon and a localized name and description through read-only
 * Bindable properties.
 */
using FMODUnity;
using UnityEngine;

namespace Landetor
{
    public class IngredientData : DataObject
    {

		[SerializeField] Sprite m_icon;
		[SerializeField] LocID  m_displayName;
		[SerializeField] LocID  m_description;

		[Bindable] public Sprite icon => m_icon;
		[Bindable] public LocID  displayName => m_displayName;
		[Bindable] public LocID  description => m_description;

	}
}
