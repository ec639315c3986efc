/*
 * Steps a tutorial through values 0 to 10. Each SetQuestStatus call stores the value in a static
 * field read through questValue, then changes camera permissions, buttons, the Ricardo dialogue
 * trigger and the barn link. Unlike the quest classes, there is no load replay and no
 * negative-value check. Several steps defer their work: step 0 waits in Zero for the fader, and
 * steps 1 and 2 start dialogues after delays. Steps 6 and 8 fade, lock interaction and register a
 * trigger for the arrival step (7 at the barn, 9 back here). Half a second later they clear one
 * location's character list and reload the current location.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

namespace Privatro.Brivinia
{
    public class QuestTutorialIntroduction : MonoBehaviour
    {
        private static QuestTutorialIntroduction m_internal;

        [SerializeField] private Character m_ricardo;
        [SerializeField] private Button m_questTrigger;
        [SerializeField] private Button m_ricardoDialogueTriggerButton;
        [SerializeField] private Button m_fromThisToBarn;
        [SerializeField] private DialogueTrigger m_ricardoDialogueTrigger;
        [SerializeField] private Location m_barn;
        [SerializeField] private Location m_this;
        [SerializeField] private Characters m_barnCharacters;
        [SerializeField] private Characters m_currentCharacters;
        [SerializeField] private GameObject m_playerInterface;
        [SerializeField] private GameObject m_menuButton;

        private static int m_value;

        public static QuestTutorialIntroduction Use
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
        
        public void SetQuestStatus(int value)
        {
            m_value = value;

            switch (m_value)
            {
                case 0:
                    StartCoroutine(Zero());
                    break;
                case 1:
                    // First and Second are invoked by name, so renaming them breaks these calls
                    // without a compile error.
                    Invoke("First", 2);
                    Manager.Use.gameCamera.accessToMoveCamera = false;
                    // The barn exit stays hidden from step 1 until step 6 shows it; step 10 hides
                    // it again.
                    m_fromThisToBarn.gameObject.SetActive(false);
                    break;
                case 2:
                    Invoke("Second", 3);
                    Manager.Use.gameCamera.accessToMoveCamera = false;
                    break;
                case 3:
                    // Chained assignment enables both camera movement and interaction.
                    Manager.Use.gameCamera.accessToMoveCamera = Manager.Use.gameCamera.accessToInteractive = true;
                    m_questTrigger.interactable = true;
                    break;
                case 4:
                    m_questTrigger.interactable = false;
                    DialogueManager.StartDialogue("Tutorial", 7);
                    m_ricardoDialogueTriggerButton.interactable = true;
                    break;
                case 5:
                    // Points Ricardo's trigger at Tutorial node 8; step 6 and Fourth later move it
                    // to 9 and 10.
                    m_ricardoDialogueTrigger.dialogueFile = "Tutorial";
                    m_ricardoDialogueTrigger.node = 8;
                    break;
                case 6:
                    m_fromThisToBarn.gameObject.SetActive(true);
                    m_ricardoDialogueTrigger.node = 9;
                    Fader.DarkenAndAnDarken(1, Color.black);
                    Manager.Use.gameCamera.accessToInteractive = false;
                    // The trigger carries step 7, which starts the barn dialogue; Third runs half
                    // a second later.
                    Manager.Use.locationTriggers.Add(new LocationTrigger(Manager.Use.introductionTutorialBarn, "TutorialIntroduction", 7));
                    Invoke("Third", 0.5f);
                    break;
                case 7:
                    DialogueManager.StartDialogue("Tutorial", 9);
                    break;
                case 8:
                    Fader.DarkenAndAnDarken(1, Color.black);
                    Manager.Use.gameCamera.accessToInteractive = false;
                    // Mirrors step 6 in the other direction, registering step 9 for the tutorial
                    // location.
                    Manager.Use.locationTriggers.Add(new LocationTrigger(Manager.Use.introductionTutorial, "TutorialIntroduction", 9));
                    Invoke("Fourth", 0.5f);
                    break;
                case 9:
                    DialogueManager.StartDialogue("Tutorial", 10);
                    m_menuButton.SetActive(true);
                    break;
                case 10:
                    m_ricardoDialogueTriggerButton.interactable = false;
                    Manager.Use.gameCamera.accessToMoveCamera = true;
                    m_fromThisToBarn.gameObject.SetActive(false);
                    break;
            }
        }

        private IEnumerator Zero()
        {
            // Polls once per frame until Fader.screenColor is true; if it never turns true, the
            // setup below never runs.
            while(!Fader.screenColor)
            {
                yield return null;
            }

            m_ricardo.SetAnimator("with_cigarette", false, "idle");            
            m_menuButton.SetActive(false);            
            m_playerInterface.SetActive(true);
            Manager.Use.gameCamera.accessToInteractive = false;
            m_ricardoDialogueTriggerButton.interactable = false;
            // Unlocks the barn and links it back to this location; Fourth sets the same link
            // again.
            m_barn.unlocked = true;
            m_barn.toLocation = m_this;
        }

        private void First()
        {
            DialogueManager.StartDialogue("Tutorial", 3);
        }

        private void Second()
        {
            DialogueManager.StartDialogue("Tutorial", 6);
        }

        private void Third()
        {
            // Clears this location's list before reloading, so it reloads with no listed
            // characters until Fourth adds Ricardo's entry.
            m_currentCharacters.charactersOnLoad.Clear();
            Manager.Use.ReloadCurrentLocation();
            Manager.Use.gameCamera.accessToInteractive = true;
        }

        private void Fourth()
        {
            m_barnCharacters.charactersOnLoad.Clear();
            Manager.Use.ReloadCurrentLocation();
            Manager.Use.gameCamera.accessToInteractive = true;
            // Step 8 turned interaction off; it comes back here, after the reload.
            m_ricardoDialogueTrigger.node = 10;

            // Ricardo's entry is added only after the ReloadCurrentLocation call above.
            Characters.CharactersOnLoad ricardoOnLoad = new Characters.CharactersOnLoad();
            ricardoOnLoad.character = m_ricardo;
            ricardoOnLoad.enabled = true;
            ricardoOnLoad.position = new Vector2(-1.67f, 0.132f);
            ricardoOnLoad.scale = new Vector2(0.7f, 0.7f);
            m_currentCharacters.charactersOnLoad.Add(ricardoOnLoad);

            m_barn.toLocation = m_this;
        }
    }
}
