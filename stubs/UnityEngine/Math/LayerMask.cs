// Stand-in for UnityEngine's LayerMask: a 32-bit layer mask, with layer names from a fixed table.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		[SerializeField] private int m_Mask;

		// The project's layer table: Unity's built-in layers and the game's own.
		static readonly string[] sNames = BuildNames();

		static string[] BuildNames()
		{
			string[] names = new string[32];
			for (int i = 0; i < 32; i++) names[i] = "";
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[9] = "Wall";
			names[10] = "Dynamic";
			names[11] = "Enemy";
			names[12] = "Player";
			names[13] = "Item";
			names[14] = "NoClip";
			names[15] = "Ghost";
			names[16] = "ItemLaunch";
			names[17] = "Projectile";
			names[18] = "Grenade";
			names[23] = "Reflective";
			names[24] = "Dissolve";
			names[25] = "Refraction";
			names[26] = "Topmost";
			names[27] = "Halo";
			names[28] = "Debris";
			names[29] = "DebrisView";
			names[30] = "LightView";
			names[31] = "FXView";
			return names;
		}

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		/// <summary>The layer's name, or "" for an unnamed or out-of-range layer.</summary>
		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= 32) return "";
			return sNames[layer];
		}

		/// <summary>The layer's index, or -1 for an unknown name.</summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			for (int i = 0; i < 32; i++)
			{
				if (sNames[i] == layerName) return i;
			}
			return -1;
		}

	}
}
