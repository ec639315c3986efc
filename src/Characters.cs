/*
 * On each enable, every Character in the scene is hidden by zeroing its scale, then the entries
 * marked enabled in charactersOnLoad are placed and scaled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Privatro.Brivinia {
    public class Characters : MonoBehaviour {
        [System.Serializable]
        public struct CharactersOnLoad {
            public Character character;
            public bool enabled;
            public Vector2 position;
            public Vector2 scale;
        }

        public List<CharactersOnLoad> charactersOnLoad;

        private void OnEnable () {
            Character[] allCharacters = FindObjectsOfType<Character>();
            for (int i = 0; i < allCharacters.Length; i++) {
                // Zero scale hides a character while keeping its GameObject active.
                allCharacters[i].transform.localScale = Vector3.zero;
            }

            for (int i = 0; i < charactersOnLoad.Count; i++) {
                // Entries not marked enabled keep zero scale and stay hidden.
                if (charactersOnLoad[i].enabled)
                    charactersOnLoad[i].character.UpdatePosition(charactersOnLoad[i].position, charactersOnLoad[i].scale);
            }
        }
    }
}
