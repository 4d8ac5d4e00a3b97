// Stand-in for UnityEngine.Assertions, UnityEngine.SocialPlatforms and UnityEngine.Jobs, which src imports but does not call: one small real type each, so the namespaces exist.
namespace UnityEngine.Assertions
{
	/// <summary>Unity's assertion helpers; src imports the namespace and calls none of them.</summary>
	public static class Assert
	{
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>Unity's social platform interface; src imports the namespace and uses none of it.</summary>
	public interface ISocialPlatform
	{
	}
}

namespace UnityEngine.Jobs
{
	/// <summary>Unity's transform job interface; src imports the namespace and uses none of it.</summary>
	public interface IJobParallelForTransform
	{
	}
}
