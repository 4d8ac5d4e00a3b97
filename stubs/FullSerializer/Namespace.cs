// Stand-in for the FullSerializer namespace, so `using FullSerializer;` compiles; src uses nothing in it, and it does nothing.
namespace FullSerializer
{
	internal static class NamespacePlaceholder
	{
	}
}
