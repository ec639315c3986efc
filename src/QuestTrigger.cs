/*
 * Applies a configured quest value when Action is called and then destroys, hides or keeps its
 * game object. Nothing happens unless the game camera currently allows interaction.
 */
using UnityEngine;

namespace Privatro.Brivinia
{
    /// <summary>
    /// The script that sets the new quest status.
    /// </summary>
    public class QuestTrigger : MonoBehaviour
    {
        [SerializeField] public string m_questName;
        [SerializeField] public int m_setTheValue;
        [SerializeField] public Mode m_ActionBeforeClick;
        [SerializeField] public string m_messageID;
        
        public enum Mode
        {
            Destroy,
            Hide,
            Nothing
        }

        public void Action()
        {
            if(Manager.Use.gameCamera.accessToInteractive)
            {
                // Set new status quest
                QuestManager.SetQuestStatus(m_questName, m_setTheValue);
                
                // The quest status is set before this switch, so it is applied even when the
                // object is then destroyed or hidden. Each mode queues the translated message only
                // when m_messageID is non-empty, then vibrates.
                switch(m_ActionBeforeClick)
                {
                    case Mode.Destroy:

                        if(!string.IsNullOrEmpty(m_messageID))
                            MessageArray.messages.Add(new MessageArray.Message(Localization.Use.Translate("Messages", m_messageID), 5));

                        Manager.Use.Vibrate();
                        // Unity destroys the object at the end of the frame, so the rest of this
                        // call still runs; Hide only deactivates it, so it can be reactivated.
                        Destroy(gameObject);
                        break;
                        
                    case Mode.Hide:

                        if(!string.IsNullOrEmpty(m_messageID))
                            MessageArray.messages.Add(new MessageArray.Message(Localization.Use.Translate("Messages", m_messageID), 5));

                        Manager.Use.Vibrate();
                        gameObject.SetActive(false);
                        break;

                    case Mode.Nothing:

                        if(!string.IsNullOrEmpty(m_messageID))
                            MessageArray.messages.Add(new MessageArray.Message(Localization.Use.Translate("Messages", m_messageID), 5));

                        Manager.Use.Vibrate();
                        break;
                }
            }
        }
    }
}
