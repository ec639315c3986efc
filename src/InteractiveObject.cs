/*
 * Steps an object through a list of dialogue states on each Action call. The state at the counter
 * starts its dialogue node and plays its sound. It can also hand new states to other objects and
 * remove itself. Once the counter passes the end of the list, the last state repeats. Friended
 * entries are copied as fresh states onto the target's list, so progress on one object can add
 * lines to another.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Privatro.Brivinia
{
    public class InteractiveObject : MonoBehaviour
    {
        /// <summary>
        /// Recipe for a state that gets appended to another object's list when the owning state
        /// plays.
        /// </summary>
        [System.Serializable]
        public class FriendedInteractiveObject
        {
            public string ID;
            public InteractiveObject interactiveObject;
            public string soundName;
            public bool disposable;
        }

        [System.Serializable]
        public class State
        {
            public string ID;
            public string soundName;
            public bool disposable;
            public List<FriendedInteractiveObject> friendedInteractiveObjects;

            public State()
            {
            }

            /// <summary>
            /// Starts with an empty friend list, so states created at runtime by Action pass
            /// nothing further on.
            /// </summary>
            public State(string ID, string soundName, bool disposable)
            {
                this.ID = ID;
                this.soundName = soundName;
                this.disposable = disposable;

                friendedInteractiveObjects = new List<FriendedInteractiveObject>();
            }
        }

        public List<State> states;
        /// <summary>
        /// Index of the next state to play. It can run past the end of the list, and Action then
        /// treats it as the last state.
        /// </summary>
        private int m_counter;

        private void Start()
        {
            m_counter = 0;
        }

        public void Action()
        {
            if (states.Count > 0)
            {
                int index;

                // Reading the ID throws when the counter is out of range, and the catch then picks
                // the last state. With three states and the counter at 5, index becomes 2.
                try
                {
                    _ = states[m_counter].ID;

                    index = m_counter;
                }
                catch
                {
                    index = states.Count - 1;
                }

                // An empty ID makes the tap do nothing and leaves the counter unchanged.
                if (!string.IsNullOrEmpty(states[index].ID))
                {
                    StartDialogue(states[index].ID);

                    // The counter advances even when StartDialogue declined to open the dialogue.
                    m_counter += 1;

                    if (!string.IsNullOrEmpty(states[index].soundName)) SoundManager.PlaySound(states[index].soundName);

                    if (states[index].friendedInteractiveObjects.Count > 0)
                    {
                        for (int i = 0; i < states[index].friendedInteractiveObjects.Count; i += 1)
                        {
                            // Each target gets a new State built from the entry. The entry itself
                            // stays, so playing this state again appends another copy.
                            states[index].friendedInteractiveObjects[i].interactiveObject.states.Add(new State(
                                states[index].friendedInteractiveObjects[i].ID,
                                states[index].friendedInteractiveObjects[i].soundName,
                                states[index].friendedInteractiveObjects[i].disposable
                                ));
                        }
                    }

                    if (states[index].disposable)
                    {
                        // Removing the item shifts later states down, so the next tap plays the
                        // one that takes its index. With states [A,B,C] and A disposable, that is B.
                        states.RemoveAt(index);
                        m_counter = index;

                        return;
                    }
                }
            }
            else
            {
                // With no states the counter is reset, so states added later start from the first.
                m_counter = 0;
            }
        }

        private void StartDialogue(string node)
        {
            // Dialogue opens only when none is active, the game isn't paused, the fader reports a
            // clear screen and the camera allows interaction.
            if (!DialogueManager.isActive && !Manager.Use.pause && Fader.screenClear && Manager.Use.gameCamera.accessToInteractive)
            {
                DialogueManager.StartDialogue("Interactive Objects", node);
            }
        }
    }
}
