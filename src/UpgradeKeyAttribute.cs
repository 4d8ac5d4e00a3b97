using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	/// <summary>
	/// An empty BehaviorDesigner ObjectDrawerAttribute subclass with no data of its own.
	/// </summary>
	public class UpgradeKeyAttribute : ObjectDrawerAttribute
	{
	}
}
