/*
 * Action that opens a pray popup for the avatar at the target's position and waits until the popup
 * has a hint. It then copies the popup's blessing into the shared output and fires a Prays event
 * from the avatar. OnStart must run before OnUpdate because the popup it creates is read there.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Pray : Action
	{
		#region Unity Inspector
		[RequiredField]
		[SerializeField]
		private SharedEntity m_avatar = null;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		[SerializeField]
		private SharedInt m_count = 3;

		[SharedRequired]
		[SerializeField]
		private SharedDataObject m_blessingOutput = null;
		#endregion

		/// <summary>
		/// Seed handed to the popup. OnAwake fills it from the clock only while it is zero, and
		/// Reset always replaces it.
		/// </summary>
		private int mSeed = 0;

		private PrayPopup mPopup = null;

		public override void OnAwake()
		{
			base.OnAwake();

			if(mSeed == 0)
				mSeed = (int)System.DateTime.Now.Ticks;
		}

		public override void OnStart()
		{
			base.OnStart();

			Popup prayPopup = Resources.Load<Popup>("UI/Popups/Pray/PrayPopup");
			mPopup = Game.Instance.PopupManager.CreatePopup(prayPopup, new PrayPopup.PrayData(mSeed, m_count.Value), m_avatar.Value, m_target.Value.Position, m_target.Value) as PrayPopup;
		}

		public override TaskStatus OnUpdate()
		{
			// An empty hint keeps the task Running. Once a hint is set, a null blessing is still
			// written to the output, and the task fails.
			if(!string.IsNullOrEmpty(mPopup.Hint))
			{
				m_blessingOutput.SetValue(mPopup.Blessing);
				if(mPopup.Blessing != null)
				{
					m_avatar.Value.FireEvent(new EntityEvent.Prays(m_avatar.Value.Position, mPopup.Blessing));
					return TaskStatus.Success;
				}
					
				return TaskStatus.Failure;
			}

			return TaskStatus.Running;
		}


		public void Reset()
		{
			mSeed = (int)System.DateTime.Now.Ticks;
		}
	}
}
