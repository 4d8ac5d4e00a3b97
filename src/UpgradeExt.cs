/*
 * On setup, gives this item the next level of one upgrade sequence, tried in shuffled order, and
 * destroys the entity if none qualifies. Each sequence is keyed by a scratch name. The value of
 * that scratch on the first avatar's ScratchPadExt indexes the sequence's items, so level 0 offers
 * the first item. The static sScratches set is shared by every instance, so a scratch claimed by
 * one instance is skipped by all later ones, even when it yielded no item.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    [RequireComponent(typeof(ItemExt))]
    public class UpgradeExt : Extension
    {
        [System.Serializable]
        public class SequenceData
        {
            [Scratch]
            public string scratch;
            public List<ItemData> items;
        }

        public static HashSet<string> sScratches = new HashSet<string>();

        [SerializeField]
        protected ItemExt m_exclude;
        [SerializeField]
        private List<SequenceData> m_sequences;

        public override void Setup()
        {
            m_sequences.Shuffle();

            foreach (var sequence in m_sequences)
            {
                if (!sScratches.Contains(sequence.scratch))
                {
                    sScratches.Add(sequence.scratch);

                    var player = Game.Instance.Simulation.Avatars[0];
                    ScratchPadExt scratchPadExt = player.GetExtension<ScratchPadExt>();
                    if (scratchPadExt != null)
                    {
                        int level = scratchPadExt.GetScratchValueInt(sequence.scratch);
                        // A level at or past the list's length means the sequence has no further
                        // item.
                        if (level < sequence.items.Count)
                        {
                            ItemData data = sequence.items[level];
                            if (data && data.CanDrop(out _))
                            {
                                if (m_exclude == null || m_exclude.Data != data)
                                {
                                    ItemExt item = Entity.GetExtension<ItemExt>();
                                    item.SetData(data);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            Game.Instance.Simulation.DestroyEntity(Entity);
        }
    }
}
