/*
 * Shows the current frame rate and frame time in a UI text, in one of three formats chosen in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Privatro.Brivinia
{
	public class Framerate : MonoBehaviour
	{
		enum Mode
		{
			Long, Short, VeryShort
		}

		float m_deltaTime;
		string m_stringFormat;

		[SerializeField]
		Mode m_mode;

		[SerializeField]
		Text m_label;

		void Start()
		{
			switch (m_mode)
			{
				case Mode.Long:
					m_stringFormat = "Frame Rate: {0:0}fps Time: {1:0.0}ms";
					break;

				case Mode.Short:
					m_stringFormat = "Frame Rate: {0:0}fps ({1:0.0}ms)";
					break;

				case Mode.VeryShort:
					m_stringFormat = "{0:0}fps ({1:0.0}ms)";
					break;

				default: break;
			}
		}

		void Update()
		{
			// This leaves m_deltaTime equal to the last frame's delta; 0.02 s gives 50fps and
			// 20.0ms.
			m_deltaTime += (Time.deltaTime - m_deltaTime);
			var fps = 1f / m_deltaTime;
			var time = m_deltaTime * 1000f;
			m_label.text = string.Format(m_stringFormat, fps, time);
		}
	}
}
