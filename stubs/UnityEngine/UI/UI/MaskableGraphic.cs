// Stand-in for UnityEngine.UI's MaskableGraphic: a Graphic that masks can clip; plain, no stencil material is made.
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic, IMaterialModifier
	{
		[SerializeField] private bool m_Maskable = true;

		public bool maskable
		{
			get { return m_Maskable; }
			set
			{
				if (m_Maskable == value)
					return;
				m_Maskable = value;
				SetMaterialDirty();
			}
		}

		/// <summary>Masks draw nothing here, so the base material is used as it is.</summary>
		public virtual Material GetModifiedMaterial(Material baseMaterial)
		{
			return baseMaterial;
		}
	}
}
