/*
 * Plays music, ambient and one-shot sound clips loaded asynchronously from Resources, through one
 * scene instance that the static entry points reach via m_instance. Each request starts a
 * coroutine that waits for the load, then creates a child GameObject with its own AudioSource
 * routed to a mixer group. Music and ambient each keep a current and a previous source: LateUpdate
 * fades the previous one out while the new one fades in, then destroys the previous one. Mute
 * flags and volumes are static and are shared by every call.
 */
namespace Privatro.Brivinia
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.Audio;

    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// The loaders join folder names with '/': with m_resourcesFolder "Audio", m_musicFolder
        /// "Music" and track "Intro", the Resources path is "Audio/Music/Intro".
        /// </summary>
        [SerializeField]
        private string
            m_resourcesFolder;
        [SerializeField]
        private string
            m_musicFolder;
        [SerializeField]
        private string
            m_soundsFolder;
        [SerializeField]
        private string
            m_ambientFolder;

        /// <summary>
        /// Multiplied by Time.deltaTime this gives the Lerp fraction per frame, so 0 freezes a
        /// fade, and a product of 1 or more finishes it in one frame because Mathf.Lerp clamps the
        /// fraction.
        /// </summary>
        [Header("Preferenses")]
        [SerializeField]
        private float
            m_smoothSpeed;

        [SerializeField]
        private AudioMixerGroup
            m_musicAudioMixer;
        [SerializeField]
        private AudioMixerGroup
            m_soundsAudioMixer;
        [SerializeField]
        private AudioMixerGroup
            m_ambientAudioMixer;

        /// <summary>
        /// These flags are read when a new source is created, so a mute set while a load is pending
        /// still applies to that source.
        /// </summary>
        private static bool
            m_muteMusic;
        private static bool
            m_muteSoundsAndAmbient;

        /// <summary>
        /// The Play calls set these before loading starts, and the coroutines read them when the
        /// clip arrives; music and ambient volumes are also the fade-in targets in Attenuation.
        /// </summary>
        private static float
            m_musicVolume = 1f,
            m_ambientVolume = 1f,
            m_ambientPitch = 1f,
            m_soundsVolume = 1f;

        private static SoundManager
            m_instance;

        /// <summary>
        /// m_last* holds the source being faded out and m_current* the one that replaced it; a
        /// non-null m_last* is what makes Attenuation work on that channel.
        /// </summary>
        private static AudioSource
            m_lastMusicSource,
            m_lastAmbientSource,

            m_currentMusicSource,
            m_currentAmbientSource;

        #region MONOBEHAVIOUR

        private void Awake()
        {
            // Every static Play method calls through this reference, so calling one before any
            // instance has run Awake throws a NullReferenceException.
            m_instance = this;
        }

        private void LateUpdate()
        {
            Attenuation();
        }

        #endregion MONOBEHAVIOUR

        #region PUBLIC_API

        public static void SetMuteMusic(bool state)
        {
            m_muteMusic = state;

            // Only the current music source is muted here; a source still fading out keeps the
            // mute state it was created with.
            if (m_currentMusicSource != null)
            {
                m_currentMusicSource.mute = state;
            }
        }

        /// <summary>
        /// Устанавливает состояние вкл/выкл для звуков и эмбиентов.
        /// </summary>
        public static void SetMuteSoundsAndAmbient(bool state)
        {
            m_muteSoundsAndAmbient = state;

            // Only the current ambient source is updated; sound effects and a fading ambient
            // source keep the state they were created with.
            if (m_currentAmbientSource != null)
            {
                m_currentAmbientSource.mute = state;
            }
        }

        public static void PlayMusic(string trackName, bool loop = false, float volume = 1f)
        {
            m_musicVolume = volume;

            m_instance.PlayMusicInternal(trackName, loop);
        }

        public static void PlaySound(string soundName, float volume = 1f)
        {
            m_soundsVolume = volume;

            m_instance.PlaySoundInternal(soundName);
        }

        public static void PlayAmbient(string ambientNameTrack, bool loop = false, float volume = 1f, float pitch = 1f)
        {
            m_ambientVolume = volume;
            m_ambientPitch = pitch;

            m_instance.PlayAmbientInternal(ambientNameTrack, loop);
        }
        #endregion PUBLIC_API

        #region PRIVATE_API

        private void PlayMusicInternal(string trackName, bool loop)
        {
            // A null or empty name returns without starting a coroutine, so nothing is loaded and
            // the current sources are left as they are.
            if (string.IsNullOrEmpty(trackName))
            {
                return;
            }

            StartCoroutine(GetMusicTrack(trackName, loop));
        }

        private void PlaySoundInternal(string soundName)
        {
            if (string.IsNullOrEmpty(soundName))
            {
                return;
            }

            StartCoroutine(GetSoundEffect(soundName));
        }

        private void PlayAmbientInternal(string ambientTrackName, bool loop)
        {
            if (string.IsNullOrEmpty(ambientTrackName))
            {
                return;
            }

            StartCoroutine(GetAmbientTrack(ambientTrackName, loop));
        }

        private void Attenuation()
        {
            if (m_lastMusicSource != null)
            {
                // Each frame this Lerp toward 0 is an exponential decay: with speed 2 and
                // deltaTime 0.02 the fraction is 0.04, so the volume goes 1, 0.96, 0.9216, and
                // falls under 0.05 after about 74 frames.
                m_lastMusicSource.volume = Mathf.Lerp(m_lastMusicSource.volume, 0f, m_smoothSpeed * Time.deltaTime);
                m_currentMusicSource.volume = Mathf.Lerp(m_currentMusicSource.volume, m_musicVolume, m_smoothSpeed * Time.deltaTime);

                // After Unity destroys the GameObject, the AudioSource reference compares equal to
                // null, which ends this block on later frames.
                if (m_lastMusicSource.volume < 0.05f)
                {
                    m_lastMusicSource.volume = 0;

                    Destroy(m_lastMusicSource.gameObject);
                }
            }

            if (m_lastAmbientSource != null)
            {
                m_lastAmbientSource.volume = Mathf.Lerp(m_lastAmbientSource.volume, 0f, m_smoothSpeed * Time.deltaTime);
                m_currentAmbientSource.volume = Mathf.Lerp(m_currentAmbientSource.volume, m_ambientVolume, m_smoothSpeed * Time.deltaTime);

                if (m_lastAmbientSource.volume < 0.05f)
                {
                    m_lastAmbientSource.volume = 0;

                    Destroy(m_lastAmbientSource.gameObject);
                }
            }
        }

        private IEnumerator GetMusicTrack(string trackName, bool loop)
        {
            // The loop polls isDone once per frame; a missing asset gives a null clip, and the
            // coroutine then ends without touching the current sources.
            var Request = LoadAsync(string.Format("{0}/{1}", m_musicFolder, trackName));

            while (!Request.isDone)
            {
                yield return null;
            }

            var clip = Request.asset as AudioClip;

            if (clip == null)
            {
                yield break;
            }

            // A track still fading out from an earlier change would lose its only reference.
            if (m_lastMusicSource != null)
            {
                Destroy(m_lastMusicSource.gameObject);
            }

            // The playing source becomes the one to fade out; if nothing was playing this stays
            // null and no fade runs.
            m_lastMusicSource = m_currentMusicSource;

            var childGO = new GameObject(string.Format("{0} (Music Track)", trackName));
            var source = childGO.AddComponent<AudioSource>();

            childGO.transform.parent = transform;

            source.outputAudioMixerGroup = m_musicAudioMixer;
            source.playOnAwake = false;
            source.loop = loop;
            source.mute = m_muteMusic;
            // A new track that replaces another starts silent and is raised by Attenuation; with
            // no previous track it starts at the target volume.
            source.volume = m_lastMusicSource == null ? m_musicVolume : 0f;
            source.clip = clip;
            source.Play();

            m_currentMusicSource = source;
        }

        private IEnumerator GetSoundEffect(string soundName)
        {
            var Request = LoadAsync(string.Format("{0}/{1}", m_soundsFolder, soundName));

            while (!Request.isDone)
            {
                yield return null;
            }

            var clip = Request.asset as AudioClip;

            if (clip == null)
            {
                yield break;
            }

            var childGO = new GameObject(string.Format("{0} (Sound Effect)", soundName));
            var source = childGO.AddComponent<AudioSource>();

            childGO.transform.parent = transform;

            source.outputAudioMixerGroup = m_soundsAudioMixer;
            source.playOnAwake = false;
            source.loop = false;
            source.mute = m_muteSoundsAndAmbient;
            source.volume = m_soundsVolume;
            source.clip = clip;
            source.Play();

            // The GameObject is destroyed after the clip's length in seconds, which matches
            // playback at the default pitch of 1.
            Destroy(childGO, clip.length);
        }

        private IEnumerator GetAmbientTrack(string ambientTrackName, bool loop)
        {
            var Request = LoadAsync(string.Format("{0}/{1}", m_ambientFolder, ambientTrackName));

            while (!Request.isDone)
            {
                yield return null;
            }

            var clip = Request.asset as AudioClip;

            if (clip == null)
            {
                yield break;
            }

            // A track still fading out from an earlier change would lose its only reference.
            if (m_lastAmbientSource != null)
            {
                Destroy(m_lastAmbientSource.gameObject);
            }

            m_lastAmbientSource = m_currentAmbientSource;

            var childGO = new GameObject(string.Format("{0} (Ambient Track)", ambientTrackName));
            var source = childGO.AddComponent<AudioSource>();

            childGO.transform.parent = transform;

            source.outputAudioMixerGroup = m_ambientAudioMixer;
            source.playOnAwake = false;
            source.loop = loop;
            source.mute = m_muteSoundsAndAmbient;
            source.volume = m_lastAmbientSource == null ? m_ambientVolume : 0f;
            // Pitch comes from the most recent PlayAmbient call and is applied only to this new
            // source.
            source.pitch = m_ambientPitch;
            source.clip = clip;
            source.Play();

            m_currentAmbientSource = source;
        }

        private ResourceRequest LoadAsync(string resourceName)
        {
            // The load is typed to AudioClip, so the path must name a clip under a Resources
            // folder.
            return Resources.LoadAsync<AudioClip>(string.Format("{0}/{1}", m_resourcesFolder, resourceName));
        }
        #endregion PRIVATE_API
    }
}
