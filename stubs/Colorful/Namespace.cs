// Stand-in for the Colorful namespace, so `using Colorful;` compiles; src uses nothing in it, and it does nothing.
namespace Colorful
{
	internal static class NamespacePlaceholder
	{
	}
}
