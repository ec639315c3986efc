/*
 * Shows the current quest and task texts, translated from the Quests group, and clears both on
 * request. Use returns the instance set in the latest Awake, so it is null until an instance has
 * awoken.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Privatro.Brivinia
{
    /// <summary>
    /// This script displays messages 
    /// </summary>
    public class QuestManagerUI : MonoBehaviour
    {
        [SerializeField] Text m_questText;
        [SerializeField] Text m_taskText;



        static QuestManagerUI m_instance;
        public static QuestManagerUI Use{ get { return m_instance;} }

        void Awake()
        {
            m_instance = this;
        }

        public void SetNewStatus(string questKey, string taskKey)
        {
            m_questText.text = Localization.Use.Translate("Quests", questKey);
            m_taskText.text = Localization.Use.Translate("Quests", taskKey);
        }

        public void Clear()
        {
            m_questText.text = m_taskText.text = string.Empty;
        }
    }
}
