/*
 * Runs a typewriter-style dialogue. SetData splits the text into pages and stop points. Update
 * reveals one character per frame up to the current stop, with a talk sound. Advance either
 * finishes the reveal or moves to the next entry, closing with Success after the last one. Text
 * ending in "[?]" makes the dialogue a question, which halts on its last entry; Confirm or Cancel
 * then sets Result. Closing sets IsDone, which stops the reveal.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class TalkPopupBase : Popup
    {
        /// <summary>
        /// One reveal stop: the text to show (empty to keep the current text) and how many
        /// characters are visible once the stop is reached.
        /// </summary>
        private class TextData
        {
            public string Text;
            public int Advance;

            public TextData(string text, int advance)
            {
                Text = text;
                Advance = advance;
            }
        }

        public enum ResultType
        {
            Success,
            Failure
        }

        public enum TalkType
        {
            Talk,
            Question
        }

        public bool IsDone
        {
            get;
            private set;
        }

        public bool IsQuestion
        {
            get { return mType == TalkType.Question; }
        }

        public bool IsWaitingForAnswer
        {
            // True on the last entry of a question; Advance won't move past this point.
            get { return mIndex == mTextQueue.Count - 1 && mType == TalkType.Question; }
        }

        public ResultType Result
        {
            get;
            private set;
        }

        [SerializeField]
        protected LocalizedText m_textField;

        [FMODUnity.EventRef]
        [SerializeField]
        private string m_talkAudio;

        private TalkType mType;
        private string mText;
        private int mIndex;
        private List<TextData> mTextQueue = new List<TextData>();

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);
            RegisterEvent(UIEvent.EventType.Closed, OnClosed);
            ConstrainToScreen();
        }

        protected override void Update()
        {
            base.Update();

            if (!IsDone)
            {
                var td = mTextQueue[mIndex];
                // Reveals one character per frame until the stop is reached, with a sound for
                // each.
                if (m_textField.MaxVisibleCharacters < td.Advance)
                {
                    FMODUnity.RuntimeManager.PlayOneShot(m_talkAudio);
                    m_textField.MaxVisibleCharacters++;
                }
            }
        }

        public virtual void SetData(string text, Entity target)
        {
            mText = text;

            // Lines split by '\n' become separate pages, and '^' inside a line marks extra stops
            // on the same page. For example, "Hello^ world" gives ("Hello world", 5) and ("", 11):
            // the page shows with 5 visible characters, then the empty entry extends the reveal to
            // 11.
            string[] tmp1 = mText.Split('\n');
            foreach (var note in tmp1)
            {
                string[] tmp2 = note.Split('^');

                // Ignore rich text tags
                int charCount = Regex.Replace(tmp2[0], "<.*?>", ".").Length;
                mTextQueue.Add(new TextData(note.Replace("^", string.Empty), charCount));

                for (int i = 1; i < tmp2.Length; i++)
                {
                    // Ignore rich text tags
                    charCount += Regex.Replace(tmp2[i], "<.*?>", ".").Length;
                    mTextQueue.Add(new TextData(string.Empty, charCount));
                }
            }

            // Check for question
            if (mTextQueue[mTextQueue.Count - 1].Text.EndsWith("[?]"))
            {
                mType = TalkType.Question;
                mTextQueue[mTextQueue.Count - 1].Text = mTextQueue[mTextQueue.Count - 1].Text.Replace("[?]", string.Empty);
            }
            else
            {
                mType = TalkType.Talk;
            }

            var firstText = mTextQueue[mIndex];
            // Only an entry with text replaces the field.
            if (firstText.Text != string.Empty)
            {
                m_textField.Text = firstText.Text;
                m_textField.MaxVisibleCharacters = 0;
            }
        }

        public void Advance()
        {
            if (mIndex < mTextQueue.Count)
            {
                var td = mTextQueue[mIndex];
                // A partial reveal is completed first; only the next call moves on.
                if (m_textField.MaxVisibleCharacters < td.Advance)
                {
                    m_textField.MaxVisibleCharacters = td.Advance;
                }
                else if (!IsWaitingForAnswer)
                {
                    mIndex++;
                    if (mIndex < mTextQueue.Count)
                    {
                        td = mTextQueue[mIndex];
                        // Empty entries are '^' stops, so the same page keeps revealing from where
                        // it is.
                        if (!string.IsNullOrEmpty(td.Text))
                        {
                            m_textField.Text = td.Text;
                            m_textField.MaxVisibleCharacters = 0;
                        }
                    }
                    else
                    {
                        // Stepping past the last entry closes the popup with Success.
                        Result = ResultType.Success;
                        Close(string.Empty);
                    }
                }
            }
        }

        public void AdvanceToQuestion()
        {
            if (IsQuestion)
            {
                // Each call either completes a reveal or steps one entry, until the final question
                // entry is reached. Nothing happens for plain talk.
                while (!IsWaitingForAnswer)
                    Advance();
            }
        }

        public void Confirm()
        {
            // Sets Result without closing the popup.
            Result = ResultType.Success;
        }

        public void Cancel()
        {
            Result = ResultType.Failure;
        }

        private void OnClosed(UIEvent uiEvent)
        {
            IsDone = true;
        }
    }
}
