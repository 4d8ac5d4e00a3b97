/*
 * Opens a popup at a position worked out from the target settings, then either finishes at once or
 * waits for the popup to close. OnStart works out the position, creates the popup and sets the
 * status, and OnUpdate returns that status on each tick. When a hint to wait for is set, OnClosed
 * stores the popup's hint and chooses Success or Failure.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class ShowPopup : Action {
		[SerializeField]
		Popup.PopupData
		    m_data;
		
		[SerializeField]
		TargetData
		    m_target;
		
		[RequiredField]
		[SerializeField]
		SharedEntity
		    m_owner;

		[SerializeField]
		SharedEntity
		    m_follow;
		
		[SerializeField]
		
		SharedString
		    m_waitForHint;
		
		[SerializeField]
		SharedString
		    m_result;
		    
		Popup
			mPopup;
		
		TaskStatus
			mStatus;

		public override void OnStart() {
			Vector3? pos = null;
			switch(m_target.type) {
				// The position of the visual object is used when the entity has a VisualExt. A
				// null entity leaves the position unset, so the task fails.
				case TargetData.TargetType.Entity:
					if ( m_target.target.Value != null ) {
						VisualExt visual = m_target.target.Value.GetExtension<VisualExt>();
						if ( visual != null ) {
							pos = visual.Visual.transform.position;
						} else {
							pos = m_target.target.Value.transform.position;
						}
					}
					break;
				case TargetData.TargetType.Position:
					pos = m_target.position.Value;
					break;
				case TargetData.TargetType.LocalDirection:
					// LocalDirection offsets the point in this task's local space, while
					// GlobalDirection adds the raw vector to the world position.
					pos = transform.TransformPoint(m_target.direction.Value);
					break;
				case TargetData.TargetType.GlobalDirection:
					pos = transform.position + m_target.direction.Value;
					break;
			}

			mStatus = TaskStatus.Failure;
			if ( pos != null ) {
				mStatus = TaskStatus.Success;
				mPopup = Game.Instance.PopupManager.CreatePopup(m_data.prefab, m_data.data != null ? m_data.data.GetValue() : null, m_owner.Value, pos.Value, m_follow.Value);
				mPopup.ID = m_data.id;
				if ( !string.IsNullOrEmpty(m_waitForHint.Value) ) {
					mPopup.RegisterEvent(UIEvent.EventType.Closed, OnClosed);
					mStatus = TaskStatus.Running;
				}
			}
		}

		public override TaskStatus OnUpdate() {
			return mStatus;
		}

		void OnClosed(UIEvent uiEvent) {
			m_result.SetValue(mPopup.Hint);
			mStatus = ( m_waitForHint.Value == "any" || mPopup.Hint == m_waitForHint.Value ) ? TaskStatus.Success : TaskStatus.Failure;
		}
	}
}
