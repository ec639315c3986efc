/*
 * Drives a full-screen overlay image that ramps between an opaque color and transparent, with all
 * state static so any code can start a fade or poll screenClear and screenColor. Each Darken call
 * flips the direction, and Update on the single instance moves the alpha every frame until the
 * ramp ends and resets the timer. DarkenAndAnDarken chains two flips through a coroutine on that
 * instance.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Privatro.Brivinia
{
	public class Fader : MonoBehaviour
	{
		[SerializeField]
		Image m_blackoutImage;

		static bool m_isClear;
		static bool m_isColor;
		static Color m_faderColor;
		static bool m_isFaded;
		static float m_maxTime;
		static float m_currentTime;
		static Fader m_internal;

		public static bool screenColor { get { return m_isColor; } }
		public static bool screenClear { get { return m_isClear; } }

		void Awake()
		{
			m_internal = this;
			m_isFaded = true;
			m_faderColor = Color.black;
			m_blackoutImage.color = m_faderColor;
		}

		void Update()
		{
			if (m_isFaded)
			{
				SetColor();
			}
			else
			{
				Clear();
			}
		}

		public static void Darken(float time, Color color)
		{
			// Ignored while a ramp is under way, since m_currentTime stays above zero until
			// SetColor or Clear finishes.
			if (m_currentTime != 0) return;
			m_isClear = m_isColor = false;
			m_isFaded = !m_isFaded;
			m_faderColor = color;
			m_faderColor.a = 1;
			m_maxTime = time;
		}
		
		public static void Darken(float time)
		{
			if (m_currentTime != 0) return;
			m_isClear = m_isColor = false;
			m_isFaded = !m_isFaded;
			m_faderColor.a = 1;
			m_maxTime = time;
		}

		public static void DarkenAndAnDarken(float allEffectTime, Color effectColor)
		{
			// A 2-second effect gives 1 second to cover and 1 second to uncover.
			float time = allEffectTime / 2;
			Darken(time, effectColor);
			m_internal.DarkenAndAnDarkenInternal(time);
		}

		void DarkenAndAnDarkenInternal(float time)
		{
			StartCoroutine(InvokeDarken(time));
		}

		public IEnumerator InvokeDarken(float time)
		{
			yield return new WaitForSeconds(time);
			Darken(time);
			yield break;
		}

		void Clear()
		{
			if (m_isClear) return;
			m_faderColor.a = 1 - CurrentRate();
			m_blackoutImage.color = m_faderColor;
			if (m_blackoutImage.color.a <= 0f)
			{
				m_blackoutImage.color = m_faderColor;
				m_isClear = true;
				m_currentTime = 0;
			}
		}

		void SetColor()
		{
			if (m_isColor) return;
			m_faderColor.a = CurrentRate();
			m_blackoutImage.color = m_faderColor;
			if (m_blackoutImage.color.a >= 1.0f)
			{
				m_blackoutImage.color = m_faderColor;
				m_isColor = true;
				m_currentTime = 0;
			}
		}

		float CurrentRate()
		{
			// At m_maxTime 1 and 60 fps, the rate grows about 0.017 per frame and reaches 1 after
			// about 60 frames.
			m_currentTime += Time.deltaTime;
			return m_currentTime / m_maxTime;
		}
	}
}
