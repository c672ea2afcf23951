/*
 * Stores one string per language, indexed by E_Language, and returns an empty string when the
 * array, the index or the entry is missing.
 */
using UnityEngine;

public enum E_Language
{
	French,
	Spanish,

	_COUNT
}

public class Translation : MonoBehaviour
{
	[SerializeField][HideInInspector]
	private string[] m_Translations;

	public string GetTranslation( E_Language language )
	{
		if( null != m_Translations )
		{
			int languageIndex = ( int ) language;
			if( m_Translations.Length > languageIndex )
			{
				var translation = m_Translations[languageIndex];
				if( null != translation )
					return translation;
			}
		}
		return string.Empty;
	}
}
