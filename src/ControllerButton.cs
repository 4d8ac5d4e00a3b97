/*
 * Button whose left and right navigation comes from the InputRemapper found among its parents in
 * Awake, not from Unity's automatic search.
 */
using UnityEngine.UI;

namespace Landetor
{
    public class ControllerButton : UIButton
    {
        private InputRemapper mInputRemapper;

        protected override void Awake()
        {
            base.Awake();
            // The navigation overrides below need an InputRemapper ancestor.
            mInputRemapper = GetComponentInParent<InputRemapper>();
        }

        public override Selectable FindSelectableOnLeft()
        {
            return mInputRemapper.GetControllerButtonLeft(this);
        }

        public override Selectable FindSelectableOnRight()
        {
            return mInputRemapper.GetControllerButtonRight(this);
        }
    }
}
