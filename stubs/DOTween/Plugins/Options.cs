// Stand-in for DOTween's plugin option structs (DG.Tweening.Plugins.Options): per-tween settings of each value kind.
namespace DG.Tweening.Plugins.Options
{
	public interface IPlugOptions
	{
		void Reset();
	}

	public struct NoOptions : IPlugOptions
	{
		public void Reset() { }
	}

	public struct FloatOptions : IPlugOptions
	{
		/// <summary>Values are rounded to whole numbers.</summary>
		public bool snapping;

		public void Reset() { snapping = false; }
	}

	public struct VectorOptions : IPlugOptions
	{
		/// <summary>Only this axis moves (None: all of them).</summary>
		public AxisConstraint axisConstraint;
		public bool snapping;

		public void Reset()
		{
			axisConstraint = AxisConstraint.None;
			snapping = false;
		}
	}

	public struct ColorOptions : IPlugOptions
	{
		/// <summary>Only the alpha moves.</summary>
		public bool alphaOnly;

		public void Reset() { alphaOnly = false; }
	}

	public struct QuaternionOptions : IPlugOptions
	{
		public RotateMode rotateMode;

		public void Reset() { rotateMode = RotateMode.Fast; }
	}
}
