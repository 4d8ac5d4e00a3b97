// Stand-in for FMODUnity's EventRefAttribute: marks a string field as an FMOD event path (inspector only).
using System;
using UnityEngine;

namespace FMODUnity
{
	[AttributeUsage(AttributeTargets.Field)]
	public class EventRefAttribute : PropertyAttribute
	{
	}
}
