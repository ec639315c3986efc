/*
 * Builds a horizontal row of episode panels inside a scroll view's content, scales each panel by
 * its distance from the content position and snaps to the nearest panel. Start creates the panels
 * and their snap positions. Update picks the nearest one, rescales all of them and eases toward
 * it. Scrolling records whether the list is being held, and snapping waits until it is not.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Privatro.Brivinia
{
    /// <summary>
    /// This script turns your Scroll View into a ScrollView episodes
    /// </summary>
    public class ScrollingEpisodes : MonoBehaviour
    {
        [SerializeField] GameObject[] m_episodes;
        [Range(0, 20)] [SerializeField] float m_scaleTelativeToTheDistance;
        [Range(0, 300)] [SerializeField] int m_distanceBetweenEpisodes;
        [Range(0, 20)] [SerializeField] float m_speedOfBinding;
        [Range(0, 30)] [SerializeField] float m_zoomSpeed;
        [SerializeField] bool m_inertia;
        [SerializeField] float m_inertiaRange;
        [SerializeField] ScrollRect m_scrollRect;


        int m_currentEpisodeID;
        RectTransform m_rectTransform;
        GameObject[] m_objects;
        Vector2[] m_episodesPosition;
        Vector3[] m_episodesScale;

        void Start()
        {
            m_episodesCount = m_episodes.Length;
            m_rectTransform = GetComponent<RectTransform>();
            m_objects = new GameObject[m_episodesCount];
            m_episodesPosition = new Vector2[m_episodesCount];
            m_episodesScale = new Vector3[m_episodesCount];

            for(int i = 0; i < m_episodesCount; i++)
            {
                m_objects[i] = Instantiate(m_episodes[i], transform, false);
                if(i != 0)
                {
                    // Each panel is placed after the previous one by its own prefab width plus the
                    // gap; the negated position is the content position that brings that panel to
                    // the origin. Panel 0 keeps its instantiated position, and its snap position
                    // stays (0, 0).
                    m_objects[i].transform.localPosition = new Vector2(m_objects[i - 1].transform.localPosition.x + m_episodes[i].GetComponent<RectTransform>().sizeDelta.x + m_distanceBetweenEpisodes, m_objects[i].transform.localPosition.y);
                    m_episodesPosition[i] = -m_objects[i].transform.localPosition;
                }
            }
        }

        void Update()
        {
            if(m_inertia)
            {
                // Snap positions decrease along the row, so sitting at or above the first or at or
                // below the last while released means the list is at an end, where inertia is
                // switched off.
                if((m_rectTransform.anchoredPosition.x >= m_episodesPosition[0].x && !m_isScrolling) || (m_rectTransform.anchoredPosition.x <= m_episodesPosition[m_episodesCount - 1].x && !m_isScrolling))
                {
                    m_scrollRect.inertia = false;
                }
            }

            float lowerDifference = float.MaxValue;
            for(int i = 0; i < m_episodesCount; i++)
            {
                float currentDifference = Mathf.Abs(m_rectTransform.anchoredPosition.x - m_episodesPosition[i].x);

                if(currentDifference < lowerDifference)
                {
                    lowerDifference = currentDifference;
                    m_currentEpisodeID = i;
                }

                // The target scale is the gap divided by the distance, times the factor, clamped
                // to 0.5..1; with gap 100, distance 200 and factor 1 that is 0.5, so the eased
                // target is 0.65.
                float posterEpisodeRange = Mathf.Clamp((1 / (currentDifference / m_distanceBetweenEpisodes)) * m_scaleTelativeToTheDistance, .5f, 1);

                m_episodesScale[i].x = Mathf.SmoothStep(m_objects[i].transform.localScale.x, posterEpisodeRange + 0.15f, m_zoomSpeed * Time.deltaTime);
                m_episodesScale[i].y = Mathf.SmoothStep(m_objects[i].transform.localScale.y, posterEpisodeRange + 0.15f, m_zoomSpeed * Time.deltaTime);
                m_episodesScale[i].z = 1;

                m_objects[i].transform.localScale = m_episodesScale[i];
            }

            if(m_inertia)
            {
                float inertiaValue = Mathf.Abs(m_scrollRect.velocity.x);
                // Snapping waits until the list is let go and has slowed under the range.
                if(inertiaValue < m_inertiaRange && !m_isScrolling)
                {
                    m_scrollRect.inertia = false;

                    // Only x of m_position is ever written, so its y stays 0 and snapping also
                    // sets the content's y to 0.
                    m_position.x = Mathf.SmoothStep(m_rectTransform.anchoredPosition.x, m_episodesPosition[m_currentEpisodeID].x, m_speedOfBinding * Time.deltaTime);
                    m_rectTransform.anchoredPosition = m_position;
                }
            }
            else if(!m_inertia && !m_isScrolling)
            {
                m_position.x = Mathf.SmoothStep(m_rectTransform.anchoredPosition.x, m_episodesPosition[m_currentEpisodeID].x, m_speedOfBinding * Time.deltaTime);
                m_rectTransform.anchoredPosition = m_position;
            }
        }

        bool m_isScrolling;
        /// <summary>
        /// Marking the list as held restores inertia, which Update turns off again once the list is
        /// released and either slow or at an end.
        /// </summary>
        public void Scrolling(bool isScroll)
        {
            m_isScrolling = isScroll;
            if(isScroll && m_inertia) m_scrollRect.inertia = true;
        }

        Vector2 m_position;
        int m_episodesCount;
    }
}
