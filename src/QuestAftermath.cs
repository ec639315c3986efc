/*
 * Applies the scene changes for one quest's numbered steps. Each SetQuestStatus call stores the
 * step in a static value read through questValue, then changes props, animations, dialogue nodes
 * and the per-location character lists. Steps 1 and 3 edit those lists and reload the current
 * location through ShowJane and HideMarkus. In live play these run one second after a fade starts;
 * on load they run at once. SetQuestStatusOnLoad replays saved steps in array order with the load
 * flag set, which skips most messages, sounds, fades and dialogues. Step 4 sets the quest named
 * Map to 0 through QuestManager.
 */
using UnityEngine;

namespace Privatro.Brivinia
{
    public class QuestAftermath : MonoBehaviour
    {
        /// <summary>
        /// Set by each Awake and returned by Use, so the most recently awakened instance is the one
        /// other code reaches.
        /// </summary>
        private static QuestAftermath m_internal;

        [Header("Logic")]
        [SerializeField] private Character m_ricardo;
        [SerializeField] private Character m_emmett;
        [SerializeField] private Character m_jane;
        [SerializeField] private Character m_markus;
        [SerializeField] private DialogueTrigger m_janeDialogue;
        [SerializeField] private Characters m_loungeCharacters;
        [SerializeField] private Characters m_bedroomCharacters;
        [SerializeField] private Characters m_barnCharacters;
        [SerializeField] private GameObject m_loungeChair;
        [SerializeField] private GameObject m_bedroomChair;
        [SerializeField] private GameObject m_loungeMug;
        [SerializeField] private Location m_fromBarnToDaltonRancho;

        /// <summary>
        /// Shared by all instances; every SetQuestStatus call overwrites it, negative values
        /// included, before any step logic runs.
        /// </summary>
        private static int m_value;
        /// <summary>
        /// Load flag of the latest SetQuestStatus call, read later by ShowJane and HideMarkus; a
        /// new call before an Invoke fires changes which branch they take.
        /// </summary>
        private bool m_load;

        public static QuestAftermath Use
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

        private void CompleteQuest()
        {
            // The two translated strings are joined with no separator between them.
            MessageArray.messages.Add(new MessageArray.Message(string.Format("{0}{1}", Localization.Use.Translate("Quests", "Quest_Completed"), Localization.Use.Translate("Quests", "Quest_Aftermath")), 2));
            SoundManager.PlaySound("Complete Quest", 1);
        }

        /// <summary>
        /// Steps run in array order; since steps 1 and 3 both edit the lounge list, the order
        /// decides which entry step 3's RemoveAt(1) takes out.
        /// </summary>
        public void SetQuestStatusOnLoad(int[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                SetQuestStatus(values[i], true);
            }
        }

        /// <summary>
        /// Example: SetQuestStatus(-1, true) only sets Jane's trigger to node 10 and returns; any
        /// other negative value is just stored.
        /// </summary>
        public void SetQuestStatus(int value, bool load = false)
        {
            m_value = value;
            m_load = load;

            // -1 marks the quest as finished: it starts Jane's closing dialogue, points her
            // trigger at node 10 and shows the completed message before the negative-value return
            // below. On load only the trigger's node is restored.
            if (m_value == -1)
            {
                if (!load) DialogueManager.StartDialogue("Jane", 10);
                m_janeDialogue.node = 10;
                if (!load) CompleteQuest();
            }

            if (m_value < 0) return;

            switch (m_value)
            {
                case 0:
                    // Step 0 acts only in live play; on load Ricardo, Emmett and the lounge chair
                    // are left as the scene has them.
                    if (load) return;
                    m_ricardo.SetAnimator("smoking", false, "idle");
                    DialogueManager.StartDialogue("Emmett", 14);
                    m_emmett.DisableSpeak();
                    m_emmett.SetAnimator("set_idle_mug_sit", true, "idle_mug_sit");
                    m_loungeChair.SetActive(false);
                    break;
                case 1:
                    // On load Jane is added at once, with no fade or dialogue, before step 3 edits
                    // the lounge list.
                    if (load)
                    {
                        ShowJane();
                        break;
                    }
                    Fader.DarkenAndAnDarken(2, Color.black);
                    // Invoke finds the method by its string name, so renaming ShowJane breaks this
                    // call without a compile error.
                    Invoke("ShowJane", 1);
                    break;
                case 2:
                    if (load) break;
                    MessageArray.messages.Add(new MessageArray.Message(string.Format("{0}{1}", Localization.Use.Translate("Quests", "Quest_Started"), Localization.Use.Translate("Quests", "Quest_Aftermath")), 5));
                    SoundManager.PlaySound("Start Quest", 1);
                    break;
                case 3:
                    // This block runs on load as well, so the exit, props and Emmett's pose are
                    // restored before the load branch.
                    m_fromBarnToDaltonRancho.unlocked = true;
                    Manager.Use.UpdateInterfaceExitOnCurrentLocation();
                    m_loungeChair.SetActive(true);
                    m_loungeMug.SetActive(true);
                    m_bedroomChair.SetActive(false);
                    // RemoveAt(1) needs the lounge list to hold at least two entries, else it
                    // throws ArgumentOutOfRangeException.
                    m_loungeCharacters.charactersOnLoad.RemoveAt(1);
                    m_emmett.SetAnimator("set_idle_mug_sit", false, "idle");
                    if (load)
                    {
                        HideMarkus();
                        break;
                    }
                    Fader.DarkenAndAnDarken(2, Color.black);
                    Invoke("HideMarkus", 1);
                    break;
                case 4:
                    m_janeDialogue.node = 1;
                    // Applied each time this step runs, load included.
                    QuestManager.SetQuestStatus("Map", 0);
                    break;
            }
        }

        private void HideMarkus()
        {
            // Same index rule as in step 3: the barn list must still have a second entry when this
            // runs, one second after the fade starts or at once on load.
            m_barnCharacters.charactersOnLoad.RemoveAt(1);
            // On load the skin is reset without the fader, matching the fade that step 3 skips on
            // load.
            if (m_load) m_markus.ResetSkinWithoutFader("Bandit");
            else m_markus.ResetSkin("Bandit");
            m_emmett.SetAnimator("set_sit", true, "sit");

            // Each call appends a new Emmett entry to the bedroom list at a fixed position;
            // nothing here checks for an existing one.
            Characters.CharactersOnLoad emmettOnLoad = new Characters.CharactersOnLoad();
            emmettOnLoad.character = m_emmett;
            emmettOnLoad.enabled = true;
            emmettOnLoad.position = new Vector2(-0.582f, 0.108f);
            emmettOnLoad.scale = new Vector2(1.1f, 1.1f);
            m_bedroomCharacters.charactersOnLoad.Add(emmettOnLoad);

            // The reload follows both list edits, and Ricardo's dialogue follows the reload.
            Manager.Use.ReloadCurrentLocation();
            if (!m_load) DialogueManager.StartDialogue("Ricardo", 9);
        }

        private void ShowJane()
        {
            Characters.CharactersOnLoad janeOnLoad = new Characters.CharactersOnLoad();
            janeOnLoad.character = m_jane;
            janeOnLoad.enabled = true;
            janeOnLoad.position = new Vector2(-0.48f, 0.06f);
            // Jane's entry gets a negative x scale, while the Emmett and Ricardo entries added in
            // these quests use positive ones.
            janeOnLoad.scale = new Vector2(-1.1f, 1.1f);
            m_loungeCharacters.charactersOnLoad.Add(janeOnLoad);

            Manager.Use.ReloadCurrentLocation();
            if (!m_load) DialogueManager.StartDialogue("Emmett", 26);
        }
    }
}
