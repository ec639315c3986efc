/*
 * Moves a set of background transforms against camera movement each frame to give a parallax
 * effect. Start records the camera position and a factor for each background from its depth.
 * LateUpdate turns the camera's movement since the previous frame into an offset for each
 * background, keeps only the axes chosen by the mode, eases toward the result and then stores the
 * new camera position for the next frame.
 */
using System;
using UnityEngine;

namespace Privatro.Brivinia
{
    /// <summary>
    /// This script allows you to create any parallax effect (via inspector)
    /// </summary>
    public class Parallax : MonoBehaviour
    {
        enum Mode
        {
            Horizontal,
            Vertical,
            HorizontalAndVertical
        }

        [SerializeField] Transform m_camera;
        [SerializeField] Mode m_parallaxMode;
        [Range(0f, 1f)] [SerializeField] float m_smoothing = .5f;
        [SerializeField] Transform[] m_backgrounds;

        float[] m_scales;

        Vector3 m_previousCameraPosition;

        void Start()
        {
            m_previousCameraPosition = m_camera.position;

            m_scales = new float[m_backgrounds.Length];
            for(int i = 0; i < m_backgrounds.Length; i++)
            {
                if(m_backgrounds[i] != null)
                    m_scales[i] = m_backgrounds[i].position.z * -1;
            }
        }
        Vector3 m_position;
        void LateUpdate()
        {
            for(int i = 0; i < m_backgrounds.Length; i++)
            {
                if(m_backgrounds[i] != null)
                {
                    Vector3 parallax = (m_previousCameraPosition - m_camera.position) * m_scales[i];

                    switch(m_parallaxMode)
                    {
                        case Mode.Horizontal:
                            m_position = new Vector3(m_backgrounds[i].position.x + parallax.x, m_backgrounds[i].position.y, m_backgrounds[i].position.z);
                            break;
                        case Mode.Vertical:
                            m_position = new Vector3(m_backgrounds[i].position.x, m_backgrounds[i].position.y + parallax.y, m_backgrounds[i].position.z);
                            break;
                        case Mode.HorizontalAndVertical:
                            m_position = new Vector3(m_backgrounds[i].position.x + parallax.x, m_backgrounds[i].position.y + parallax.y, m_backgrounds[i].position.z);
                            break;
                    }
                    // The lerp applies only a fraction of the offset each frame: with smoothing
                    // 0.5 and a 0.02 second frame, t is 0.01.
                    m_backgrounds[i].position = Vector3.Lerp(m_backgrounds[i].position, m_position, m_smoothing * Time.deltaTime);
                }
            }

            m_previousCameraPosition = m_camera.position;
        }
    }
}
