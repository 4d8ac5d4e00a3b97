/*
 * Keeps familiars on display in a crafting room: for each unlocked familiar in the collection that
 * is not equipped, a copy is spawned and carried by the marker at the same index. The markers are
 * filled on activation while mVisitCount is still zero, again after each craft with effects and
 * audio, and again whenever a displayed familiar dies. Spawned familiars are kept in mFamiliars so
 * shutdown can release their event handlers.
 */
namespace Landetor
{
	using FMODUnity;
    using System.Collections.Generic;
    using UnityEngine;
    public class CollectorRoom : CraftingRoom
    {
        [Header("Collector")]
        [SerializeField]
        private Entity m_template;
        [SerializeField]
        private List<Entity> m_markers;
        [SerializeField]
        private string m_effectName;
        [EventRef]
        public string m_spawnAudio;

        /// <summary>
        /// Familiars spawned by PopulateFamiliars and still alive; OnDies removes entries and
        /// Shutdown walks the list.
        /// </summary>
        private List<Entity> mFamiliars = new List<Entity>();

        public override void Activate(Direction direction)
        {
            base.Activate(direction);
            if(mVisitCount == 0)
                PopulateFamiliars(false);
        }

        public override void Shutdown()
        {
            foreach(Entity carried in mFamiliars)
            {
                carried.UnregisterEvent(EntityEvent.EventType.Despawns, OnDies);
            }
            base.Shutdown();
        }

        public override void CraftingComplete(ItemData data, Vector3 position)
        {
            // Overrides the base craft completely, so no crafted item is spawned and the stat bump
            // is repeated here.
            Game.Instance.StatsManager.IncrementStatValue(m_stat.Key, 1);
            PopulateFamiliars(true);

            DropNether(position, m_netherTossDirection);
        }

        private void PopulateFamiliars(bool playFX)
        {
            // m_markers is indexed by collection position, so it needs at least as many entries as
            // the familiar collection.
            for(int i = 0; i < GameData.Instance.FamiliarCollection.Count; ++i)
            {
                CarryExt carried = m_markers[i].GetExtension<CarryExt>();
                FamiliarData data = GameData.Instance.FamiliarCollection[i] as FamiliarData;
                // Markers already carrying a familiar are skipped, so repeat calls only fill the
                // empty ones.
                if (data != null && data.IsUnlocked &&
                    GameData.Instance.IsFamiliarEquipped(data) == false &&
                    carried.IsCarrying == false)
                {
                    using (ItemExt.ItemDataScope scopedData = new ItemExt.ItemDataScope(data))
                    {
                        Entity carry = Game.Instance.Simulation.SpawnEntity(m_template, m_markers[i].Position, Quaternion.identity);
                        carried.Carry(carry);
						if(playFX)
						{
							Game.Instance.FxManager.Emit(m_effectName, carry.Position + Vector3.forward, 1.0f);
							RuntimeManager.PlayOneShot(m_spawnAudio, carry.Position);
						}
                        carry.Animator.runtimeAnimatorController = data.AnimationController;
                        // Registering for death lets OnDies refill this marker.
                        carry.RegisterEvent(EntityEvent.EventType.Dies, OnDies);

                        mFamiliars.Add(carry);
                    }
                }
            }
        }

        private void OnDies(Entity target, EntityEvent entityEvent)
        {
            target.UnregisterEvent(EntityEvent.EventType.Dies, OnDies);
            mFamiliars.Remove(target);

            PopulateFamiliars(false);
        }
    }
}
