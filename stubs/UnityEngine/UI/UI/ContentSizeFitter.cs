// Stand-in for UnityEngine.UI's ContentSizeFitter and AspectRatioFitter: their fit settings; plain, no size is changed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Unlike in Unity, neither fitter has public properties for its serialized settings.
	/// </summary>
	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode
		{
			Unconstrained = 0,
			MinSize = 1,
			PreferredSize = 2
		}

		[SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
		[SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

	}

	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode
		{
			None = 0,
			WidthControlsHeight = 1,
			HeightControlsWidth = 2,
			FitInParent = 3,
			EnvelopeParent = 4
		}

		[SerializeField] private AspectMode m_AspectMode = AspectMode.None;
		[SerializeField] private float m_AspectRatio = 1f;

	}
}
