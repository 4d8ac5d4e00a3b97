/*
 * One row of a save-slot list. Initialize binds the row to a slot index, loads that slot's save
 * data and starts staggered DOTween fade and slide-in animations, with an FMOD one-shot when the
 * slide starts. It then fills in the name, portrait, colour, play time, zone and a gold figure,
 * taking them from the autosave when it is valid and from the save's upgrade records otherwise.
 * Update keeps the content, shard and crown sections in step with the save data, and Start builds
 * the token icons. Shutdown plays the reverse animation in the opposite slot order.
 */
using System;
using FMODUnity;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
	/*
		SaveSlotListItem
	*/
	public class SaveSlotListItem : MonoBehaviour 
	{
		/// <summary>
		/// FMOD event paths played when the row slides in and, unless Shutdown is silent, when it
		/// slides out.
		/// </summary>
		[SerializeField, EventRef] private string m_inAudio;
		[SerializeField, EventRef] private string m_outAudio;

		// Prefab layout
		[SerializeField] private RectTransform m_container = null;
		[SerializeField] private GameObject m_content = null;
		[SerializeField] private GameObject m_altContent = null;
		[SerializeField] private Image m_portraitIcon = null;
		[SerializeField] private PeonPaletteSource m_portrait = null;
		[SerializeField] private LocalizedText m_nameText = null;
		[SerializeField] private LocalizedText m_zoneText = null;
		[SerializeField] private LocalizedText m_playtimeText = null;
		[SerializeField] private LocalizedText m_extraText = null;

		// Shards
		[Header("Shards")]
		[SerializeField] private GameObject m_shardContainer = null;
		[SerializeField] private LocalizedText m_shardText = null;
		/// <summary>
		/// Upgrade key whose saved value is shown as the shard count; the section is hidden when
		/// the record is missing or its value is not positive.
		/// </summary>
		[SerializeField, Upgrade] private string m_maxShardUpgrade;

		// Crowns
		[Header("Crowns")]
		[SerializeField] private GameObject m_crownContainer = null;
		[SerializeField] private LocalizedText m_crownText = null;
		[SerializeField, Upgrade] private string m_crownUpgrade;

		// Tokens
		[Header("Tokens")]
		[SerializeField] private DataObjectCollection m_tokens = null;
		[SerializeField] private RectTransform m_tokenLayout = null;
		[SerializeField] private TokenListItem m_tokenPrefab = null;

		// Animation
		[SerializeField] private Ease m_ease;
		[SerializeField] private float m_duration;
		[SerializeField] private float m_delay;

		// Data:
		public int SlotIndex { get; private set; }
		public GameData.SaveData SaveData { get; private set; }

		//--------------------------------------------------
		// Initialize:
		//--------------------------------------------------
		public void Initialize(int slotIndex)
		{
			SlotIndex = slotIndex;
			// Start and Update both read SaveData, so Initialize must run before Unity calls them.
			SaveData = GameData.Instance.GetSaveData(SlotIndex);

			// Both the fade to 1 and the slide to 0 wait SlotIndex * m_delay. With m_delay 0.1,
			// slot 0 starts at once and slot 2 after 0.2 seconds.
			var cg = m_container.GetComponent<CanvasGroup>();
			cg.DOFade(1.0f, m_duration)
				.SetDelay(SlotIndex * m_delay)
				.SetEase(m_ease);
			// Set after the tween is created: DOTween reads the start value when the tween starts
			// after its delay, so the fade runs from 0.
			cg.alpha = 0.0f;

			m_container.DOAnchorPosY(0.0f, m_duration)
				.SetDelay(SlotIndex * m_delay)
				.SetEase(m_ease)
				.OnStart(() =>
				{
					RuntimeManager.PlayOneShot(m_inAudio);
				});
			m_container.anchoredPosition = new Vector2(0.0f, -400.0f);

			// Called directly so that m_content's active state reflects SaveData.IsValid before
			// the check below.
			Update();

			if (m_content.activeInHierarchy)
			{
				m_nameText.Text = SaveData.peonName; 
				var peonData = GameData.Instance.GetPCData(SaveData.peonID);
				if (peonData != null)
				{
					m_portraitIcon.sprite = peonData.Portrait;
				}
				m_portrait.SetColor(SaveData.peonColor);

				// Play time is rounded to whole seconds. Runs of an hour or more show total hours
				// and minutes (90000 s gives 25h 0m); shorter ones show minutes and seconds (125 s
				// gives 2m 5s).
				var time = TimeSpan.FromSeconds(Mathf.RoundToInt(SaveData.playTime));
				m_playtimeText.Text = time.Days > 0 || time.Hours > 0 ? $"{time.Days * 24 + time.Hours}h {time.Minutes}m" : $"{time.Minutes}m {time.Seconds}s"; 

				if (SaveData.AutoSaveData.IsValid)
				{
					// An unknown autosave zone falls back to the game's starting zone.
					var zoneData = GameData.Instance.GetZoneData(SaveData.AutoSaveData.zone) ?? Game.Instance.StartingZone;
					m_zoneText.LocID = zoneData.DisplayName;
					var res = new ResourceManager.Resource(GameData.Instance.GoldResource, SaveData.AutoSaveData.gold);
					m_extraText.Text = res.ToIconString();
				}
				else
				{
					// Without an autosave, the row shows the starting zone. The retained gold
					// appears only when both the gold_retained and thorium_collected records
					// exist; otherwise m_extraText is not changed.
					m_zoneText.LocID = Game.Instance.StartingZone.DisplayName;

					if (SaveData.GetUpgrade(Upgrade.gold_retained, out GameData.UpgradeData goldData) && 
						SaveData.GetUpgrade(Upgrade.thorium_collected, out GameData.UpgradeData thoriumData))
					{
						var res = new ResourceManager.Resource(GameData.Instance.GoldResource, goldData.value);
						m_extraText.Text = res.ToIconString();
					}
				}
			}
		}
		//--------------------------------------------------
		// Shutdown:
		//--------------------------------------------------
		public void Shutdown(bool silent)
		{
			var cg = m_container.GetComponent<CanvasGroup>();
			// The delay is (2 - SlotIndex) * m_delay, so slot 2 leaves first and slot 0 last,
			// which reverses the entry order.
			cg.DOFade(0.0f, m_duration)
				.SetDelay((2 - SlotIndex) * m_delay)
				.SetEase(m_ease);

			m_container.DOAnchorPosY(-400.0f, m_duration)
				.SetDelay((2 - SlotIndex) * m_delay)
				.SetEase(m_ease)
				.OnStart(() =>
				{
					if (!silent)
					{
						RuntimeManager.PlayOneShot(m_outAudio);
					}
				});
		}
		//--------------------------------------------------
		// Start:
		//--------------------------------------------------
		private void Start()
		{
			// The first token is shown by the m_tokenPrefab object itself, and only later tokens
			// get clones under m_tokenLayout. Each token is marked with whether SaveData has
			// discovered it.
			TokenListItem tokenPrefab = null;
			foreach (var token in m_tokens)
			{
				tokenPrefab = tokenPrefab == null ? m_tokenPrefab : Instantiate(m_tokenPrefab, m_tokenLayout);
				tokenPrefab.Initialize(token, SaveData.IsDiscovered(token));
			}
		}
		//--------------------------------------------------
		// Update:
		//--------------------------------------------------
		private void Update()
		{
			m_content.SetActive(SaveData.IsValid);
			// Reads m_content's state just set, so an invalid slot shows the alternate layout
			// instead.
			m_altContent.SetActive(!m_content.activeInHierarchy);

			// Shard and crown sections appear only for a valid save whose upgrade value is above
			// zero.
			if (SaveData.IsValid && SaveData.GetUpgrade(m_maxShardUpgrade, out var shardData) && shardData.value > 0)
			{
				m_shardContainer.SetActive(true);
				m_shardText.Text = $"{shardData.value}";
			}
			else
			{
				m_shardContainer.SetActive(false);
			}

			if (SaveData.IsValid && SaveData.GetUpgrade(m_crownUpgrade, out var crownData) && crownData.value > 0)
			{
				m_crownContainer.SetActive(true);
				m_crownText.Text = $"{crownData.value}";
			}
			else
			{
				m_crownContainer.SetActive(false);
			}
		}
	}
}
