// Stand-in for Behavior Designer's Tactical add-on namespace: src imports it but uses none of its types.
namespace BehaviorDesigner.Runtime.Tactical
{
	/// <summary>A namespace only exists for other assemblies when it holds a type; this is that type.</summary>
	internal static class TacticalNamespace
	{
	}
}
