/*
 * A book chapter that holds four item sub-chapters (relic, potion, blessing, curse) behind a tab
 * button group. Choosing a tab turns on the sub-chapter whose tag matches the button's UserData,
 * sets the title from m_titles and plays the navigation sound. Initialize passes the avatar to all
 * four sub-chapters and takes its focus from the relic chapter. Activation selects tab 0.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	public class ItemChapter : Chapter
	{
		[System.Serializable]
		public class TitleData
		{
			public string tag;
			public LocID locID;
		}

		[SerializeField] private UIButtonGroup m_buttonGroup;
		[SerializeField] private LocalizedText m_titleText;
		[SerializeField] private Chapter m_relicChapter;
		[SerializeField] private Chapter m_potionChapter;
		[SerializeField] private Chapter m_blessingChapter;
		[SerializeField] private Chapter m_curseChapter;
		[SerializeField] private List<TitleData> m_titles;
		[EventRef]
		[SerializeField] private string m_navigateAudio;

		public void CycleTabs(int direction)
		{
			m_buttonGroup.Cycle(direction);
		}

		public void TabSelected(UIButton button)
		{
			// At most one sub-chapter is active afterwards. UserData outside these four tags turns
			// all of them off.
			m_relicChapter.Active = button.UserData == "relic";
			m_potionChapter.Active = button.UserData == "potion";
			m_blessingChapter.Active = button.UserData == "blessing";
			m_curseChapter.Active = button.UserData == "curse";

			foreach (TitleData data in m_titles)
			{
				// The first title with a matching tag wins. With no match, the previous title
				// stays.
				if (data.tag == button.UserData)
				{
					m_titleText.LocID = data.locID;
					break;
				}
			}

			RuntimeManager.PlayOneShot(m_navigateAudio);
		}

		public override void Initialize(Entity avatar)
		{
			m_relicChapter.Initialize(avatar);
			m_potionChapter.Initialize(avatar);
			m_blessingChapter.Initialize(avatar);
			m_curseChapter.Initialize(avatar);

			// The relic chapter's focus becomes this chapter's focus.
			m_focus = m_relicChapter.Focus;
		}

		protected override void OnActivate()
		{
			m_buttonGroup.Select(0);
		}
	}
}
