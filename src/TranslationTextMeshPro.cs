/*
 * Reads and writes the translatable text through the TMP_Text component on the same object.
 */
using UnityEngine;

public class TranslationTextMeshPro : TranslationText
{
	public override string GetText()
	{
		return GetComponent<TMPro.TMP_Text>().text;
	}

	protected override void SetText( string text )
	{
		GetComponent<TMPro.TMP_Text>().text = text;
	}
}
