// Stand-in for UnityEngine.UI's IMaterialModifier: a component that swaps the material a graphic renders with.
namespace UnityEngine.UI
{
	public interface IMaterialModifier
	{
		Material GetModifiedMaterial(Material baseMaterial);
	}
}
