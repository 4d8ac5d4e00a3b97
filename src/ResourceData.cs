/*
 * Resource asset holding a name string and a ResourceType kind that separates plain resources from
 * health, upgrades, and minor or major curses.
 */
using UnityEngine;

namespace Landetor
{
    public class ResourceData : DataObject
    {
        public enum ResourceType
        {
            Resource,
            Health,
            Upgrade,
            MinorCurse,
            MajorCurse,
        }

        [SerializeField] string       m_name;
	    [SerializeField] ResourceType m_type;

        public string       Name => m_name;
        public ResourceType Type => m_type;

    }
}
