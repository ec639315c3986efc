/*
 * Drives an orthographic 2D camera that pans horizontally inside a location's sprite bounds and
 * runs the transitions between locations. The long SelectLocation coroutine plays sounds, fades
 * the screen, starts a greeting or dialogue, applies quest triggers, swaps the active location
 * graphics and may wait for an ad. The short overload switches location without fades or ads and
 * is used in Start to open the menu. The access flags are shared state: AdsManager sets
 * accessToSwapLocations back to true, and the coroutine polls that flag to learn that an ad is
 * finished. Update turns mouse drags into horizontal movement clamped to the range that
 * CalculateBounds computes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Privatro.Brivinia {
    [RequireComponent(typeof(Camera))]
    public class CameraController : MonoBehaviour {
        //Camera Movement
        [Header("Camera Movement")]
        [SerializeField] private float m_smoothingSpeed;

        private Vector3 m_min;
        private Vector3 m_max;
        private Camera m_camera;
        /// <summary>
        /// x holds the lowest and y the highest camera x allowed in the current location.
        /// </summary>
        private Vector2 m_range;
        /// <summary>
        /// World point where the current mouse drag began.
        /// </summary>
        private Vector2 m_startPosition;
        /// <summary>
        /// The x position the camera eases toward while smoothing.
        /// </summary>
        private float m_targetPosition;
        private SpriteRenderer m_locationBounds;
        //Effects
        [Header("Effects")]
        [SerializeField] private Vector2 m_transitionRange;
        public bool accessToMoveCamera { get; set; }
        public bool accessToSwapLocations { get; set; }
        public bool accessToInteractive { get; set; }
        public bool isSmoothing { get; set; }

        public IEnumerator SelectLocation (Location location, AudioClip transitionSound, Color effectsColor, string dialogueFile, bool showAd, string greeting) {
            bool isGreeting = false;

            float effectTime = m_transitionRange.x;
            // A null transitionSound throws here and is caught, so effectTime keeps the minimum.
            // Example: a range of (0.5, 2) and a 3.4 s sound give 2.
            try {
                effectTime = Mathf.Clamp(transitionSound.length, m_transitionRange.x, m_transitionRange.y);
            } catch { }

            // In the editor for developers, transitions are cut to 0.1 s.
            if (Manager.Use.IsDeveloperInEditor())
                effectTime = 0.1f;

            if (transitionSound != null)
                SoundManager.PlaySound(transitionSound.name);
            
            // Music and ambience change only for game locations; the menu path below ends by
            // loading scene 0.
            if (location != Manager.Use.menu) {
                if (location.ambientMusic != null)
                    SoundManager.PlayMusic(location.ambientMusic.name, true, location.musicVolume);
                else
                    SoundManager.PlayMusic("Silence", false, 1);
                
                if (location.ambientSound != null)
                    SoundManager.PlayAmbient(location.ambientSound.name, true, location.ambientVolume, location.ambientPitch);
                else
                    SoundManager.PlayAmbient("Silence", false, 1, 1);
            }

            // The fade runs and its full time elapses before any location change, so the swap
            // happens behind the effect.
            Fader.Darken(effectTime, effectsColor);
            yield return new WaitForSeconds(effectTime);

            if (string.IsNullOrEmpty(greeting) == false) {
                isGreeting = true;

                // The greeting must contain a '/' separating two parts. It gets half the effect
                // time and the dialogue file, and isGreeting then skips the dialogue start and the
                // final Darken below.
                string[] greetingInfo = greeting.Split('/');
                StartCoroutine(Interface.Use.GetEpisodeGreeting(greetingInfo[0], greetingInfo[1], effectTime / 2, effectsColor, dialogueFile));
            }

            if (Manager.Use.currentLocation == Manager.Use.menu) {
                // Leaving the menu hides both the main and the pause menu.
                Manager.Use.mainMenu.gameObject.SetActive(false);
                Manager.Use.pauseMenu.gameObject.SetActive(false);
            }

            if (location == Manager.Use.menu) {
                // The flag is cleared before the ad is requested; AdsManager sets it true again
                // once the ad flow ends, and only then is scene 0 loaded.
                accessToSwapLocations = false;
                AdsManager.Use.ShowSupportTheDevelopersAd();

                foreach (MessageBlock block in FindObjectsOfType<MessageBlock>()) {
                    block.Fade();
                }

                // A half-second pause gives the message blocks time to fade before the ad wait
                // starts.
                yield return new WaitForSeconds(0.5f);
                while (accessToSwapLocations == false) {
                    yield return null;
                }

                Manager.Use.LoadScene(0);
            } else {
                // The menu banner is hidden whenever a game location is entered.
                AdsManager.Use.MenuBannerAdHide();

                MessageArray.MoveMessageBlockToGamePosition();

                accessToMoveCamera = location.accessToMoveCameraOnLocation;
                m_locationBounds = location.bounds;
                location.graphics.SetActive(true);
                transform.position = location.cameraPosition;
                m_targetPosition = location.cameraPosition.x;

                // Matching triggers are gathered first and removed in a second loop, so removal
                // never shifts the indexes of the list being scanned. Each one sets its quest
                // status once, because it is gone afterwards.
                List<LocationTrigger> triggers = new List<LocationTrigger>();
                for (int i = 0; i < Manager.Use.locationTriggers.Count; i++) {
                    if (location == Manager.Use.locationTriggers[i].location) {
                        QuestManager.SetQuestStatus(Manager.Use.locationTriggers[i].questName, Manager.Use.locationTriggers[i].value);
                        triggers.Add(Manager.Use.locationTriggers[i]);
                    }
                }

                for (int i = 0; i < triggers.Count; i++) {
                    Manager.Use.locationTriggers.Remove(triggers[i]);
                }

                // Dialogue starts here only when no greeting was started, since the greeting
                // coroutine receives the dialogue file instead.
                if (isGreeting == false && string.IsNullOrEmpty(dialogueFile) == false) {
                    // The "name/index" format selects a dialogue entry. "intro/3" starts
                    // ("intro", 3). Without '/' or with a bad index, the file starts at 0.
                    string[] dialogueInfo = dialogueFile.Split('/');
                    try {
                        DialogueManager.StartDialogue(dialogueInfo[0], int.Parse(dialogueInfo[1]));
                    } catch {
                        DialogueManager.StartDialogue(dialogueInfo[0], 0);
                    }
                }

                // The previous location's graphics are hidden after the new ones were shown and
                // positioned.
                if (Manager.Use.currentLocation != null)
                    Manager.Use.currentLocation.graphics.SetActive(false);
                
                Manager.Use.currentLocation = location;
                Manager.Use.interfaceExitButton.gameObject.SetActive(location.useInterfaceExit);

                // With showAd the coroutine clears the flag and waits until AdsManager releases it
                // before finishing the transition.
                if (showAd) {
                    accessToSwapLocations = false;
                    AdsManager.Use.ShowInterstitialAd();
                    while (accessToSwapLocations == false) {
                        yield return null;
                    }
                }

                // The interface exit button reads these parameters, so they are copied from the
                // location only when it uses that exit.
                if (location.useInterfaceExit) {
                    Manager.Use.interfaceTrainsitionParameters.unlocked = location.unlocked;
                    Manager.Use.interfaceTrainsitionParameters.toLocation = location.toLocation;
                    Manager.Use.interfaceTrainsitionParameters.transitionSound = location.transitionSound;
                    Manager.Use.interfaceTrainsitionParameters.lockedSound = location.lockedSound;
                    Manager.Use.interfaceTrainsitionParameters.lockedMessageID = location.lockedMessageID;
                    Manager.Use.interfaceTrainsitionParameters.dialogueFile = location.dialogueFile;
                    Manager.Use.interfaceTrainsitionParameters.effectColor = location.effectColor;
                    Manager.Use.interfaceTrainsitionParameters.triggeredLocation = location.triggeredLocation;
                    Manager.Use.interfaceTrainsitionParameters.newCameraPosition = location.newCameraPosition;
                    Manager.Use.interfaceTrainsitionParameters.characters = location.characters;
                }
                
                // Bounds are recomputed for the new m_locationBounds before the camera is clamped,
                // so the starting position respects the new location.
                CalculateBounds();
                transform.position = new Vector3(Mathf.Clamp(transform.position.x, m_range.x, m_range.y), transform.position.y, transform.position.z);

                if (isGreeting == false) {
                    // Without a greeting, a second Darken call with half the effect time ends the
                    // transition; a greeting handles its own fade.
                    effectTime /= 2;
                    Fader.Darken(effectTime, effectsColor);
                }
            }
        }

        /// <summary>
        /// Switches location immediately, with no fade, dialogue, triggers or ads, and yields one
        /// frame.
        /// </summary>
        public IEnumerator SelectLocation (Location location) {
            if (location.ambientMusic != null)
                SoundManager.PlayMusic(location.ambientMusic.name, true, location.musicVolume);
            else
                SoundManager.PlayMusic("Silence", false, 1);

            if (location.ambientSound != null)
                SoundManager.PlayAmbient(location.ambientSound.name, true, location.ambientVolume, location.ambientPitch);
            else
                SoundManager.PlayAmbient("Silence", false, 1, 1);
            
            accessToMoveCamera = location.accessToMoveCameraOnLocation;
            m_locationBounds = location.bounds;
            location.graphics.SetActive(true);
            transform.position = location.cameraPosition;
            m_targetPosition = location.cameraPosition.x;

            if (Manager.Use.currentLocation != null)
                Manager.Use.currentLocation.graphics.SetActive(false);

            Manager.Use.currentLocation = location;
            CalculateBounds();
            yield return null;
        }

        private void Awake () {
            m_camera = GetComponent<Camera>();
            // Forced orthographic because CalculateBounds derives the view size from
            // orthographicSize.
            m_camera.orthographic = true;
            isSmoothing = Options.Use.saveData.isSmoothing;
        }

        private void Start () {
            // With smoothing on, the target starts at the current x so the camera does not drift
            // on the first frame.
            if (isSmoothing)
                m_targetPosition = transform.position.x;

            accessToInteractive = true;
            // The game opens on the menu location through the quick overload.
            StartCoroutine(SelectLocation(Manager.Use.menu));
        }

        private void Update () {
            float movementX = 0;
            if (accessToMoveCamera) {
                // A press records the drag start; while the button is held, movementX is the world
                // distance from that start.
                if (Input.GetMouseButtonDown(0)) {
                    m_startPosition = m_camera.ScreenToWorldPoint(Input.mousePosition);
                } else if (Input.GetMouseButton(0)) {
                    Vector2 currentPosition = m_camera.ScreenToWorldPoint(Input.mousePosition);
                    movementX = currentPosition.x - m_startPosition.x;
                }
            }

            // The drag is subtracted so the view follows the pointer. Example: at x 2.0, a drag of
            // +0.3 gives 1.7 before clamping to m_range.
            if (isSmoothing == false)
                transform.position = new Vector3(Mathf.Clamp((transform.position.x - movementX), m_range.x, m_range.y), transform.position.y, transform.position.z);
            else
                m_targetPosition = Mathf.Clamp(transform.position.x - movementX, m_range.x, m_range.y);

            // Each frame the camera covers speed times deltaTime of the remaining distance.
            // Example: speed 5 at 0.02 s per frame moves it 10% closer.
            if (isSmoothing)
                transform.position = new Vector3(Mathf.Lerp(transform.position.x, m_targetPosition, m_smoothingSpeed * Time.deltaTime), transform.position.y, transform.position.z);
        }
        
        /// <summary>
        /// Limits the camera centre so the screen edges stay inside the location sprite. Example:
        /// orthographicSize 5 and aspect 1.6 give a 16 by 10 view, half-width 8; sprite x from -20
        /// to 20 gives a range from -12 to 12.
        /// </summary>
        private void CalculateBounds () {
            float height = m_camera.orthographicSize * 2;
            Bounds screenBounds = new Bounds(Vector3.zero, new Vector3(height * m_camera.aspect, height, 0));
            m_min = screenBounds.max + m_locationBounds.bounds.min;
            m_max = screenBounds.min + m_locationBounds.bounds.max;
            m_range = new Vector2(m_min.x, m_max.x);
        }
        
        /// <summary>
        /// Clamps each component of current between min and max, and returns current unchanged when
        /// there are no location bounds.
        /// </summary>
        private Vector3 MoveInside (Vector3 current, Vector3 min, Vector3 max) {
            if (m_locationBounds == null) {
                return current;
            }

            current = Vector3.Max(current, min);
            current = Vector3.Min(current, max);
            return current;
        }
    }
}
