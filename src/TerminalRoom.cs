/*
 * A crafting room where artifact crafts skip the normal item spawn, tossing nether along a second
 * direction, playing the crafting sound and locking the item data; other crafts use the base
 * behaviour.
 */
namespace Landetor
{
	using FMODUnity;
    using UnityEngine;
    public class TerminalRoom : CraftingRoom
    {
        [SerializeField]
        protected Vector3 m_netherTossDirectionSecondary;

        public override void CraftingComplete(ItemData data, Vector3 position)
        {
            if ((data.Hint & ItemData.ItemHint.Artifact) != 0)
            {
                DropNether(position, m_netherTossDirectionSecondary);

				RuntimeManager.PlayOneShot(m_craftingAudio);
                GameData.Instance.Lock(data); // just-in-case
            }
            else
            {
                base.CraftingComplete(data, position);
            }
        }
    }
}
