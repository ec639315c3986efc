/*
 * Queues short on-screen notices in a static list and shows them one at a time, at most one per
 * timeout. Update takes the first non-empty message and clones the hidden template block for it.
 * Older blocks are pushed aside, and each block later fades and destroys itself through
 * MessageBlock. With one slot, each new block replaces the last. With more slots, a fixed array
 * keeps the newest blocks and drops the oldest. Any code can add to messages once Awake has
 * created the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Privatro.Brivinia
{
    public class MessageArray : MonoBehaviour
    {
        #region Attributes
        /// <summary>
        /// Created in Awake, so each MessageArray starts with an empty queue.
        /// </summary>
        public static List<Message> messages;
        [SerializeField] private RectTransform m_messageBlock;
        /// <summary>
        /// Number of blocks kept on screen. A value of 1 or less uses the single-clone path.
        /// </summary>
        [SerializeField] private int m_blocksCount;
        /// <summary>
        /// Minimum seconds between showing two queued messages.
        /// </summary>
        [SerializeField] private float m_timeout;
        [SerializeField] private float m_shift;
        [SerializeField] private bool m_moveUp;
        /// <summary>
        /// Held at the full timeout while idle, so the first message of a burst shows on the next
        /// frame.
        /// </summary>
        private float m_currentTimeout;
        private RectTransform[] m_blocks;
        private RectTransform m_clone;
        private static MessageArray m_instance;
        [System.Serializable]
        public struct Message
        {
            public string message;
            public float lifeTime;

            public Message(string message, float lifeTime)
            {
                this.message = message;
                this.lifeTime = lifeTime;
            }
        }
        #endregion

        public static void MoveMessageBlockToGamePosition()
        {
            MoveMessageBlockToGamePositionInternal();
        }

        private static void MoveMessageBlockToGamePositionInternal()
        {
            // New clones copy the template's position, so this moves where later blocks appear.
            // Blocks already shown stay put.
            m_instance.m_messageBlock.anchoredPosition = new Vector2(10f, -10f);
        }

        /// <summary>
        /// Coroutine that must be started by a MonoBehaviour. It adds the message only after the
        /// delay.
        /// </summary>
        public static IEnumerator AddMessageWithDelay(Message message, float delay)
        {
            yield return new WaitForSeconds(delay);

            messages.Add(message);
        }

        private void Awake()
        {
            m_instance = this;

            m_messageBlock.gameObject.SetActive(false);
            messages = new List<Message>();
            m_blocks = new RectTransform[m_blocksCount];
            m_currentTimeout = m_timeout;
        }

        /// <summary>
        /// Replaces the list when every entry has empty text, so such entries stop keeping the
        /// timeout running.
        /// </summary>
        private void ClearArray()
        {
            bool clear = false;

            foreach (Message message in messages)
            {
                if (message.message != string.Empty) clear = true;
            }

            if (!clear) messages = new List<Message>();
        }

        private void AddNewMessage(string text, float lifeTime)
        {
            RectTransform messageClone = Instantiate(m_messageBlock);
            messageClone.gameObject.SetActive(true);
            messageClone.transform.SetParent(transform);
            messageClone.anchoredPosition = m_messageBlock.anchoredPosition;
            
            MessageBlock script = messageClone.GetComponent<MessageBlock>();
            messageClone.transform.localScale = Vector3.one;
            script.message = text;
            script.lifetime = lifeTime;
            script.text.text = text;

            // Text width is capped at 960, and the block is 20 wider and 10 taller than the text.
            // A 1200-wide text gives a 980-wide block.
            float pr_width = script.text.preferredWidth;
            if (pr_width > 960f) pr_width = 960f;

            float pr_height = Mathf.RoundToInt(script.text.preferredHeight);

            script.text.rectTransform.sizeDelta = new Vector2(pr_width, pr_height);

            messageClone.sizeDelta = new Vector2(pr_width + 20, script.text.preferredHeight + 10);

            // Every live block moves by the new block's height plus m_shift, up or down per
            // m_moveUp. A 50-high block with a shift of 5 moves the others by 55.
            if (m_blocksCount > 1)
            {
                for (int i = 0; i < m_blocks.Length; i += 1)
                {
                    if (m_blocks[i])
                    {
                        Vector3 shiftPosition;

                        if (m_moveUp)
                        {
                            shiftPosition = new Vector3(m_blocks[i].anchoredPosition.x, m_blocks[i].anchoredPosition.y + messageClone.sizeDelta.y + m_shift, 0);
                        }
                        else
                        {
                            shiftPosition = new Vector3(m_blocks[i].anchoredPosition.x, m_blocks[i].anchoredPosition.y - messageClone.sizeDelta.y - m_shift, 0);
                        }

                        m_blocks[i].anchoredPosition = shiftPosition;
                    }
                }

                // The oldest slot is dropped before shifting. m_blocks[0] may already be gone after
                // its own lifetime ran out.
                if (m_blocks[0])
                    Destroy(m_blocks[0].gameObject);

                // Slides each reference down one slot, freeing the last slot for the new block.
                for (int i = 0; i < m_blocks.Length; i += 1)
                {
                    if (i < m_blocks.Length - 1)
                    {
                        m_blocks[i] = m_blocks[i + 1];
                    }
                }

                m_blocks[m_blocksCount - 1] = messageClone;
            }
            else
            {
                // Single-slot mode destroys the previous block at once instead of moving it.
                if (m_clone)
                    Destroy(m_clone.gameObject);

                m_clone = messageClone;
            }
        }

        private void Update()
        {
            if (messages.Count > 0)
            {
                m_currentTimeout += Time.deltaTime;

                // Shows at most one message per pass and restarts the timeout. With a 1 s timeout,
                // three queued messages appear about a second apart.
                if (m_currentTimeout > m_timeout)
                {
                    for (int i = 0; i < messages.Count; i += 1)
                    {
                        if (messages[i].message != string.Empty)
                        {
                            AddNewMessage(messages[i].message, messages[i].lifeTime);

                            // Earlier entries have empty text and can't equal this one, so Remove
                            // takes this entry.
                            messages.Remove(messages[i]);

                            m_currentTimeout = 0;

                            return;
                        }
                    }

                    ClearArray();
                }
            }
            else
            {
                m_currentTimeout = m_timeout;
            }
        }
    }
}
