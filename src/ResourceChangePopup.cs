/*
 * Shows a change in the configured resource. The data must be a boxed int amount, which is
 * formatted as a ResourceManager Resource.
 */
using UnityEngine;

namespace Landetor
{
    public class ResourceChangePopup : Popup
    {
        [ResourceRef]
        [SerializeField]
        private ResourceData m_resource;

        [SerializeField]
        private LocalizedText m_text;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);

            ResourceManager.Resource resource = new ResourceManager.Resource(m_resource, (int)data);
            m_text.Text = resource.ToString();
        }
    }
}
