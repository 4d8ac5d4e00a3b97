// Stand-in for the MBS.Shared namespace, so `using MBS.Shared;` compiles; src uses nothing in it, and it does nothing.
namespace MBS.Shared
{
	internal static class NamespacePlaceholder
	{
	}
}
