using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
    /// Equips a pet into a slot on the target Entity, if it has one.
    /// Returns Failure if the target has no pet slot.
    /// </summary>
    [TaskCategory("Landetor")]
    public class EquipPet : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;
        [RequiredField]
        [SerializeField] private SharedEntity m_pet;
        [SerializeField] private PetOwnerExt.PetSlotType m_slot;

        public override TaskStatus OnUpdate()
        {
            // Failure only when the target has no PetOwnerExt; the status ignores whether the slot
            // was filled.
            PetOwnerExt owner = m_target.Value.GetExtension<PetOwnerExt>();

            if(owner != null)
            {
                // The slot type picks the slot to fill on the owner.
                owner.EquipPet(m_pet.Value, m_slot);
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
