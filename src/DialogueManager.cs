using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Newtonsoft.Json;

namespace Privatro.Brivinia
{
    /// <summary>
    /// Scene singleton for the dialogue window. Resources Dialogues/file maps a node id to its
    /// speaker, its line and its answers; an answer may lead to another node of the file, set a
    /// quest step and run a transition.
    /// </summary>
    public class DialogueManager : MonoBehaviour
    {
        #region Attributes
        public class Answer
        {
            public string text;
            public string next;
            public string quest;
            public int value;
            public string transition;
        }

        public class Node
        {
            public string character;
            public string text;
            public List<Answer> answers;
        }

        private static DialogueManager m_instance;
        private static Dictionary<string, Node> m_nodes;

        [SerializeField] private RectTransform m_window;
        [SerializeField] private Text m_characterName;
        [SerializeField] private Text m_text;
        [SerializeField] private DialogueButton[] m_buttons;

        private Coroutine m_typing;
        private Character m_speaker;

        /// <summary>
        /// True from StartDialogue until an answer without a next node closes the window.
        /// </summary>
        public static bool isActive
        {
            get;
            private set;
        }
        #endregion

        private void Awake()
        {
            m_instance = this;
            isActive = false;
        }

        public static void StartDialogue(string file, int node)
        {
            StartDialogue(file, node.ToString());
        }

        public static void StartDialogue(string file, string node)
        {
            m_nodes = JsonConvert.DeserializeObject<Dictionary<string, Node>>(Resources.Load<TextAsset>($"Dialogues/{file}").text);
            m_instance.ShowNode(node);
        }

        private void ShowNode(string id)
        {
            Node node = m_nodes[id];

            isActive = true;
            m_window.gameObject.SetActive(true);
            m_characterName.text = Localization.Use.Translate("Cowboys", node.character);

            foreach (DialogueButton button in m_buttons) button.gameObject.SetActive(false);

            if (m_typing != null) StopCoroutine(m_typing);
            if (m_speaker != null) m_speaker.DisableSpeak();

            m_typing = StartCoroutine(ShowLine(node));
        }

        private IEnumerator ShowLine(Node node)
        {
            string line = Localization.Use.Translate("Dialogues", node.text);

            if (Options.Use.saveData.animatedDialogues && !Manager.Use.IsDeveloperInEditor())
            {
                m_speaker = null;
                foreach (Character character in FindObjectsOfType<Character>())
                {
                    if (character.characterName == node.character) m_speaker = character;
                }

                if (m_speaker != null) m_speaker.EnableSpeak();

                m_text.text = string.Empty;
                for (int i = 0; i < line.Length; i += 1)
                {
                    m_text.text = m_text.text + line[i];

                    // The pace of the episode title card in Interface.GetEpisodeGreeting.
                    yield return new WaitForSeconds(1f / 30);
                }

                if (m_speaker != null) m_speaker.DisableSpeak();
                m_speaker = null;
            }
            else
            {
                m_text.text = line;
            }

            for (int i = 0; i < m_buttons.Length; i += 1)
            {
                if (i >= node.answers.Count) continue;

                Answer answer = node.answers[i];
                DialogueButton button = m_buttons[i];

                button.gameObject.SetActive(true);
                button.text.text = Localization.Use.Translate("Dialogues", answer.text);
                button.animate = true;
                button.button.onClick.RemoveAllListeners();
                button.button.onClick.AddListener(() => Choose(answer));
            }
        }

        private void Choose(Answer answer)
        {
            // The next node shows, or the window closes, before the quest step, so that the step
            // can open the next dialogue.
            if (string.IsNullOrEmpty(answer.next))
            {
                isActive = false;
                m_window.gameObject.SetActive(false);
            }
            else
            {
                ShowNode(answer.next);
            }

            if (!string.IsNullOrEmpty(answer.quest)) QuestManager.SetQuestStatus(answer.quest, answer.value);

            if (!string.IsNullOrEmpty(answer.transition))
            {
                foreach (Transitions transitions in FindObjectsOfType<Transitions>())
                {
                    if (transitions.name == answer.transition)
                    {
                        transitions.Transition();
                        break;
                    }
                }
            }
        }
    }
}
