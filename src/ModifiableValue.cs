/*
 * An empty attribute class; it declares nothing beyond its type.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	public class ModifiableValue : Attribute
	{
	}
}
