/*
 * A Unity PropertyAttribute subclass with no fields, identified only by type.
 */
using UnityEngine;

namespace Landetor
{
	public class SlotAttribute : PropertyAttribute
	{
	}
}
