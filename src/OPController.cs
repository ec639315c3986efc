/*
 * Option picker with previous and next buttons over a list of labels, with one mode that lists
 * languages. Start fills the labels from Options' languages, selects the saved one and applies it.
 * ChangeIndex moves and redraws, while ImportValue applies the current choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Privatro.Brivinia
{
    public class OPController : MonoBehaviour
    {
        private enum Mode
        {
            Language
        }

        [SerializeField] private Mode m_mode;

        [SerializeField] private Text m_outputLabel;

        [SerializeField] private Button m_next;
        [SerializeField] private Button m_previous;

        /// <summary>
        /// Index into both m_keys and Options.Use.languages, which are filled in the same order.
        /// </summary>
        private int m_currentIndex;
        private List<string> m_keys;

        void Start()
        {
            GetStartIndex();
        }

        private void GetStartIndex()
        {
            switch (m_mode)
            {
                case Mode.Language:
                    m_keys = new List<string>();

                    for (int i = 0; i < Options.Use.languages.Count; i += 1)
                    {
                        m_keys.Add(Options.Use.languages[i].name);
                    }

                    // Starts on the saved language where the list holds it, else on the first,
                    // and applies it.
                    m_currentIndex = Options.Use.languages.FindIndex(language => language.code == Options.Use.saveData.currentLanguage);
                    if (m_currentIndex < 0) m_currentIndex = 0;
                    Options.Use.SetLanguage(Options.Use.languages[m_currentIndex].code);

                    // A delta of 0 shows the current entry and sets the buttons at the ends.
                    ChangeIndex(0);

                    break;
            }
        }

        /// <summary>
        /// The index is not clamped here. The buttons disabled at either end keep it in range. With
        /// three entries at index 2 next is off, and with one entry both are off.
        /// </summary>
        public void ChangeIndex(int value)
        {
            m_currentIndex += value;

            if (m_currentIndex == 0)
            {
                m_previous.interactable = false;
            }
            else
            {
                m_previous.interactable = true;
            }

            if (m_currentIndex == m_keys.Count - 1)
            {
                m_next.interactable = false;
            }
            else
            {
                m_next.interactable = true;
            }

            m_outputLabel.text = $"{m_keys[m_currentIndex]}";
        }

        /// <summary>
        /// Moving through the list only changes the label, and the language is applied here.
        /// </summary>
        public void ImportValue()
        {
            switch (m_mode)
            {
                case Mode.Language:
                    Options.Use.SetLanguage(Options.Use.languages[m_currentIndex].code);
                    break;
            }
        }
    }
}
