/*
 * Holds the current language for all translated texts, which read it through the static
 * ms_Instance; the last instance to run Awake takes that role.
 */
using UnityEngine;

public class TranslationManager : MonoBehaviour
{
	static public TranslationManager ms_Instance = null;
	public E_Language m_CurrentLanguage = E_Language._COUNT;

	private void Awake()
	{
		ms_Instance = this;
	}

	public void SetLanguage( string languageName )
	{
		for( int i = 0; i < ( int ) E_Language._COUNT; ++i )
		{
			E_Language language = ( E_Language ) i;
			if( languageName == language.ToString())
			{
				m_CurrentLanguage = language;
				return;
			}
		}
		// A name that matches no language, such as "German", sets _COUNT, so translated texts show
		// their default text.
		m_CurrentLanguage = E_Language._COUNT;
	}
}
