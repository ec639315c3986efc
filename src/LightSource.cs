/*
 * Flickers a sprite by setting its alpha to a random level several times a second while the object
 * is enabled. Disabling stops the loop, and enabling starts a new one.
 */
using System.Collections;
using UnityEngine;

namespace Privatro.Brivinia
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class LightSource : MonoBehaviour
    {
        [Range(1, 60)]
        [SerializeField] private int m_statesCountInSecond;
        [Range(0, 255)]
        public int minIntensityOfLight;
        [Range(0, 255)]
        public int maxIntensityOfLight;

        private SpriteRenderer m_renderer;
        private Coroutine m_lighting;

        private void OnEnable()
        {
            m_lighting = StartCoroutine(GetLighting());
        }

        private void OnDisable()
        {
            if (m_lighting != null) StopCoroutine(m_lighting);
        }

        private IEnumerator GetLighting()
        {
            if (m_renderer == null) m_renderer = GetComponent<SpriteRenderer>();

            // Period between changes. At 10 states per second it is 0.1 s.
            float cycleTime = 1f / m_statesCountInSecond;

            while (true)
            {
                // Integer Random.Range excludes the maximum, so with 100 and 200 the level runs
                // from 100 to 199. Equal bounds give that value.
                var intensityOfLight = Random.Range(minIntensityOfLight, maxIntensityOfLight);

                // Only alpha changes and the colour channels are kept. A level of 128 gives an
                // alpha of about 0.5.
                m_renderer.color = new Color(m_renderer.color.r, m_renderer.color.g, m_renderer.color.b, intensityOfLight / 255f);

                yield return new WaitForSeconds(cycleTime);
            }
        }
    }
}
