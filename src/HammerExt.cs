/*
 * Sends the primary slot to the caster's primary_heavy ability, used on Stage1 only while current
 * mana is above zero; other primary stages do nothing, and other slots go to the base equipment
 * behaviour.
 */
using UnityEngine;

namespace Landetor
{
    public class HammerExt : EquipmentExt
    {
        public override void Use(string slot, ActivationStage activationStage)
        {
            if (slot == "primary")
            {
                if (activationStage == ActivationStage.Stage1)
                {
                    var casterExt = Entity.GetExtension<CasterExt>();
                    var ability = casterExt.GetAbility("primary_heavy");

                    if (casterExt.CurrentMana > 0)
                        ability.Use(ActivationStage.Stage1, TargetData.kEmptyTarget);
                }
            }
            else
            {
                base.Use(slot, activationStage);
            }
        }
    }
}
