/*
 * Title-screen popup context that deselects every button in its group before the base activation
 * runs.
 */
using UnityEngine;

namespace Landetor
{
    public class TitleContext : PopupContext
    {
        [SerializeField]
        private UIButtonGroup m_buttonGroup;

        private TitleEncounter mEncounter;

        protected override void Awake()
        {
            mEncounter = GetComponent<TitleEncounter>();
        }

        public override void Activate(SimulationPlayer player)
        {
            foreach (var Button in m_buttonGroup.Buttons)
            { 
                Button.Selected = false;
            }

            base.Activate(player);
        }
    }
}
