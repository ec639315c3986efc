/*
 * Lays out a category heading in an options panel: the text is translated from group and key, and
 * two line rectangles beside it are sized to fill the space left over. Enabling subscribes the
 * layout to localization updates, and disabling unsubscribes and clears the text, so each later
 * enable redoes the layout.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Privatro.Brivinia
{
    /// <summary>
    /// This script create a `Category Line` in the options window
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class OptionsCategory : MonoBehaviour
    {
        [SerializeField] float m_offset;
        [SerializeField] Text m_categoryText;
        [SerializeField] RectTransform m_leftLine;
        [SerializeField] RectTransform m_rightLine;
        
        RectTransform m_parentPanel;
        
        [Header("Localization")]
        public string group;
        public string key;

        void OnEnable()
        {
            m_parentPanel = GetComponent<RectTransform>();
            Localization.Use.onUpdateLocalization += RecalculateLines;
            
            if(m_categoryText.text == string.Empty)
                RecalculateLines();
        }

        void RecalculateLines()
        {
            string translation = Localization.Use.Translate(group, key);
            m_categoryText.text = translation;

            // Each line gets half the panel width minus half the text width minus two offsets; for
            // a 400 wide panel, 100 wide text and offset 10 that is 200 - 50 - 20 = 130.
            float lineWidth = (m_parentPanel.sizeDelta.x / 2) - (m_categoryText.preferredWidth / 2) - (m_offset * 2);
            
            m_leftLine.anchoredPosition =  new Vector2(m_offset, m_leftLine.anchoredPosition.y);
            m_rightLine.anchoredPosition = new Vector2(-m_offset, m_rightLine.anchoredPosition.y);
            
            m_leftLine.sizeDelta = new Vector2(lineWidth, m_leftLine.sizeDelta.y);
            m_rightLine.sizeDelta = new Vector2(lineWidth, m_rightLine.sizeDelta.y);
        }

        void OnDisable()
        {
            Localization.Use.onUpdateLocalization -= RecalculateLines;
            if(m_categoryText.text != string.Empty)
                m_categoryText.text = string.Empty;
        }
    }
}
