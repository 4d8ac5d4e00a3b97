/*
 * Behavior-tree action that rerolls the target. An item with ItemExt rerolls against m_lootTable.
 * Otherwise a player character gets a random palette color, other character data, and a random
 * name for that data's gender, plus its localization and audio maps. GameData keeps each choice.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class ReRoll : Action
    {
        [SerializeField, RequiredField] private SharedEntity m_target = null;
        [SerializeField] private LootTableData m_lootTable;

        public override TaskStatus OnUpdate()
        {
            ItemExt item = m_target.Value.GetExtension<ItemExt>();
            if (item != null && item.Reroll(m_lootTable))
            {
                return TaskStatus.Success;
            }

            // Also reached when Reroll returns false; a target that is neither item nor player
            // character fails.
            PlayerCharacterData data = m_target.Value.Data as PlayerCharacterData;
            if (data != null)
            {
                int peonColor = GameData.Instance.GetRandomPeonColor();
                GameData.Instance.SetPeonColor(peonColor);

                PeonPaletteSource source = m_target.Value.GetComponentInChildren<PeonPaletteSource>();
                source.SetColor(peonColor);

                // Takes the first PCCollection entry that differs from the current data. If none
                // differs, data stays the same and only color and name change.
                foreach (var pcData in GameData.Instance.PCCollection)
                {
                    var pc = pcData as PlayerCharacterData;
                    if (pc != data)
                    {
                        data = pc;
                        break;
                    }
                }

                GameData.Instance.SetPeonID(data.guid);
                m_target.Value.Animator.runtimeAnimatorController = data.AnimationController;

                string name = Game.Instance.NamesManager.GetRandomName(data.Gender);
                GameData.Instance.SetPeonName(name);
                data.DisplayName.Text = name;

                // These maps are set on the shared Localizer and AudioManager, so the swap is not
                // limited to this entity.
                Localizer.instance.LocMap = data.LocMap;
                Game.Instance.AudioManager.AudioMap = data.AudioMap;

                m_target.Value.SetData(data);

                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
