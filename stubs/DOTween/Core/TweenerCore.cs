// Stand-in for DOTween's TweenerCore: a tweener of one value read and written through a getter and setter, moved from its start to its end value by a plugin for that value kind.
using System;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
	/// <summary>T1 is the type of the animated value, T2 the type start and end are kept in.</summary>
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
	{
		internal T2 startValue;
		internal T2 endValue;
		internal T2 changeValue;
		internal TPlugOptions plugOptions;
		internal readonly DOGetter<T1> getter;
		internal readonly DOSetter<T1> setter;
		internal readonly ABSTweenPlugin<T1, T2, TPlugOptions> tweenPlugin;

		internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, ABSTweenPlugin<T1, T2, TPlugOptions> plugin)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = Math.Max(0f, duration);
			tweenPlugin = plugin;
			TweenManager.AddActiveTween(this);
		}

		/// <summary>The start value is read when the tween starts (after its delay), so it sees the value of that moment.</summary>
		internal override bool Startup()
		{
			try
			{
				startValue = tweenPlugin.ConvertToStartValue(this, getter());
				if (isRelative)
					tweenPlugin.SetRelativeEndValue(this);
				tweenPlugin.SetChangeValue(this);
				return true;
			}
			catch (Exception e)
			{
				Debug.LogWarning("DOTween: a tween's start value could not be read and the tween was killed: " + e.Message);
				return false;
			}
		}

		internal override void Apply(int previousCompletedLoops, float previousPosition)
		{
			int loopIndex;
			float eased = EasedProgress(out loopIndex);
			int increments = loopType == LoopType.Incremental ? loopIndex : 0;
			tweenPlugin.EvaluateAndApply(this, increments, eased);
		}
	}
}
