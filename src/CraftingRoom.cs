/*
 * Base room for crafting stations: when a craft finishes it counts the craft in a stat, spawns the
 * crafted item's template at the given position and tosses it, optionally tracks a craft count
 * through an upgrade, then drops an extra nether item when unlocked and plays the crafting sound.
 * DropNether is shared with subclasses that replace CraftingComplete.
 */
namespace Landetor
{
	using FMODUnity;
    using UnityEngine;

    public class CraftingRoom : Room
    {
        [SerializeField]
        protected Vector3 m_tossDirection;
        [SerializeField]
        protected ItemData m_nether;
        [SerializeField]
        protected Vector3 m_netherTossDirection;
        [Upgrade]
        [SerializeField]
        protected string m_countUpgrade;
        [SerializeField]
        protected StatData m_stat;
		[EventRef]
		[SerializeField]
		protected string m_craftingAudio;

        public virtual void CraftingComplete(ItemData data, Vector3 position)
        {
            Game.Instance.StatsManager.IncrementStatValue(m_stat.Key, 1);
            Entity itemTemplate = GameData.Instance.GetItemTemplate(data);
            // Without a template nothing is spawned, no nether drops and no sound plays, though
            // the stat was already incremented.
            if (itemTemplate != null)
            {
                using (ItemExt.ItemDataScope scopedData = new ItemExt.ItemDataScope(data))
                {
                    Entity item = Game.Instance.Simulation.SpawnEntity(itemTemplate, position, Quaternion.identity);
                    MoverExt mover = item.GetExtension<MoverExt>();
                    if (mover != null)
                    {
                        // Lifted one unit before launching toward position plus m_tossDirection.
                        item.transform.position += Vector3.up;
                        mover.Launch(position + m_tossDirection, 5.0f, 80.0f);
                    }

                    if (!string.IsNullOrEmpty(m_countUpgrade))
                    {
                        // The returned counter decides the case: a result of 1 leaves the item as
                        // spawned, while 2 or more tags it craftable, makes it non-persistent and
                        // moves its collider to the NoClip layer.
                        int value = GameData.Instance.IncrementUpgradeValue(m_countUpgrade, 1);
                        if (value > 1)
                        {
                            item.AddTag("craftable");
                            item.Persistent = false;

                            ColliderExt collider = item.GetExtension<ColliderExt>();
                            // The collider is used unchecked, so items that can reach this branch
                            // need a ColliderExt.
                            collider.Layer = "NoClip";
                        }
                    }

                    DropNether(position, m_netherTossDirection);
                }

				RuntimeManager.PlayOneShot(m_craftingAudio);
            }
        }

        protected void DropNether(Vector3 position, Vector3 tossDirection)
        {
            if (m_nether != null && GameData.Instance.GetUpgradeValue(Upgrade.othermine_unlocked) > 0)
            {
                Entity netherTemplate = GameData.Instance.GetItemTemplate(m_nether);
                using (ItemExt.ItemDataScope scopedData = new ItemExt.ItemDataScope(m_nether))
                {
                    Entity nether = Game.Instance.Simulation.SpawnEntity(netherTemplate, position, Quaternion.identity);
                    MoverExt mover = nether.GetExtension<MoverExt>();
                    if (mover != null)
                    {
                        nether.transform.position += Vector3.up;
                        mover.Launch(position + tossDirection, 4.0f, 70.0f);
                    }
                }
            }
        }
    }
}
