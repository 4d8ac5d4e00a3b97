/*
 * Sets a RectTransform's height to the localized text's height plus padding whenever the text
 * changes, keeping the width. It then marks the layout for rebuilding. Because of
 * ExecuteInEditMode, it also runs in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    [ExecuteInEditMode]
    public class TextHeightMatcher : MonoBehaviour
    {
        [SerializeField] private RectTransform m_transform;
        [SerializeField] private LocalizedText m_text;
        [SerializeField] private float m_padding;

        // Use this for initialization
        void Awake()
        {            
            // m_text must be assigned by Awake, because it is used here before any null check.
            m_text.OnTextChanged += OnTextChanged;
        }
        
		private void OnTextChanged()
		{
            if(m_transform != null && m_text != null) 
            {
			    m_transform.sizeDelta = new Vector2(m_transform.sizeDelta.x, m_text.Size.y + m_padding);
            }

            // The rebuild is requested even when the null check skipped the resize.
            LayoutRebuilder.MarkLayoutForRebuild(m_transform);
		}

    }
}
