using UnityEngine;
using UnityEngine.UI;

namespace Privatro.Brivinia
{
    /// <summary>
    /// Plays m_soundName through SoundManager when the button beside it is clicked.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class SoundManagerComponentUI : MonoBehaviour
    {
        [SerializeField] public string m_soundName;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(PlaySound);
        }

        public void PlaySound()
        {
            SoundManager.PlaySound(m_soundName);
        }
    }
}
