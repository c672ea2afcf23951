/*
 * Connects the ScrollingText base to a TextMeshPro component on the same object. Text and color
 * reads and writes go straight to the TMP_Text, and the start of each line comes from
 * TextMeshPro's layout data.
 */
using UnityEngine;
using TMPro;

public class ScrollingTextPro : ScrollingText
{
    private TMP_Text GetText()
    {
        return GetComponent<TMP_Text>();
    }

    protected override string GetTextInternal()
    {
        return GetText().text;
    }

    protected override void SetTextInternal(string text)
    {
        GetText().text = text;
    }

    protected override Color GetTextColorInternal()
    {
        return GetText().color;
    }

    protected override void SetTextColorInternal(Color color)
    {
        GetText().color = color;
    }

    /// <summary>
    /// Returns false, so the base class treats the indices from GetLineInfo as positions that do
    /// not count raw tag text.
    /// </summary>
    protected override bool DoesLineInfoIncludeTags()
    {
        return false;
    }

    protected override int[] GetLineInfo()
    {
        // Make sure we've updated the mesh and text and info.
        GetText().ForceMeshUpdate();
        TMP_TextInfo info = GetText().textInfo;
        TMP_LineInfo[] aLineInfo = info.lineInfo;
        int nLineCount = info.lineCount;
        int[] result = new int[nLineCount];
        // The result holds one entry per line; for example, lines that begin at characters 0, 12
        // and 25 give {0, 12, 25}.
        for (int i = 0; i < nLineCount; i++)
        {
            TMP_LineInfo lineInfo = aLineInfo[i];
            result[i] = lineInfo.firstCharacterIndex;
        }
        return result;
    }
}
