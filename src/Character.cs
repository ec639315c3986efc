/*
 * Represents a character with several skin GameObjects, one active at a time, each with an
 * Animator driven by bool parameters named after animations. It remembers the current animation
 * name so OnEnable can set it again, switches skins with or without a screen fade, and toggles a
 * "_speak" variant of the current animation when the current skin lists that animation as having
 * one.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace Privatro.Brivinia {
    public class Character : MonoBehaviour {
        [System.Serializable]
        public struct AnimationState {
            public string name;
            public bool hasSpeak;
        }

        [System.Serializable]
        public struct Skin {
            public string skinName;
            public GameObject gameObject;
            public string startAnimation;
            /// <summary>
            /// Animation names for this skin, each marking whether a matching name plus "_speak"
            /// bool exists.
            /// </summary>
            public AnimationState[] allSkinAnimationsWithSpeak;
        }

        public string characterName;
        public GameObject currentSkin;
        /// <summary>
        /// Seconds for each of the two fades in a faded skin change.
        /// </summary>
        [Range(0, 1)] public float effectTime;
        public List<Skin> skins;

        private bool m_isSpeaking;
        private string m_currentAnimation;

        private void Start () {
            Skin currSkin = CurrentSkin();
            // If currentSkin is not in the list, CurrentSkin returns an empty Skin and the start
            // animation is null.
            m_currentAnimation = currSkin.startAnimation;
        }

        private void OnEnable () {
            if (string.IsNullOrEmpty(m_currentAnimation) == false) {
                // The current name is passed as the third argument so it is kept; the default
                // would record "idle".
                SetAnimator(m_currentAnimation, true, m_currentAnimation);
            }
        }

        public void UpdatePosition (Vector2 position, Vector2 scale) {
            transform.position = position;
            transform.localScale = scale;
        }

        /// <summary>
        /// Swaps at once; a name with no match leaves the current skin active.
        /// </summary>
        public void ResetSkinWithoutFader (string skinName) {
            for (int i = 0; i < skins.Count; i++) {
                if (skinName == skins[i].skinName) {
                    currentSkin.gameObject.SetActive(false);
                    skins[i].gameObject.SetActive(true);
                    currentSkin = skins[i].gameObject;
                }
            }
        }

        public void ResetSkin (string skinName, bool withoutFader = false) {
            for (int i = 0; i < skins.Count; i++) {
                if (skinName == skins[i].skinName) {
                    if (withoutFader) {
                        // Without a fade, the swap waits for Fader.screenColor, and the start
                        // animation is recorded right away.
                        StartCoroutine(ResetSkinWithoutFader(skins[i].gameObject));
                        m_currentAnimation = skins[i].startAnimation;
                        return;
                    }

                    // A faded swap is used only while the screen is clear; otherwise the swap
                    // waits for the fader.
                    if (Fader.screenClear)
                        StartCoroutine(ResetSkinWithFader(skins[i].gameObject));
                    else
                        StartCoroutine(ResetSkinWithoutFader(skins[i].gameObject));
                    m_currentAnimation = skins[i].startAnimation;
                }
            }
        }

        /// <summary>
        /// Callers that omit currentAnimation record "idle" as the current animation, whatever bool
        /// they set.
        /// </summary>
        public void SetAnimator (string animation, bool value, string currentAnimation = "idle") {
            Animator animator = currentSkin.GetComponent<Animator>();
            animator.SetBool(animation, value);
            m_currentAnimation = currentAnimation;
        }

        public void EnableSpeak () {
            // m_isSpeaking keeps a second call from switching again until DisableSpeak runs.
            if (m_isSpeaking == false) {
                Skin currSkin = CurrentSkin();
                for (int i = 0; i < currSkin.allSkinAnimationsWithSpeak.Length; i++) {
                    if (m_currentAnimation == currSkin.allSkinAnimationsWithSpeak[i].name && currSkin.allSkinAnimationsWithSpeak[i].hasSpeak == true) {
                        m_isSpeaking = true;

                        Animator animator = currentSkin.GetComponent<Animator>();
                        animator.SetBool(m_currentAnimation, false);
                        animator.SetBool(m_currentAnimation + "_speak", true);
                    }
                }
            }
        }

        public void DisableSpeak () {
            if (m_isSpeaking == true) {
                m_isSpeaking = false;

                Animator animator = currentSkin.GetComponent<Animator>();
                // Restores the base animation bool and clears its "_speak" variant.
                animator.SetBool(m_currentAnimation, true);
                animator.SetBool(m_currentAnimation + "_speak", false);
            }
        }

        private Skin CurrentSkin () {
            for (int i = 0; i < skins.Count; i++) {
                if (currentSkin == skins[i].gameObject)
                    return skins[i];
            }

            // No match yields a Skin whose fields are all default values.
            return new Skin();
        }

        /// <summary>
        /// The swap happens between two Darken calls, each followed by a wait of effectTime.
        /// </summary>
        private IEnumerator ResetSkinWithFader (GameObject newSkin) {
            Fader.Darken(effectTime, Color.black);
            yield return new WaitForSeconds(effectTime);

            currentSkin.gameObject.SetActive(false);
            newSkin.gameObject.SetActive(true);
            currentSkin = newSkin;

            Fader.Darken(effectTime, Color.black);
            yield return new WaitForSeconds(effectTime);
        }

        private IEnumerator ResetSkinWithoutFader (GameObject newSkin) {
            // Polls each frame until the fader reports screenColor, then swaps.
            while (Fader.screenColor == false) {
                yield return null;
            }

            currentSkin.gameObject.SetActive(false);
            newSkin.gameObject.SetActive(true);
            currentSkin = newSkin;
        }
    }
}
