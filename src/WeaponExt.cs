/*
 * An abstract base for weapons. Initialize caches the weapon's own VisualExt, and Setup caches the
 * owner's damage, collider, facing and inventory extensions. Each PostProcess hides the weapon
 * while equipment in the owner's first gloves slot has a CasterExt with exactly zero mana. It only
 * ever sets Hidden to true, so an already hidden weapon stays hidden.
 */
using UnityEngine;

namespace Landetor
{
    public abstract class WeaponExt : EquipmentExt
    {
        protected VisualExt mVisualExt;

        protected DamageExt mOwnerDamageExt;
        protected ColliderExt mOwnerColliderExt;
        protected FacingExt mOwnerFacingExt;
        protected InventoryExt mOwnerInventoryExt;

        public override void Initialize()
        {
            base.Initialize();
            mVisualExt = Entity.GetExtension<VisualExt>();
        }

        public override void Setup()
        {
            base.Setup();
            mOwnerDamageExt = Owner.GetExtension<DamageExt>();
            mOwnerColliderExt = Owner.GetExtension<ColliderExt>();
            mOwnerFacingExt = Owner.GetExtension<FacingExt>();
            mOwnerInventoryExt = Owner.GetExtension<InventoryExt>();
        }

        public override void PostProcess()
        {
            base.PostProcess();
            InventoryExt ownerInventory = Owner.GetExtension<InventoryExt>();
            if (ownerInventory != null)
            {
                EquipmentExt gauntlet = ownerInventory.GetEquipment("gloves", 0);
                if (gauntlet != null)
                {
                    CasterExt casterExt = gauntlet.Entity.GetExtension<CasterExt>();
                    mVisualExt.Hidden = mVisualExt.Hidden || (casterExt != null && casterExt.CurrentMana == 0);
                }
            }
        }
    }
}
