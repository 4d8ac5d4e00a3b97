/*
 * Hides its CanvasGroup on Awake by setting alpha to zero when the configured argument was given
 * at launch, or when m_simulate is set.
 */
using System;
using UnityEngine;

namespace Landetor
{
	[RequireComponent(typeof(CanvasGroup))]
	public class ConditionalUI : MonoBehaviour
	{
		[SerializeField]
		private string m_arg;

		[SerializeField]
		private bool m_simulate;

		private CanvasGroup mCanvasGroup;

		public CanvasGroup CanvasGroup => mCanvasGroup ?? (mCanvasGroup = GetComponent<CanvasGroup>());

		private void Awake()
		{
			// The argument must equal one whole command-line entry.
			if (Array.IndexOf(Environment.GetCommandLineArgs(), m_arg) != -1 || m_simulate)
			{
				CanvasGroup.alpha = 0f;
			}
		}
	}
}
