// Stand-in for UnityEngine.UI's mesh effects (BaseMeshEffect, Shadow, Outline): their settings; plain, no mesh is built, so none is changed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class BaseMeshEffect : UIBehaviour
	{
		/// <summary>The graphic on this object whose mesh the effect would change.</summary>
		protected Graphic graphic
		{
			get { return GetComponent<Graphic>(); }
		}
	}

	public class Shadow : BaseMeshEffect
	{
		[SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
		[SerializeField] private bool m_UseGraphicAlpha = true;

	}

	public class Outline : Shadow
	{
	}
}
