// Stand-in for DOTween's setting enums (Ease, LoopType, RotateMode, AxisConstraint) and its TweenCallback delegate.
namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>Easing curves; Unset means the default (OutQuad).</summary>
	public enum Ease
	{
		Unset = 0,
		Linear = 1,
		InSine = 2,
		OutSine = 3,
		InOutSine = 4,
		InQuad = 5,
		OutQuad = 6,
		InOutQuad = 7,
		InCubic = 8,
		OutCubic = 9,
		InOutCubic = 10,
		InQuart = 11,
		OutQuart = 12,
		InOutQuart = 13,
		InQuint = 14,
		OutQuint = 15,
		InOutQuint = 16,
		InExpo = 17,
		OutExpo = 18,
		InOutExpo = 19,
		InCirc = 20,
		OutCirc = 21,
		InOutCirc = 22,
		InElastic = 23,
		OutElastic = 24,
		InOutElastic = 25,
		InBack = 26,
		OutBack = 27,
		InOutBack = 28,
		InBounce = 29,
		OutBounce = 30,
		InOutBounce = 31
	}

	public enum LoopType
	{
		/// <summary>Each loop starts again from the start value.</summary>
		Restart = 0,
		/// <summary>Loops go forward and back in turn.</summary>
		Yoyo = 1,
		/// <summary>Each loop carries on from where the last one ended.</summary>
		Incremental = 2
	}

	public enum RotateMode
	{
		/// <summary>Takes the shortest way to the end rotation (never beyond 360 degrees).</summary>
		Fast = 0,
		/// <summary>Turns through the full difference of the Euler angles, beyond 360 if asked.</summary>
		FastBeyond360 = 1,
		/// <summary>Adds the rotation about the world axes; always relative.</summary>
		WorldAxisAdd = 2,
		/// <summary>Adds the rotation about the object's own axes; always relative.</summary>
		LocalAxisAdd = 3
	}

	[System.Flags]
	public enum AxisConstraint
	{
		None = 0,
		X = 2,
		Y = 4,
		Z = 8,
		W = 16
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}
