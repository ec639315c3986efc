/*
 * Runs a third quest as steps 2 to 13. Each SetQuestStatus call stores the step in a static value
 * read through questValue, then changes dialogue nodes, buttons, props and character lists. The
 * load parameter is never read, so SetQuestStatusOnLoad replays each saved step with its messages,
 * sounds and dialogues. Step 10 starts Finish, which shows the completion message, rebuilds the
 * Dalton Ranch character list and registers a trigger there for step 11. Steps 11 to 13 then play
 * a closing scene whose timed callbacks end by loading scene 0. Negative values are stored and
 * otherwise ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Privatro.Brivinia
{
    public class QuestMap : MonoBehaviour
    {
        private static QuestMap m_internal;

        [Header("Logic")]
        [SerializeField] private Character m_ricardo;
        [SerializeField] private Character m_emmett;
        [SerializeField] private Character m_markus;

        [SerializeField] private DialogueTrigger m_emmettDialogue;
        [SerializeField] private Button m_interactiveObjectVault;
        [SerializeField] private Button m_interactiveObjectChest;
        [SerializeField] private Button m_questTriggerVault;
        [SerializeField] private Button m_questTriggerChest;
        [SerializeField] private Button m_questTriggerHay;
        [SerializeField] private QuestTrigger m_chestQT;
        [SerializeField] private SoundManagerComponentUI m_chestQTSound;
        [SerializeField] private Characters m_daltonRanchoCharacters;
        [SerializeField] private Characters m_loungeCharacters;
        [SerializeField] private Characters m_bedroomCharacters;
        [SerializeField] private GameObject m_loungeMug;
        [SerializeField] private GameObject m_bedroomChair;
        [SerializeField] private Transitions m_fromDaltonRanchoToLounge;
        [SerializeField] private Location m_lounge;
        [SerializeField] private Location m_daltonRanch;

        private static int m_value;

        public static QuestMap Use
        {
            get { return m_internal; }
        }

        private void Awake()
        {
            m_internal = this;
        }

        public static int questValue
        {
            get { return m_value; }
        }

        public void SetQuestStatusOnLoad(int[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                SetQuestStatus(values[i], true);
            }
        }

        public void SetQuestStatus(int value, bool load = false)
        {
            m_value = value;

            if (m_value < 0) return;

            switch (m_value)
            {
                case 2:
                    MessageArray.messages.Add(new MessageArray.Message(string.Format("{0}{1}", Localization.Use.Translate("Quests", "Quest_Started"), Localization.Use.Translate("Quests", "Quest_Map")), 5));
                    SoundManager.PlaySound("Start Quest", 1);
                    m_emmettDialogue.node = 29;
                    break;
                case 3:
                    m_emmettDialogue.node = 35;
                    DialogueManager.StartDialogue("Ricardo", 10);
                    break;
                case 4:
                    // Chained assignment: both the vault and chest objects become non-interactive.
                    m_interactiveObjectVault.interactable = m_interactiveObjectChest.interactable = false;
                    m_questTriggerChest.gameObject.SetActive(true);
                    break;                
                case 5:
                    m_emmett.DisableSpeak();
                    m_emmett.SetAnimator("set_sit", false, "idle");
                    DialogueManager.StartDialogue("Ricardo", 11);

                    // RemoveAt(1) needs the bedroom list to hold at least two entries; together
                    // with the lounge addition below, this moves Emmett from bedroom to lounge.
                    m_bedroomCharacters.charactersOnLoad.RemoveAt(1);
                    m_loungeMug.SetActive(false);
                    m_bedroomChair.SetActive(true);
                    m_questTriggerHay.interactable = true;

                    Characters.CharactersOnLoad emmettOnLoad = new Characters.CharactersOnLoad();
                    emmettOnLoad.character = m_emmett;
                    emmettOnLoad.enabled = true;
                    emmettOnLoad.position = new Vector2(-0.026f, 0.063f);
                    emmettOnLoad.scale = new Vector2(1.1f,1.1f);
                    m_loungeCharacters.charactersOnLoad.Add(emmettOnLoad);

                    // The mug animation starts while the lounge mug object is hidden; step 6
                    // reverses both.
                    m_emmett.SetAnimator("set_idle_mug", true, "idle_mug");
                    break;
                case 6:
                    m_questTriggerVault.gameObject.SetActive(true);

                    m_emmett.SetAnimator("set_idle_mug", false, "idle");
                    m_loungeMug.SetActive(true);
                    // new Vector3(x, y) leaves z at 0, so the mug is placed at world depth 0.
                    m_loungeMug.transform.position = new Vector3(-0.581f, 0.366f);
                    break;
                case 7:
                    m_questTriggerChest.gameObject.SetActive(true);
                    // Reconfigures the chest trigger for a second use, with value 8, which this
                    // switch handles next, and a chest sound.
                    m_chestQT.m_messageID = "Quest_Map_Map_Taken";
                    m_chestQT.m_setTheValue = 8;
                    m_chestQTSound.m_soundName = "Chest";
                    break;
                case 8:
                    DialogueManager.StartDialogue("Ricardo", 12);
                    // Steps 8 to 10 each queue a message from the Messages table rather than the
                    // Quests table.
                    MessageArray.messages.Add(new MessageArray.Message(Localization.Use.Translate("Messages", "Quest_Map_Spare_Key_Vault_Taken"), 3));
                    break;
                case 9:
                    MessageArray.messages.Add(new MessageArray.Message(Localization.Use.Translate("Messages", "Quest_Map_Map_Given"), 5));
                    break;
                case 10:
                    MessageArray.messages.Add(new MessageArray.Message(Localization.Use.Translate("Messages", "Quest_Map_Map_With_Ads_Taken"), 5));
                    // Interaction stays off until Finish ends, about twelve seconds later (2 + 5 +
                    // 5).
                    Manager.Use.gameCamera.accessToInteractive = false;
                    StartCoroutine(Finish());
                    break;
                case 11:
                    Manager.Use.playerInterface.gameObject.SetActive(false);
                    DialogueManager.StartDialogue("Markus", 5);
                    break;
                case 12:
                    m_markus.SetAnimator("raise_weapon", true, "stay_with_weapon");
                    // Both callbacks are found by name: HandsUp fires 0.375 s after the weapon is
                    // raised, and Freeze starts Markus's next dialogue at 3 s.
                    Invoke("HandsUp", 0.375f);
                    Invoke("Freeze", 3);
                    break;
                case 13:
                    m_fromDaltonRanchoToLounge.greeting = "To_Be_Continued/To_Be_Continued_Message";
                    m_fromDaltonRanchoToLounge.transitionSound = null;
                    m_fromDaltonRanchoToLounge.Transition();
                    // Keeps the lounge camera's y and sets x to 0; the two-argument Vector3
                    // constructor also sets z to 0.
                    m_lounge.cameraPosition = new Vector3(0, m_lounge.cameraPosition.y);
                    m_loungeCharacters.charactersOnLoad.Clear();
                    // ReloadScene loads scene 0 six and a half seconds after this step.
                    Invoke("ReloadScene", 6.5f);
                    break;
            }
        }

        private void HandsUp()
        {
            Manager.Use.Vibrate();
            m_ricardo.SetAnimator("hands_up", true, "with_hands");
        }

        private void ReloadScene()
        {
            Manager.Use.LoadScene(0);
        }

        private void Freeze()
        {
            DialogueManager.StartDialogue("Markus", 13);
        }

        private IEnumerator Finish()
        {
            // Timeline: 2 s, then the completion message; 5 s, then the ranch list is rebuilt and
            // footsteps play; 5 s, then Ricardo's dialogue.
            yield return new WaitForSeconds(2);

            MessageArray.messages.Add(new MessageArray.Message(string.Format("{0}{1}", Localization.Use.Translate("Quests", "Quest_Completed"), Localization.Use.Translate("Quests", "Quest_Map")), 2));
            SoundManager.PlaySound("Complete Quest", 1);

            yield return new WaitForSeconds(5);

            // The ranch list is cleared first, so afterwards it holds only Ricardo and Markus.
            m_daltonRanchoCharacters.charactersOnLoad.Clear();
            // z is -10 here, unlike the lounge position set in step 13, which ends with z 0.
            m_daltonRanch.cameraPosition = new Vector3(1.08f, 0.5f, -10);

            Characters.CharactersOnLoad ricardoOnLoad = new Characters.CharactersOnLoad();
            ricardoOnLoad.character = m_ricardo;
            ricardoOnLoad.enabled = true;
            ricardoOnLoad.position = new Vector2(1.006f, 0.078f);
            ricardoOnLoad.scale = new Vector2(0.7f, 0.7f);
            m_daltonRanchoCharacters.charactersOnLoad.Add(ricardoOnLoad);

            Characters.CharactersOnLoad markusOnLoad = new Characters.CharactersOnLoad();
            markusOnLoad.character = m_markus;
            markusOnLoad.enabled = true;
            markusOnLoad.position = new Vector2(1.865f, 0.119f);
            markusOnLoad.scale = new Vector2(-0.8f, 0.8f);
            m_daltonRanchoCharacters.charactersOnLoad.Add(markusOnLoad);

            // Registers a ranch trigger for step 11 of this quest.
            Manager.Use.locationTriggers.Add(new LocationTrigger(Manager.Use.daltonRanch, "Map", 11));

            SoundManager.PlaySound("Steps", 1);
            yield return new WaitForSeconds(5);

            DialogueManager.StartDialogue("Ricardo", 13);
            // Restores the interaction turned off in step 10.
            Manager.Use.gameCamera.accessToInteractive = true;
        }
    }
}
