using System.Collections.Generic;
using UnityEngine;

namespace Privatro.Brivinia
{
    /// <summary>
    /// Exit to another location: the component of an exit button, and of the interface exit into
    /// which Manager and CameraController copy a location's exit settings.
    /// </summary>
    public class Transitions : MonoBehaviour
    {
        #region Attributes
        [Header("General")]
        public bool unlocked;
        public Location toLocation;
        public AudioClip transitionSound;
        public AudioClip lockedSound;
        public string lockedMessageID;
        public string dialogueFile;
        public bool showAd;
        public string greeting;

        [Header("Transition Triggers")]
        public Location triggeredLocation;
        public Vector3 newCameraPosition;
        public List<Characters.CharactersOnLoad> characters;

        [Header("Effects")]
        public Color effectColor;
        #endregion

        public void Transition()
        {
            if (unlocked)
            {
                if (triggeredLocation != null)
                {
                    triggeredLocation.cameraPosition = newCameraPosition;
                    triggeredLocation.GetComponentInChildren<Characters>(true).charactersOnLoad = new List<Characters.CharactersOnLoad>(characters);
                }

                // Runs on the camera, since this exit's own object may be switched off on the way.
                CameraController camera = Manager.Use.gameCamera;
                camera.StartCoroutine(camera.SelectLocation(toLocation, transitionSound, effectColor, dialogueFile, showAd, greeting));
            }
            else
            {
                if (lockedSound != null) SoundManager.PlaySound(lockedSound.name);

                DialogueManager.StartDialogue("Monologue", lockedMessageID);
            }
        }
    }
}
