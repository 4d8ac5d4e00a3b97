// Stand-in for the 2D fluid asset's ParticlesArea behaviour: plain, it draws nothing; a gradient flagged for update is taken (cleared) on its next Update.
using UnityEngine;

public class ParticlesArea : MonoBehaviour
{
	public Gradient m_colourGradient;

	/// <summary>
	/// Set by callers after changing m_colourGradient; cleared once the area has taken the gradient.
	/// </summary>
	public bool m_updateGradient;

	private void Update()
	{
		if (m_updateGradient)
		{
			m_updateGradient = false;
		}
	}
}
