/*
 * Runs the title screen's save slot list: Initialize refreshes the save data and sets up three
 * slot items. A clicked slot is handed to the TitleEncounter passed as data, and deleting a slot
 * goes through a confirmation coroutine. Each frame the delete hint is shown only while focus is
 * inside a slot holding a valid save. On close, every slot item is shut down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Landetor
{
    public class PlayPopup : Popup
    {
        private const int kSlotCount = 3;

        [SerializeField]
        private LayoutGroup m_container = null;

        [SerializeField]
        private SaveSlotListItem m_itemPrefab = null;

        [SerializeField]
        private GameObject m_deleteLegend = null;

        [SerializeField]
        private LocID m_confirmDeleteLocID;

        private TitleEncounter mTitleEncounter;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);
            GameData.Instance.RefreshSaveData();

            mTitleEncounter = data as TitleEncounter;
            for (int i = 0; i < kSlotCount; ++i)
            {
                // Slot 0 uses the m_itemPrefab object itself, while slots 1 and 2 are copies
                // parented under the container; each slot is given its index.
                SaveSlotListItem item = i == 0 ? m_itemPrefab : Instantiate<SaveSlotListItem>(m_itemPrefab, m_container.transform);
                item.Initialize(i);
            }

            RegisterEvent(UIEvent.EventType.Closed, this.OnClosed);
        }

        protected override void Update()
        {
            base.Update();
            SaveSlotListItem item = null;
            if (EventSystem.current.currentSelectedGameObject != null)
            {
                item = EventSystem.current.currentSelectedGameObject.GetComponentInParent<SaveSlotListItem>();
            }
            // The delete hint is hidden when nothing has focus or the focused object is not inside
            // a slot.
            m_deleteLegend.SetActive(item != null && item.SaveData.IsValid);
        }

        private void OnClosed(UIEvent uiEvent)
        {
            SaveSlotListItem[] items = GetComponentsInChildren<SaveSlotListItem>();
            foreach (SaveSlotListItem item in items)
            {
                // Each item is told whether the popup closed with an empty Hint.
                item.Shutdown(string.IsNullOrEmpty(Hint));
            }
        }

        public void OnSlotClicked(UIButton button)
        {
            SaveSlotListItem item = button.GetComponentInParent<SaveSlotListItem>();
            if (item != null)
            {
                mTitleEncounter.Continue(item.SlotIndex);
            }
        }

        public void OnSlotDeleteClicked(UIButton button)
        {
            SaveSlotListItem item = button.GetComponentInParent<SaveSlotListItem>();
            if (item != null)
            {
                StartCoroutine(DeleteCoroutine(item));
            }
        }

        /// <summary>
        /// Starts deletion for the focused slot when it holds a valid save; the return value tells
        /// the caller whether a confirmation was started.
        /// </summary>
        public bool Delete()
        {
            if (EventSystem.current.currentSelectedGameObject != null)
            {
                SaveSlotListItem item = EventSystem.current.currentSelectedGameObject.GetComponentInParent<SaveSlotListItem>();
                if (item != null && item.SaveData.IsValid)
                {
                    StartCoroutine(DeleteCoroutine(item));
                    return true;
                }
            }
            return false;
        }

        private System.Collections.IEnumerator DeleteCoroutine(SaveSlotListItem saveSlot)
        {
            Popup confirmationPrefab = Resources.Load<Popup>("UI/Popups/Confirmation/ConfirmationPopup");
            // The message is the delete text formatted with the slot's peonName, and the
            // confirmation is created with no owner entity at this popup's position.
            Popup popup = Game.Instance.PopupManager.CreatePopup(confirmationPrefab, Localizer.instance.FormatLocString(m_confirmDeleteLocID, saveSlot.SaveData.peonName), Entity.kNone, this.transform.position);
            while (string.IsNullOrEmpty(popup.Hint))
            {
                yield return null;
            }
            string hint = popup.Hint;
            if (hint == Popup.ConfirmHint)
            {
                // The slot's save is deleted only on ConfirmHint, and the confirmation closes
                // either way.
                GameData.Instance.Delete(saveSlot.SlotIndex);
            }
            popup.Close(string.Empty);
        }
    }
}
