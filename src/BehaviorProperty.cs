/*
 * An empty attribute class that carries no data beyond its own type.
 */
using System;

namespace Landetor
{
	public class BehaviorProperty : Attribute
	{
	}
}
