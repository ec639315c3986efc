/*
 * Plain data for the places the game moves between. Each location holds camera, exit, effect and
 * audio settings set in the inspector. A trigger record ties a location to a quest name and a
 * value. Manager copies the exit fields into the shared interface transition, and Interface reads
 * the camera permission when unpausing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Privatro.Brivinia
{
    [System.Serializable]
    public class LocationTrigger
    {
        public Location location;
        public string questName;
        public int value;

        public LocationTrigger(Location location, string questName, int value)
        {
            this.location = location;
            this.questName = questName;
            this.value = value;
        }
    }

    public class Location : MonoBehaviour
    {
        #region Attributes
        /// <summary>
        /// Taken from the GameObject name in Start, so it is null before Start runs.
        /// </summary>
        public string location { get; private set; }

        [Header("General")]
        public GameObject graphics;
        public SpriteRenderer bounds;
        public Vector3 cameraPosition;
        [Header("Permissions")]
        public bool useInterfaceExit;
        public bool accessToMoveCameraOnLocation;
        [Header("Interface Exit")]
        public bool unlocked;
        public Location toLocation;
        public AudioClip transitionSound;
        public AudioClip lockedSound;
        public string lockedMessageID;
        public string dialogueFile;

        [Header("Interface Exit Transition Triggers")]
        public Location triggeredLocation;
        public Vector3 newCameraPosition;
        public List<Characters.CharactersOnLoad> characters;

        [Header("Effects")]
        public Color effectColor;
        
        [Header("Audio")]
        public AudioClip ambientMusic;
        [Range(0f, 1f)] public float musicVolume = 1f;
        public AudioClip ambientSound;
        [Range(0f, 1f)] public float ambientVolume = 1f;
        [Range(0f, 1f)] public float ambientPitch = 1f;
        #endregion

        private void Start()
        {
            location = transform.name;
        }
    }
}
