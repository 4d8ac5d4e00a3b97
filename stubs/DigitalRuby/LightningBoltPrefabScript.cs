// Stand-in for DigitalRuby.ThunderAndLightning's lightning bolt behaviours: plain, they keep their settings and Trigger draws nothing.
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
	public class LightningBoltScript : MonoBehaviour
	{
		public int SortOrderInLayer;
	}

	public abstract class LightningBoltPrefabScriptBase : LightningBoltScript
	{
		public Color? GlowTintColorOverride;

		/// <summary>
		/// Would emit a bolt; nothing is drawn here.
		/// </summary>
		public virtual void Trigger()
		{
		}
	}

	public class LightningBoltPrefabScript : LightningBoltPrefabScriptBase
	{
		public GameObject Source;
		public Vector3 SourceOffset;
		public GameObject Destination;
		public Vector3 DestinationOffset;

		public override void Trigger()
		{
		}
	}
}
