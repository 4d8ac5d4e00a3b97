/*
 * Shows a single binding slot on the remapping screen. Setup displays the bound element as a
 * TextMeshPro sprite tag when the joystick has a matching sprite, otherwise as its name, or as
 * empty text when unbound. Directional navigation is handed to the parent InputRemapper, which
 * works out neighbours from its row layout.
 */
using DG.Tweening;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
	public class InputButton : UIButton
	{
		[SerializeField] private LocalizedText m_text;
		[SerializeField] private RectTransform m_sheen;
		[SerializeField] private float m_speed;

		private InputRemapper mInputRemapper;
		private ActionElementMap mActionElementMap;
		private Controller mController;
		
		public ActionElementMap ActionElementMap { get { return mActionElementMap; } }
		public Controller Controller { get { return mController; } }
		
		protected override void Awake()
		{
			base.Awake();
			// Looked up once in Awake. All four FindSelectableOn overrides depend on it.
			mInputRemapper = GetComponentInParent<InputRemapper>();
		}

		public void Setup(ActionElementMap elementMap, Controller controller)
		{
			mActionElementMap = elementMap;
			mController = controller;

			if (mActionElementMap != null && mController != null)
			{
				if (mController.type == ControllerType.Joystick)
				{
					// The sprite path needs a sprite asset for the joystick's hardware GUID and a
					// sprite named after the element identifier. If either is missing, it falls
					// through to the plain-text name below.
					if(Game.Instance.InputSystem.GetSpriteAsset(((Joystick)controller).hardwareTypeGuid, out TMP_SpriteAsset spriteSheet) && spriteSheet.GetSpriteIndexFromName(elementMap.elementIdentifierName) != -1)
					{
						m_text.Text = string.Format("<sprite=\"{0}\" name=\"{1}\">", spriteSheet.name, elementMap.elementIdentifierName);
						return;
					}
				}

				m_text.Text = string.Format("{0}", elementMap.elementIdentifierName);
			}
			else
			{
				// A missing map or controller marks the slot as unbound, and that is what the
				// row's red-name check detects.
				m_text.Text = string.Empty;
			}
		}

		public void Animate()
		{
			if (mActionElementMap != null)
			{
				// Sweeps the sheen from y 50 to y -50 over m_speed seconds, and only on a bound
				// slot.
				m_sheen.anchoredPosition = new Vector2(0f, 50f);
				m_sheen.DOAnchorPosY(-50f, m_speed);
			}
		}

		public override Selectable FindSelectableOnLeft()
		{
			return mInputRemapper.GetInputButtonLeft(this);
		}

		public override Selectable FindSelectableOnRight()
		{
			return mInputRemapper.GetInputButtonRight(this);
		}

		public override Selectable FindSelectableOnUp()
		{
			return mInputRemapper.GetInputButtonUp(this);
		}

		public override Selectable FindSelectableOnDown()
		{
			return mInputRemapper.GetInputButtonDown(this);
		}
	}
}
