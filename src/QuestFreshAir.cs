/*
 * Runs another quest as numbered steps grouped in bands (1–2, 10–12, 20–22, 30–37). Each
 * SetQuestStatus call stores the step in a static value read through questValue, then changes
 * transitions, buttons, skins, camera access and character lists. Some steps advance the quest on
 * their own: RemoveTheDarkness ends by applying step 2, steps 32, 33 and 34 call SetQuestStatus
 * again to reach 35, and Smoking writes -1 straight into the value after step 37. The load flag
 * only silences the start and completion messages. Every other step, coroutines and dialogues
 * included, runs the same when SetQuestStatusOnLoad replays saved values. Step 36 registers a
 * lounge trigger for the Aftermath quest at step 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Privatro.Brivinia
{
    public class QuestFreshAir : MonoBehaviour
    {
        private static QuestFreshAir m_internal;

        [Header("Interface")]
        [SerializeField] private GameObject m_playerInterface;
        [Header("Logic")]
        [SerializeField] private Character m_ricardo;
        [SerializeField] private Character m_emmett;
        [SerializeField] private Characters m_loungeCharacters;
        [SerializeField] private Characters m_bedroomCharacters;
        [SerializeField] private DialogueTrigger m_emmettDialogue;
        [SerializeField] private SpriteRenderer m_basementDarkness;
        [SerializeField] private Transitions m_fromBasementToLounge;
        [SerializeField] private Transitions m_fromLoungeToBedroom;
        [SerializeField] private Transitions m_fromDaltonRanchoToLounge;
        [SerializeField] private Location m_fromLoungeToDaltonRancho;
        [SerializeField] private GameObject m_openBlackboard;
        [SerializeField] private GameObject m_bedroomChair;
        [SerializeField] private Button m_keysQuestTrigger;
        [SerializeField] private Button m_shelfQuestTrigger;
        [SerializeField] private Button m_interactiveObjectKettle;

        /// <summary>
        /// Shared static step; Smoking also writes it directly, bypassing SetQuestStatus.
        /// </summary>
        private static int m_value;

        public static QuestFreshAir Use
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

        private void Start()
        {
            // Registers a basement trigger for this quest with step 0; no case handles 0, so
            // applying it only stores the value.
            Manager.Use.locationTriggers.Add(new LocationTrigger(Manager.Use.basement, "FreshAir", 0));
        }

        private void CompleteQuest()
        {
            MessageArray.messages.Add(new MessageArray.Message(string.Format("{0}{1}", Localization.Use.Translate("Quests", "Quest_Completed"), Localization.Use.Translate("Quests", "Quest_Fresh_Air")), 2));
            SoundManager.PlaySound("Complete Quest", 1);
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

            // The -1 that Smoking writes never passes through here, so this message appears only
            // for a -1 passed in during live play.
            if (m_value == -1 && !load) CompleteQuest();

            if (m_value < 0) return;

            switch (m_value)
            {
                case 1:
                    // Interaction stays off until RemoveTheDarkness finishes and applies step 2,
                    // which turns it back on.
                    Manager.Use.gameCamera.accessToInteractive = false;
                    m_ricardo.SetAnimator("with_cigarette", false, "idle");
                    m_ricardo.ResetSkinWithoutFader("Shirt");
                    // Starts even on load, so a replayed step 1 fades the basement again and then
                    // applies step 2 with its dialogue.
                    StartCoroutine(RemoveTheDarkness());
                    break;
                case 2:
                    DialogueManager.StartDialogue("Ricardo", 2);
                    Manager.Use.gameCamera.accessToInteractive = true;
                    break;
                case 10:
                    if (!load)
                    {
                        MessageArray.messages.Add(new MessageArray.Message(string.Format("{0}{1}", Localization.Use.Translate("Quests", "Quest_Started"), Localization.Use.Translate("Quests", "Quest_Fresh_Air")), 5));
                        SoundManager.PlaySound("Start Quest", 1);
                    }

                    m_playerInterface.SetActive(true);

                    break;
                case 11:
                    m_fromBasementToLounge.dialogueFile = string.Empty;
                    break;
                case 12:
                    m_openBlackboard.SetActive(true);
                    m_fromLoungeToBedroom.unlocked = true;
                    break;
                case 20:
                    Fader.DarkenAndAnDarken(2, Color.black);
                    // UntiedEmmett locks camera movement and interaction; step 21 turns both back
                    // on.
                    StartCoroutine(UntiedEmmett());
                    break;
                case 21:
                    m_keysQuestTrigger.interactable = true;
                    Manager.Use.gameCamera.accessToInteractive = true;
                    Manager.Use.gameCamera.accessToMoveCamera = true;
                    m_emmettDialogue.node = 7;
                    break;
                case 22:
                    m_fromLoungeToDaltonRancho.unlocked = true;
                    break;
                case 30:
                    // Relocks the exit that step 22 unlocked and gives it a locked message; step
                    // 35 unlocks it again.
                    m_fromLoungeToDaltonRancho.dialogueFile = string.Empty;
                    m_fromLoungeToDaltonRancho.unlocked = false;
                    m_fromLoungeToDaltonRancho.lockedMessageID = "Monologue_Northen_Plateau_Locked_Because_Cold";
                    m_emmettDialogue.node = 8;
                    m_emmett.ResetSkin("Coat");
                    break;
                case 31:
                    m_shelfQuestTrigger.interactable = true;
                    break;
                case 32:
                    m_emmett.ResetSkin("Sweater", false);
                    m_ricardo.ResetSkin("Coat");
                    // Nested calls pass no load flag, so they run as live play; SetQuestStatus(32)
                    // ends with m_value at 35.
                    SetQuestStatus(35);
                    break;
                case 33:
                    // Trace: 33 stores 33 and calls 32. Step 32 swaps the skins and calls 35,
                    // which unlocks the exit and adds the ranch trigger, so m_value ends at 35.
                    SetQuestStatus(32);
                    break;
                case 34:
                    m_shelfQuestTrigger.interactable = false;
                    m_ricardo.ResetSkin("Jacket", false);
                    SetQuestStatus(35);
                    break;
                case 35:
                    m_fromLoungeToDaltonRancho.unlocked = true;
                    // Each time step 35 is applied, another Dalton Ranch trigger for step 36 is
                    // appended, whether it was reached from 32 or from 34.
                    Manager.Use.locationTriggers.Add(new LocationTrigger(Manager.Use.daltonRanch, "FreshAir", 36));
                    break;
                case 36:
                    m_fromDaltonRanchoToLounge.greeting = "After_20_Minutes/In_Lounge";
                    DialogueManager.StartDialogue("Ricardo", 8);
                    Manager.Use.locationTriggers.Add(new LocationTrigger(Manager.Use.lounge, "Aftermath", 0));

                    // Moves Emmett: index 1 is removed from the bedroom list, which must hold at
                    // least two entries, and a new entry is added to the lounge list.
                    m_bedroomCharacters.charactersOnLoad.RemoveAt(1);

                    Characters.CharactersOnLoad emmettOnLoad = new Characters.CharactersOnLoad();
                    emmettOnLoad.character = m_emmett;
                    emmettOnLoad.enabled = true;
                    emmettOnLoad.position = new Vector2(0.538f, 0.04f);
                    emmettOnLoad.scale = new Vector2(1.1f, 1.1f);
                    m_loungeCharacters.charactersOnLoad.Add(emmettOnLoad);
                    break;
                case 37:
                    // The completion message is shown here rather than through the -1 branch,
                    // because Smoking sets -1 directly.
                    CompleteQuest();
                    m_interactiveObjectKettle.interactable = false;
                    Manager.Use.gameCamera.accessToInteractive = false;
                    Manager.Use.gameCamera.accessToMoveCamera = false;
                    Fader.DarkenAndAnDarken(2, Color.black);
                    StartCoroutine(Smoking());
                    break;
                default:
                    break;
            }
        }

        private IEnumerator Smoking()
        {
            // Waits one second after the fade from step 37 starts before hiding the interface.
            yield return new WaitForSeconds(1);
            Manager.Use.playerInterface.gameObject.SetActive(false);

            m_ricardo.SetAnimator("smoking", true, "smoking");
            yield return new WaitForSeconds(5);

            // After five seconds of the smoking animation, the interface and both camera
            // permissions locked in step 37 come back.
            Manager.Use.playerInterface.gameObject.SetActive(true);

            Manager.Use.gameCamera.accessToInteractive = true;
            Manager.Use.gameCamera.accessToMoveCamera = true;

            m_fromDaltonRanchoToLounge.Transition();

            // Written only after the transition is triggered; the greeting set in step 36 is
            // cleared last.
            m_value = -1;
            m_fromDaltonRanchoToLounge.greeting = string.Empty;
        }

        private IEnumerator UntiedEmmett()
        {
            Manager.Use.gameCamera.accessToInteractive = false;
            Manager.Use.gameCamera.accessToMoveCamera = false;
            yield return new WaitForSeconds(1);
            m_emmett.SetAnimator("idle", true, "idle");
            m_bedroomChair.gameObject.SetActive(true);
            DialogueManager.StartDialogue("Emmett", 4);
        }

        private IEnumerator RemoveTheDarkness()
        {
            // Color is a struct, so targetColor is a copy that is edited and written back each
            // frame.
            Color targetColor = m_basementDarkness.color;

            if (!Manager.Use.IsDeveloperInEditor())
            {
                // Alpha drops by 1/255 per frame, so from 1 it takes about 255 frames, roughly
                // four seconds at 60 fps. If alpha starts at 0, the loop is skipped.
                while (m_basementDarkness.color.a > 0)
                {
                    targetColor.a -= 1f / 255f;
                    m_basementDarkness.color = targetColor;
                    yield return null;
                }
            }
            else
            {
                // For a developer in the editor the darkness is cleared at once.
                targetColor.a = 0;
                m_basementDarkness.color = targetColor;
            }

            // Applies step 2 only after the darkness is gone, which starts Ricardo's dialogue and
            // restores interaction.
            SetQuestStatus(2);
        }
    }
}
