// Stand-in helper for DOTween's tween manager: the list of running tweens and the hidden runner object whose Update moves them each frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
	internal static class TweenManager
	{
		private static readonly List<Tween> sActiveTweens = new List<Tween>();
		private static DOTweenComponent sComponent;

		internal static void AddActiveTween(Tween tween)
		{
			EnsureRunner();
			sActiveTweens.Add(tween);
		}

		/// <summary>
		/// Makes the runner on first use. A runner that was destroyed (the scene world was torn
		/// down) takes its tweens with it, and a new one is made.
		/// </summary>
		private static void EnsureRunner()
		{
			if (sComponent != null)
				return;
			if (!ReferenceEquals(sComponent, null))
				Clear();
			GameObject runner = new GameObject("[DOTween]");
			Object.DontDestroyOnLoad(runner);
			sComponent = runner.AddComponent<DOTweenComponent>();
		}

		/// <summary>Drops every tween without callbacks.</summary>
		internal static void Clear()
		{
			foreach (Tween tween in sActiveTweens)
				tween.KillSilently();
			sActiveTweens.Clear();
		}

		internal static void RunnerDestroyed(DOTweenComponent component)
		{
			if (!ReferenceEquals(sComponent, component))
				return;
			Clear();
			sComponent = null;
		}

		/// <summary>
		/// One frame for every running tween made before this frame's update started; tweens made
		/// during it (in a callback) first move next frame.
		/// </summary>
		internal static void Update(float deltaTime, float unscaledDeltaTime)
		{
			Tween[] tweens = sActiveTweens.ToArray();
			foreach (Tween tween in tweens)
			{
				if (!tween.active || tween.isSequenced || !tween.isPlaying)
					continue;
				tween.Update(tween.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
			}
			sActiveTweens.RemoveAll(tween => !tween.active || tween.isSequenced);
		}

		internal static int Kill(object target, bool complete)
		{
			int killed = 0;
			foreach (Tween tween in sActiveTweens.ToArray())
			{
				if (!tween.active || tween.isSequenced || !ReferenceEquals(tween.target, target))
					continue;
				tween.DoKill(complete);
				killed++;
			}
			sActiveTweens.RemoveAll(tween => !tween.active);
			return killed;
		}

		internal static bool IsTweening(object target, bool alsoCheckIfIsPlaying)
		{
			foreach (Tween tween in sActiveTweens)
			{
				if (!tween.active || tween.isSequenced || !ReferenceEquals(tween.target, target))
					continue;
				if (!alsoCheckIfIsPlaying || tween.isPlaying)
					return true;
			}
			return false;
		}
	}

	/// <summary>The hidden runner: its Update moves every tween by this frame's time.</summary>
	internal sealed class DOTweenComponent : MonoBehaviour
	{
		private void Update()
		{
			TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
		}

		private void OnDestroy()
		{
			TweenManager.RunnerDestroyed(this);
		}
	}
}
