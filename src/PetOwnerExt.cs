/*
 * Gives an entity three pet slots, each holding at most one pet entity. Equipping replaces and
 * destroys the slot's previous pet, and the owner listens for each pet's despawn to empty its
 * slot. Only the Primary slot fires gain and loss events and is mirrored into saved game data as
 * the familiar.
 */
using System.Collections.Generic;

namespace Landetor
{
    public class PetOwnerExt : Extension
    {
        public enum PetSlotType
        {
            Primary,
            Secondary,
            Tertiary
        }

        [System.Serializable]
        public class PetSlot
        {
            public PetSlotType slot;
            public Entity pet;
        }

        /// <summary>
        /// Initialize fills this with one slot of each type. It is empty before that and after
        /// Shutdown, when every lookup returns null.
        /// </summary>
        public List<PetSlot> PetSlots { get; private set; } = new List<PetSlot>();

        public override void Initialize()
        {
            PetSlots.Add(new PetSlot()
            {
                slot = PetSlotType.Primary
            });
            PetSlots.Add(new PetSlot()
            {
                slot = PetSlotType.Secondary
            });
            PetSlots.Add(new PetSlot()
            {
                slot = PetSlotType.Tertiary
            });
        }

        public override void Shutdown()
        {
            foreach (PetSlot petSlot in PetSlots)
            {
                if (petSlot.pet != null)
                {
                    Game.Instance.Simulation.DestroyEntity(petSlot.pet);
                }
            }
            // Pets still in their slots are destroyed along with the owner.
            PetSlots.Clear();
        }

        public Entity GetPet(PetSlotType slot)
        {
            foreach (PetSlot petSlot in PetSlots)
            {
                if (petSlot.slot == slot)
                {
                    return petSlot.pet;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches by the pet's data guid; slots with no pet or no data are skipped.
        /// </summary>
        public Entity GetPet(EntityData data)
        {
            return GetPet(data.guid);
        }

        public Entity GetPet(string guid)
        {
            foreach (PetSlot petSlot in PetSlots)
            {
                if (petSlot.pet != null && petSlot.pet.Data != null && petSlot.pet.Data.guid == guid)
                {
                    return petSlot.pet;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing when the slot is empty, so the saved familiar is cleared only if a primary
        /// pet existed.
        /// </summary>
        public void UnequipPet(PetSlotType slot)
        {
            foreach (PetSlot petSlot in PetSlots)
            {
                if (petSlot.slot == slot && petSlot.pet != null)
                {
                    Game.Instance.Simulation.DestroyEntity(petSlot.pet);
                    petSlot.pet = null;

                    if (slot == PetSlotType.Primary)
                    {
                        GameData.Instance.ClearFamiliar();
                    }
                }
            }
        }

        public void EquipPet(Entity pet, PetSlotType slot)
        {
            foreach (PetSlot petSlot in PetSlots)
            {
                if (petSlot.slot == slot)
                {
                    if (petSlot.pet != null)
                    {
                        Game.Instance.Simulation.DestroyEntity(petSlot.pet);
                    }

                    petSlot.pet = pet;

                    // Reparents the pet to the owner's parent while keeping its world position, so
                    // it sits beside the owner rather than under it.
                    pet.transform.SetParent(Entity.transform.parent, true);

                    // Lets OnPetDespawns empty the slot if the pet despawns on its own.
                    pet.RegisterEvent(EntityEvent.EventType.Despawns, OnPetDespawns);

                    if (slot == PetSlotType.Primary)
                    {
                        Entity.FireEvent(new EntityEvent.GainsPet(Entity.Position, pet));

                        // save the familiar to the game data
                        GameData.Instance.SetFamiliar(pet.Data);
                    }
                }
            }
        }

        private void OnPetDespawns(Entity target, EntityEvent entityEvent)
        {
            foreach (PetSlot petSlot in PetSlots)
            {
                if (petSlot.pet == target)
                {
                    petSlot.pet = null;

                    if (petSlot.slot == PetSlotType.Primary)
                    {
                        // Only the primary pet's loss is announced, matching GainsPet in EquipPet.
                        Entity.FireEvent(new EntityEvent.LosesPet(Entity.Position, target));
                    }
                }
            }
        }
    }
}
