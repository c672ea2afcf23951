using UnityEngine;

namespace Action
{
    /// <summary>
    /// Shows a line in a speech bubble at its anchor and waits for a button press once the text has
    /// scrolled.
    /// </summary>
    public class DialogLine : Action
    {
        public static GameObject ms_DefaultSpeechBubble;
        public static GameObject ms_DefaultValidateIcon;

        public DialogAnchor m_DialogAnchor;
        public string m_Text;

        GameObject m_SpeechBubble;
        ScrollingText m_ScrollingText;
        bool m_TextStarted;
        GameObject m_ValidateIcon;

        public override void StartAction()
        {
            m_SpeechBubble = Instantiate(ms_DefaultSpeechBubble, ms_DefaultSpeechBubble.transform.parent);
            m_SpeechBubble.SetActive(true);
            Vector3 screenPos = Camera.main.WorldToScreenPoint(m_DialogAnchor.m_Anchor.position);
            ((RectTransform)m_SpeechBubble.transform).SetScreenPosition(screenPos, Camera.main);

            m_ScrollingText = m_SpeechBubble.GetComponentInChildren<ScrollingText>();
            m_ScrollingText.SetText(GetText());
            m_TextStarted = false;
            m_ValidateIcon = null;
        }

        public override bool UpdateAction()
        {
            // Finishes the frame after the closing press, so that press does not also start
            // something else once the player is free.
            if (null == m_SpeechBubble)
            {
                return true;
            }

            // The text is done once it has scrolled and stopped.
            if (m_ScrollingText.IsScrolling() || !m_TextStarted)
            {
                m_TextStarted |= m_ScrollingText.IsScrolling();
                return false;
            }

            // The icon shows first; only a press after that closes the line.
            if (null == m_ValidateIcon)
            {
                m_ValidateIcon = Instantiate(ms_DefaultValidateIcon, m_SpeechBubble.transform);
                m_ValidateIcon.SetActive(true);
                return false;
            }

            if (GameManager.ms_Instance.m_Player.GetComponent<SimpleController>().IsAnyButtonSwitched())
            {
                CancelAction();
            }
            return false;
        }

        public override void CancelAction()
        {
            if (null != m_SpeechBubble)
            {
                Destroy(m_SpeechBubble);
                m_SpeechBubble = null;
            }
        }

        string GetText()
        {
            // The current language's text, as TranslationText picks it.
            Translation translation = GetComponent<Translation>();
            if (null != translation && null != TranslationManager.ms_Instance)
            {
                string text = translation.GetTranslation(TranslationManager.ms_Instance.m_CurrentLanguage);
                if (text.Length > 0)
                    return text;
            }
            return m_Text;
        }
    };
}
