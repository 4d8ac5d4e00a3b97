// Stand-in for DOTween's ABSSequentiable: anything a Sequence can hold (a tween or a callback) at a position on its timeline.
namespace DG.Tweening.Core
{
	public abstract class ABSSequentiable
	{
		/// <summary>Where on the owning sequence's timeline this starts.</summary>
		internal float sequencedPosition;
	}

	/// <summary>A callback placed on a sequence's timeline.</summary>
	internal sealed class SequenceCallback : ABSSequentiable
	{
		internal readonly TweenCallback callback;

		internal SequenceCallback(float position, TweenCallback callback)
		{
			sequencedPosition = position;
			this.callback = callback;
		}
	}
}
