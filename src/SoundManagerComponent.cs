/*
 * Plays one serialized clip on an AudioSource that it adds to its own GameObject at Start, muted
 * when the saved SFX option is off.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Privatro.Brivinia
{
    public class SoundManagerComponent : MonoBehaviour
    {

        [SerializeField] private AudioMixerGroup m_audioMixer;
        [SerializeField] private AudioClip m_sound;
        [SerializeField] private bool m_loop;
        [Range(0, 1)]
        [SerializeField] private float m_volume;

        public AudioSource audioSource { get; private set; }

        // Use this for initialization
        void Start()
        {
            // The source is created only here, so audioSource is null until Start has run.
            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.clip = m_sound;
            audioSource.outputAudioMixerGroup = m_audioMixer;
            audioSource.playOnAwake = false;
            audioSource.loop = m_loop;
            audioSource.mute = !Options.Use.saveData.enableSFX;
            audioSource.volume = m_volume;
            audioSource.Play();
        }

        /// <summary>
        /// This re-reads the SFX option, so call it after that setting changes, and not before
        /// Start.
        /// </summary>
        public void UpdateMute()
        {
            Debug.Log(transform.name);
            audioSource.mute = !Options.Use.saveData.enableSFX;
        }
    }
}
