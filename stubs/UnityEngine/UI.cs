// Stand-in of Unity's UnityEngine.Events, UnityEngine.UI and TextMesh Pro (TMPro): not Unity, a
// plain replacement that keeps texts, colours, line starts, buttons and toggles. Nothing is drawn:
// the host reports what the screen would show.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		List<UnityAction> m_Listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => m_Listeners.Add(call);
		public void RemoveAllListeners() => m_Listeners.Clear();
		public void Invoke() { foreach (UnityAction call in m_Listeners.ToArray()) call(); }
	}

	public class UnityEvent<T0>
	{
		List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => m_Listeners.Add(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in m_Listeners.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		public virtual Color color { get => m_Color; set => m_Color = value; }
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = string.Empty;
		TextGenerator m_Generator;

		public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
		public TextGenerator cachedTextGeneratorForLayout => m_Generator ??= new TextGenerator { m_Text = () => m_Text };
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[System.NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public class ButtonClickedEvent : UnityEvent { }
	}

	public class Toggle : Selectable
	{
		[System.NonSerialized] public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;

		public bool isOn
		{
			get => m_IsOn;
			set { if (m_IsOn != value) { m_IsOn = value; onValueChanged.Invoke(value); } }
		}

		public class ToggleEvent : UnityEvent<bool> { }
	}

	/// <summary>
	/// Both classes are empty, so no sizes are fitted and no children are arranged. Unity's
	/// versions change the RectTransforms during layout.
	/// </summary>
	public class ContentSizeFitter : MonoBehaviour { }
	public class HorizontalLayoutGroup : MonoBehaviour { }
}

namespace TMPro
{
	using UnityEngine;

	public struct TMP_LineInfo
	{
		public int firstCharacterIndex;
	}

	public class TMP_TextInfo
	{
		public int lineCount;
		public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
	}

	public abstract class TMP_Text : UnityEngine.UI.Graphic
	{
		[SerializeField] string m_text = string.Empty;
		TMP_TextInfo m_TextInfo = new TMP_TextInfo();

		public virtual string text { get => m_text; set => m_text = value ?? string.Empty; }
		public TMP_TextInfo textInfo => m_TextInfo;

		/// <summary>One line per '\n' of the text without its rich-text tags.</summary>
		public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
		{
			string plain = Regex.Replace(m_text, "<[^>]*>", string.Empty);
			var lines = new List<TMP_LineInfo> { new TMP_LineInfo() };
			for (int i = 0; i < plain.Length; ++i)
				if (plain[i] == '\n')
					lines.Add(new TMP_LineInfo { firstCharacterIndex = i + 1 });
			// There is no word wrapping here: a long line without '\n' stays a single line.
			// TextMesh Pro splits such a line at the width of its box.
			m_TextInfo = new TMP_TextInfo { lineCount = plain.Length > 0 ? lines.Count : 0, lineInfo = lines.ToArray() };
		}
	}

	public class TextMeshProUGUI : TMP_Text { }
}
