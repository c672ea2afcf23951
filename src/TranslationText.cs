/*
 * Base class for text components that switch to a translation when the manager's language changes.
 * Awake saves the original text, and each frame UpdateText compares the manager's language with
 * the last one applied. Subclasses supply GetText and SetText.
 */
using UnityEngine;

public class TranslationText : MonoBehaviour
{
	private string m_DefaultText = null;
	private E_Language m_Language = E_Language._COUNT;

	virtual public string GetText()
	{
		Debug.LogError("[TranslationText] GetText not implemented");
		return string.Empty;
	}

	virtual protected void SetText( string text )
	{
		Debug.LogError("[TranslationText] SetText not implemented");
	}

	private void Awake()
	{
		m_DefaultText = GetText();
		UpdateText(); // force update to update text as soon as possible, at awake
	}

	private void Update()
	{
		UpdateText();
	}

	private void UpdateText()
	{
		// While no manager exists, nothing changes, and the check runs again next frame.
		if( null == TranslationManager.ms_Instance )
			return;

		E_Language language = TranslationManager.ms_Instance.m_CurrentLanguage;
		// Texts are only rewritten when the language changes, not on every frame.
		if( language == m_Language )
			return; // language not changed
		m_Language = language;

		var translationComponent = GetComponent<Translation>();
		if( null != translationComponent )
		{
			string translation = translationComponent.GetTranslation( m_Language );
			// When the Translation component is missing or its string is empty, the text saved in
			// Awake is restored.
			if( translation.Length > 0 )
			{
				// we have a translation
				SetText( translation );
				return;
			}
		}

		// default
		SetText( m_DefaultText );
	}
}
