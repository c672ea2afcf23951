/*
 * Reveals a UI Text one character at a time while keeping rich-text tags balanced. SetText or
 * OnEnable starts the InitText coroutine, which fills in {name} variables, strips tags into
 * m_Tags, and lays the full text out invisibly to learn where it wraps. It then bakes those wraps
 * in as line breaks. Update grows the visible prefix by one character per m_Delay seconds and puts
 * the tags back through ApplyTags. StopScrolling cancels the coroutine and clears m_Tags, so every
 * restart reparses m_TextString.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ScrollingText : MonoBehaviour
{
	/// <summary>
	/// Seconds per revealed character; InitText also waits this long for layout.
	/// </summary>
	public float m_Delay = 0.1f;

	string	m_TextString;
	Color	m_TextColor;

	bool	m_Scrolling;
	string	m_ScrollingText;
	float	m_ScrollingTimer;
	int		m_ScrollingCharCount;

	/// <summary>
	/// Tags removed from the displayed text, each with an inclusive character range into the
	/// tag-free scrolling text.
	/// </summary>
	ArrayList m_Tags = new ArrayList();
	class HtmlTag
	{
		public string	m_OpeningText;
		public string	m_InnerText;
		public string	m_ClosingText;

		public int		m_FirstCharIndex;
		public int		m_LastCharIndex;
	}

	Text GetText()
	{
		return GetComponent<Text>();
	}

	public void SetText(string text)
	{
		m_TextString = text;

		SetTextInternal(text);
		if (isActiveAndEnabled)
		{
			StopScrolling();
			StartScrolling();
		}
	}

	protected virtual string GetTextInternal()
	{
		return GetText().text;
	}

	protected virtual void SetTextInternal(string text)
	{
		GetText().text = text;
	}

	public void SetTextColor(Color color)
	{
		m_TextColor = color;
		SetTextColorInternal(color);
	}

	protected virtual Color GetTextColorInternal()
	{
		return GetText().color;
	}
	
	protected virtual void SetTextColorInternal(Color color)
	{
		GetText().color = color;
	}

	public bool IsScrolling()
	{
		return m_Scrolling;
	}

	void Awake()
	{
		// Captures the authored text and color so a Text set up in the editor scrolls on its first
		// enable.
		m_TextString = GetTextInternal();
		m_TextColor = GetTextColorInternal();
	}

	void OnEnable()
	{
		StartScrolling();
	}

	void OnDisable()
	{
		StopScrolling();
	}

	void Update()
	{
		if (m_Scrolling)
		{
			// Example: m_Delay 0.1 and a timer of 0.25 reveal 2 characters and leave 0.05; the
			// timer only grows after this, so the first frame reveals nothing.
			int addChars = Mathf.FloorToInt(m_ScrollingTimer / m_Delay);
			m_ScrollingTimer -= addChars * m_Delay;
			m_ScrollingCharCount += addChars;
			int charCount = Mathf.Min(m_ScrollingCharCount, m_ScrollingText.Length);
			string partialText = m_ScrollingText.Substring(0, charCount);

			// Apply tags if any
			if (m_Tags.Count > 0)
			{
				partialText = ApplyTags(partialText);
			}

			SetTextInternal(partialText);
			if (m_ScrollingCharCount >= m_ScrollingText.Length)
			{
				StopScrolling();
			}

			m_ScrollingTimer += Time.deltaTime;
		}
	}

	void StartScrolling()
	{
		StartCoroutine(InitText());
	}

	void StopScrolling()
	{
		StopAllCoroutines();
		m_Scrolling = false;
		m_Tags.Clear();
	}

	/// <summary>
	/// Strips only tags beginning "&lt;color" or "&lt;#" first; their ranges still count the
	/// characters of other tags until FixTags corrects them after the wait.
	/// </summary>
	IEnumerator InitText()
	{
		// Fill variables
		string processedText = ParseVariables(m_TextString);

		// {colors}
		string noColorText = ParseTags(processedText, m_Tags, new string[] { "color", "#" });

		// Process text to scroll
		SetTextInternal(noColorText);
		// Transparent so the full text can be laid out for wrapping without being seen.
		Color textColorTransparent = Color.black;
		textColorTransparent.a = 0;
		SetTextColorInternal(textColorTransparent);

		// Expects the grandparent to carry a ContentSizeFitter and HorizontalLayoutGroup and the
		// parent a HorizontalLayoutGroup; enabling them sizes the box to the full text.
		transform.parent.parent.GetComponent<ContentSizeFitter>().enabled = true;
		transform.parent.parent.GetComponent<HorizontalLayoutGroup>().enabled = true;
		transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = true;

		yield return new WaitForSeconds(m_Delay);
		m_ScrollingText = string.Empty;

		FixTags(noColorText);
		// Line starts index the string they were measured on, so when they count tag characters
		// the breaks go in before the remaining tags are stripped, otherwise after; either way
		// those tags are added to m_Tags.
		if (DoesLineInfoIncludeTags())
		{
			// Hack because Unity already returns controlled lines
			m_ScrollingText = ParseLines(noColorText);
			m_ScrollingText = ParseTags(m_ScrollingText, m_Tags);
		}
		else
		{	
			// Do our own word wrap
			m_ScrollingText = ParseTags(noColorText, m_Tags);
			m_ScrollingText = ParseLines(m_ScrollingText);
		}

		// With the layout components off, the box keeps its full-text size while the visible text
		// grows.
		transform.parent.parent.GetComponent<ContentSizeFitter>().enabled = false;
		transform.parent.parent.GetComponent<HorizontalLayoutGroup>().enabled = false;
		transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = false;

		SetTextInternal(string.Empty);
		SetTextColorInternal(m_TextColor);

		// Start scrolling
		m_Scrolling = true;
		m_ScrollingTimer = 0;
		m_ScrollingCharCount = 0;
	}

	/// <summary>
	/// Puts a line break at each wrap point, replacing a trailing space or keeping an existing
	/// newline. Example: "hello world" with starts 0 and 6 gives "hello\nworld"; a start of 0 adds
	/// nothing.
	/// </summary>
	string ParseLines(string rawText)
	{
		string text = string.Empty;
		int[] lineStarts = GetLineInfo();

		// Process lines
		int lastValidLine = 0;
		for (int line=0; line<lineStarts.Length; line++)
		{
			int lineStart = lineStarts[line];
			if (lineStart > 0)
			{
				text += rawText.Substring(lastValidLine, lineStart-lastValidLine);
				if (text[text.Length-1] != '\n')
				{
					if (text[text.Length-1] == ' ')
						text = text.Substring(0, text.Length-1);
					text += '\n';
				}
			}
			lastValidLine = lineStart;
		}
		text += rawText.Substring(lastValidLine);

		return text;
	}

	/// <summary>
	/// Replaces each {name} with its GameVariables value. A '{' with no '}', or with another '{'
	/// before its '}', is kept literally and scanning resumes after it. Example: "a{b{c}" becomes
	/// "a{b" plus the value of c.
	/// </summary>
	string ParseVariables(string rawText)
	{
		string text = string.Empty;
		char openChar = '{';
		char closeChar = '}';

		int index = 0;
		while (index < rawText.Length)
		{
			// Find var open char
			int varStartIndex = rawText.IndexOf(openChar, index);
			if (varStartIndex < 0)
			{
				break;
			}

			// Extra
			int extraLength = varStartIndex - index;
			if (extraLength > 0)
			{
				text += rawText.Substring(index, extraLength);
			}

			// Find sub open char
			int subOpenCharIndex = rawText.IndexOf(openChar, varStartIndex + 1);

			// Find var close char
			int varEndIndex = rawText.IndexOf(closeChar, varStartIndex);
			if (varEndIndex < 0 || (subOpenCharIndex > -1 && varEndIndex > subOpenCharIndex))
			{
				text += openChar;
				index = varStartIndex + 1;
				continue;
			}

			// New variable FOUND!
			int varLength = varEndIndex - varStartIndex - 1;
			string varName = rawText.Substring(varStartIndex + 1, varLength);
			string varValue = GameVariables.ms_Instance.GetValueString(varName);
			text += varValue;
			index = varEndIndex + 1;
		}

		// Final text
		int finalExtraLength = rawText.Length - index;
		if (finalExtraLength > 0)
		{
			text += rawText.Substring(index, finalExtraLength);
		}

		return text;
	}

	/// <summary>
	/// Returns rawText without tags; filters restrict the tag names, none means any tag. Openings
	/// are stacked at their output position, and a closing tag pops the newest one whatever its
	/// name, sets its inclusive range and inner text, and adds it to tagsList. Stray closings and
	/// unclosed openings are dropped unrecorded. Example: "a&lt;b&gt;xy&lt;/b&gt;z" returns "axyz"
	/// with one tag over 1..2.
	/// </summary>
	string ParseTags(string rawText, ArrayList tagsList, params string[] filters)
	{
		string text = string.Empty;
		
		// Opening tags array
		string[] openingTags;
		if (filters.Length > 0)
		{
			openingTags = new string[filters.Length];
			for (int i = 0; i < filters.Length; ++i)
			{
				openingTags[i] = string.Format("<{0}", filters[i]);
			}
		}
		else
		{
			openingTags = new string[] { "<" };
		}
		
		// Closing tags array
		string[] closingTags;
		if (filters.Length > 0)
		{
			closingTags = new string[filters.Length];
			for (int i = 0; i < filters.Length; ++i)
			{
				closingTags[i] = string.Format("</{0}", filters[i]);
			}
		}
		else
		{
			closingTags = new string[] { "</" };
		}

		// Parse tags
		ArrayList tags = new ArrayList();
		int index = 0;
		while (index < rawText.Length)
		{
			// Find tag opener
			int openCharIndex = -1;
			foreach (string tag in openingTags)
			{
				int charIndex = rawText.IndexOf(tag, index);
				if (charIndex > -1)
				{
					if (openCharIndex == -1 || charIndex < openCharIndex)
					{
						openCharIndex = charIndex;
					}
				}
			}

			// Find tag closer
			int closeCharIndex = -1;
			foreach (string tag in closingTags)
			{
				int charIndex = rawText.IndexOf(tag, index);
				if (charIndex > -1)
				{
					if (closeCharIndex == -1 || charIndex < closeCharIndex)
					{
						closeCharIndex = charIndex;
					}
				}
			}

			// Nearest tag
			int tagCharIndex;
			// With no filters "<" also matches every "</", so an equal index from both searches
			// marks a closing tag.
			if (openCharIndex >= 0 && closeCharIndex >= 0)
			{
				tagCharIndex = Mathf.Min(openCharIndex, closeCharIndex);
			}
			else
			{
				tagCharIndex = Mathf.Max(openCharIndex, closeCharIndex);
			}

			// No tag found
			if (tagCharIndex < 0)
			{
				break;
			}
			
			// New tag FOUND!
			bool isClosingTag = (tagCharIndex == closeCharIndex);

			// Extra
			int extraLength = tagCharIndex - index;
			if (extraLength > 0)
			{
				text += rawText.Substring(index, extraLength);
			}

			// Find inner '>' char
			int innerCloseCharIndex = rawText.IndexOf('>', tagCharIndex);
			
			// Bad tag opener
			if (innerCloseCharIndex < 0)
			{
				// A '<' with no later '>' stays as plain text.
				text += rawText[tagCharIndex];
				index = tagCharIndex + 1;
				continue;
			}

			// Good tag
			int tagLength = innerCloseCharIndex - tagCharIndex + 1;
			string tagText = rawText.Substring(tagCharIndex, tagLength);
			if (!isClosingTag)
			{
				HtmlTag tag = new HtmlTag();
				tag.m_OpeningText = tagText;
				tag.m_FirstCharIndex = text.Length;
				tags.Add(tag);
			}
			else if (tags.Count > 0)
			{
				HtmlTag tag = tags[tags.Count-1] as HtmlTag;
				tag.m_ClosingText = tagText;
				tag.m_LastCharIndex = text.Length-1;

				int length = tag.m_LastCharIndex - tag.m_FirstCharIndex + 1;
				tag.m_InnerText = text.Substring(tag.m_FirstCharIndex, length);

				if (null != tagsList)
				{
					tagsList.Add(tag);
				}

				tags.RemoveAt(tags.Count-1);
			}

			// Update index
			index = innerCloseCharIndex + 1;
		}

		// Final extra text
		int finalExtraLength = rawText.Length - index;
		if (finalExtraLength > 0)
		{
			text += rawText.Substring(index, finalExtraLength);
		}

		return text;
	}

	/// <summary>
	/// Moves m_Tags ranges from text that still holds other tags to fully tag-free text. Each range
	/// shifts left by the opening length of other tags starting before it and the closing length of
	/// those ending before it, then shrinks by any tag characters inside it. Example: a &lt;b&gt;
	/// starting before 10..14 moves it to 7..11.
	/// </summary>
	void FixTags(string noTagText)
	{
		if (m_Tags.Count == 0)
			return;

		// Get unoccupied indexes
		ArrayList newTags = new ArrayList();
		ParseTags(noTagText, newTags);
		if (newTags.Count == 0)
			return;

		foreach (HtmlTag tag in m_Tags)
		{
			// Check opening tag moves
			int openOffset = 0;
			foreach (HtmlTag newTag in newTags)
			{
				if (newTag.m_FirstCharIndex < tag.m_FirstCharIndex)
				{
					openOffset -= newTag.m_OpeningText.Length;
				}
			}
			tag.m_FirstCharIndex += openOffset;
			tag.m_LastCharIndex += openOffset;

			// Check close tag moves
			int closeOffset = 0;
			foreach (HtmlTag newTag in newTags)
			{
				if (newTag.m_LastCharIndex < tag.m_FirstCharIndex)
				{
					closeOffset -= newTag.m_ClosingText.Length;
					tag.m_FirstCharIndex += closeOffset;
					tag.m_LastCharIndex += closeOffset;
					closeOffset = 0;
				}
			}

			// Update inner text if any overlap
			string newInnerText = ParseTags(tag.m_InnerText, null);
			int diffLength = tag.m_InnerText.Length - newInnerText.Length;
			if (diffLength > 0)
			{
				tag.m_InnerText = newInnerText;
				tag.m_LastCharIndex -= diffLength;
			}
		}
	}

	/// <summary>
	/// Rebuilds rich text over a plain prefix: openings go before the character a tag starts at,
	/// closings after the one it ends at, prepended so tags close in reverse order; tags whose
	/// opening contains ignoreFilter are skipped.
	/// </summary>
	string ApplyTags(string rawText, string ignoreFilter = "")
	{
		string text = string.Empty;

		for (int i=0; i<rawText.Length; i++)
		{
			string openingText = string.Empty;
			string closingText = string.Empty;
			foreach (HtmlTag tag in m_Tags)
			{
				if (ignoreFilter.Length > 0 && tag.m_OpeningText.Contains(ignoreFilter))
					continue;
				if (tag.m_FirstCharIndex == i)
				{
					openingText += tag.m_OpeningText;
				}
				if (tag.m_LastCharIndex == i)
				{
					closingText = tag.m_ClosingText + closingText;
				}
			}

			text += openingText;
			text += rawText[i];
			text += closingText;
		}

		// Close dangling (assumes tag lengths have already been adjusted)
		string danglingCloseText = string.Empty;
		// Tags begun inside the prefix but ending past it are closed at its end. Example: a <b>
		// over 1..3 on prefix "abc" gives "a<b>bc</b>".
		foreach (HtmlTag tag in m_Tags)
		{
			if (ignoreFilter.Length > 0 && tag.m_OpeningText.Contains(ignoreFilter))
				continue;
			if (tag.m_FirstCharIndex < rawText.Length && tag.m_LastCharIndex >= rawText.Length)
			{
				danglingCloseText = tag.m_ClosingText + danglingCloseText;
			}
		}
		text += danglingCloseText;

		return text;
	}

	protected virtual bool DoesLineInfoIncludeTags() { return true; }
	/// <summary>
	/// Reads each line's first character index from the Text's layout generator; subclasses can
	/// supply them from another text component.
	/// </summary>
	protected virtual int[] GetLineInfo()
	{
		// Get the line info
		System.Collections.Generic.List<UILineInfo> lines = new System.Collections.Generic.List<UILineInfo>();
		GetText().cachedTextGeneratorForLayout.GetLines(lines);

		// Copy and return to unify
		int[] lineStarts = new int[lines.Count];
		for (int i=0; i<lines.Count; i++)
		{
			lineStarts[i] = lines[i].startCharIdx;
		}
		return lineStarts;
	}
}
