// Stand-in for UnityEngine's sorting-layer table: the project's sorting layer names and their ids.
namespace UnityEngine
{
	/// <summary>The project's sorting layers, back to front; a layer's id is its position.</summary>
	internal static class SortingLayerTable
	{
		static readonly string[] sNames = { "Default", "DefaultFX", "Static", "StaticFX", "Dynamic", "DynamicFX", "Foreground", "ForegroundFX" };

		/// <summary>The id of the named layer; an unknown name gives the Default layer, 0.</summary>
		internal static int NameToID(string name)
		{
			for (int i = 0; i < sNames.Length; i++)
			{
				if (sNames[i] == name) return i;
			}
			return 0;
		}

		/// <summary>The name of the layer with this id; an unknown id gives "".</summary>
		internal static string IDToName(int id)
		{
			return id >= 0 && id < sNames.Length ? sNames[id] : "";
		}

		internal static bool IsValid(int id)
		{
			return id >= 0 && id < sNames.Length;
		}
	}
}
