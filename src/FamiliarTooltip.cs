/*
 * Lists a familiar's abilities in its tooltip and flags those above the level of the first
 * player's pet for that familiar. The pet level stays 0 when the avatar has no pet-owner
 * extension, no pet for this familiar, or no pet extension.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class FamiliarTooltip : Tooltip
    {
        [SerializeField]
        private RectTransform m_abilityContainer = null;
        [SerializeField]
        private AbilityListItem m_abilityTemplate = null;

        public override void Initialize(UITooltipable owner)
        {
            base.Initialize(owner);

            FamiliarData data = owner.Data as FamiliarData;

            int petLevel = 0;
            Entity player = Game.Instance.Simulation.Players[0].Avatar;
            PetOwnerExt petOwner = player.GetExtension<PetOwnerExt>();
            if (petOwner != null)
            {
                Entity pet = petOwner.GetPet(data);
                if (pet != null)
                {
                    PetExt petExt = pet.GetExtension<PetExt>();
                    if (petExt != null)
                    {
                        petLevel = petExt.CurrentLevel;
                    }
                }
            }
            
            // The second argument is true when i > petLevel. With petLevel 1, indices 0 and 1 get
            // false and every index from 2 onward gets true.
            for (int i = 0; i < data.Abilities.Count; i++)
            {
                // A new item is instantiated for each ability on every call; existing children of
                // the container are not removed here.
                AbilityListItem item = Instantiate(m_abilityTemplate, m_abilityContainer);
                item.Initialize(data.Abilities[i], i > petLevel);
            }

            // Rebuilds the layout immediately so the tooltip is sized around the new items in this
            // same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(m_abilityContainer);
        }
    }
}
