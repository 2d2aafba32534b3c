/*
 * Text helpers for character reversal, wrapping by character count at whitespace, wrapping a
 * TextMesh to a measured world width with an optional line limit and ellipsis, and joining list
 * items. WrapWord relies on BreakLine to choose each break. WrapTextMesh relies on
 * MeasureTextMeshWidth, which measures by writing into the TextMesh, so the mesh's own text is
 * saved first and restored before returning.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;

public static class StringHelper
{
    private const string Ellipsis = "...";

    public static string ReverseString(string s)
    {
        char[] arr = s.ToCharArray();
        Array.Reverse(arr);
        return new string(arr);
    }

	/// <summary>
	/// Each segment between newlines is cut into lines of at most width characters, breaking at
	/// whitespace where possible, and every output line ends with a newline, the last one included.
	/// A width below 1 returns the text unchanged. Example: "hello world" with width 7 gives
	/// "hello" and "world".
	/// </summary>
	public static string WrapWord(string text, int width)
	{
		int pos, next;
		StringBuilder sb = new StringBuilder();

		if (width < 1)
		{
			return text;
		}

		for (pos = 0; pos < text.Length; pos = next)
		{
			// A newline in the input ends a segment, and an empty segment, as between two
			// newlines, becomes a blank line.
			int eol = text.IndexOf(Environment.NewLine, pos);
			
			if (eol == -1)
			{
                next = eol = text.Length;
            }
			else
			{
                next = eol + Environment.NewLine.Length;
            }

			if (eol > pos)
			{
				do
				{
					int len = eol - pos;

					if (len > width)
					{
						len = BreakLine(text, pos, width);
					}
                    
					sb.Append(text, pos, len);
					sb.Append(Environment.NewLine);

					pos += len;

					// Whitespace at a break is dropped so the next line does not start with it.
					while (pos < eol && Char.IsWhiteSpace(text[pos]))
					{
						pos++;
					}
				}
				while (eol > pos);
			}
			else
			{
                sb.Append(Environment.NewLine);
            }
		}
		
		return sb.ToString();
	}

	/// <summary>
	/// Returns how many characters from pos make up the next line. It scans back from pos + max,
	/// one past the limit, so a space right at the limit allows a full-width line, then steps back
	/// over that whitespace run so the line has no trailing spaces. With no whitespace in range,
	/// the line is cut hard at max. For "hello world" with max 7, the scan stops at the space at
	/// index 5 and the method returns 5. It is only called when more than max characters remain, so
	/// pos + max is inside the text.
	/// </summary>
	private static int BreakLine(string text, int pos, int max)
	{
		int i = max;

		while (i >= 0 && !Char.IsWhiteSpace(text[pos + i]))
		{
			i--;
		}
		
		if (i < 0)
		{
			return max;
		}
		
		while (i >= 0 && Char.IsWhiteSpace(text[pos + i]))
		{
			i--;
		}
		
		return i + 1;
	}

	/// <summary>
	/// Builds a wrapped copy of the text whose lines fit maxLineWidth as measured on textMesh,
	/// counting lines in currentNumberOfLines and stopping once that count passes maxLines. Null or
	/// empty text comes back unchanged.
	/// </summary>
	public static string WrapTextMesh(TextMesh textMesh, string text, float maxLineWidth, int maxLines = int.MaxValue, bool appendEllipsisWhenOverflow = true)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        string originalText = textMesh.text;
        Renderer meshRenderer = textMesh.GetComponent<Renderer>();

        StringBuilder outputBuilder = new StringBuilder();
        bool previousLineIsEmpty = false;
        float whitespaceWidth = MeasureTextMeshWidth(textMesh, meshRenderer, " ");
        int currentNumberOfLines = 1;

        // Splitting on each newline character separately makes a two-character newline yield an
        // empty entry between lines. An empty entry is skipped the first time, and only a second
        // one in a row adds a blank line.
        string[] lines = text.Split(Environment.NewLine.ToCharArray());
        
        for (int i = 0; i < lines.Length; ++i)
        {
            if (currentNumberOfLines > maxLines)
            {
                break;
            }

            if (string.IsNullOrEmpty(lines[i]))
            {
                if (previousLineIsEmpty)
                {
                    outputBuilder.AppendLine();

                    currentNumberOfLines++;

                    if (currentNumberOfLines > maxLines)
                    {
                        break;
                    }

                    previousLineIsEmpty = false;
                }
                else
                {
                    previousLineIsEmpty = true;
                }

                continue;
            }
            else
            {
                previousLineIsEmpty = false;
            }

            float lineWidth = 0;
            string[] words = lines[i].Split(' ');
            string word = null;

            for (int j = 0; j < words.Length; ++j)
            {
                word = words[j];

                if (currentNumberOfLines > maxLines)
                {
                    break;
                }

                float wordWidth = MeasureTextMeshWidth(textMesh, meshRenderer, word);

                // A word that fits is appended with a trailing space, and lineWidth counts that
                // space too.
                if (lineWidth + wordWidth < maxLineWidth)
                {
                    outputBuilder.Append(word);
                    outputBuilder.Append(' ');

                    lineWidth += wordWidth + whitespaceWidth;
                }
                else if (wordWidth > maxLineWidth || (!string.IsNullOrEmpty(word) && currentNumberOfLines == maxLines))
                {
                    int substringStartIndex = 0;
                    int substringLengthModifier = 1;
                    float substringWidth = 0;

                    while (true)
                    {
                        substringWidth = MeasureTextMeshWidth(textMesh, meshRenderer, word.Substring(substringStartIndex, substringLengthModifier));

                        if (lineWidth + substringWidth > maxLineWidth)
                        {
                            // The substring grows one character per pass. If even its first
                            // character overflows, the word starts over on a new line. Otherwise
                            // the characters that fit stay on this line and the rest continues
                            // from the first one that did not. Setting the length to 0 lets the
                            // increment below restart at one character. On the last line no break
                            // is written, and the count passing maxLines ends the loop.
                            if (substringStartIndex == 0 && substringLengthModifier == 1)
                            {
                                if (currentNumberOfLines < maxLines)
                                {
                                    outputBuilder.AppendLine();
                                    lineWidth = 0;
                                    substringLengthModifier = 0;
                                }

                                currentNumberOfLines++;
                            }
                            else
                            {
                                outputBuilder.Append(word.Substring(substringStartIndex, substringLengthModifier - 1));

                                if (currentNumberOfLines < maxLines)
                                {
                                    outputBuilder.AppendLine();
                                    lineWidth = 0;
                                    substringStartIndex += substringLengthModifier - 1;
                                    substringLengthModifier = 0;
                                }

                                currentNumberOfLines++;
                            }

                            if (currentNumberOfLines > maxLines)
                            {
                                break;
                            }
                        }

                        substringLengthModifier++;

                        // At the end of the word, the remaining part is written and its width
                        // becomes the width of the current line.
                        if (substringStartIndex + substringLengthModifier > word.Length)
                        {
                            string substringResult = word.Substring(substringStartIndex, word.Length - substringStartIndex);
                            outputBuilder.Append(substringResult);
                            outputBuilder.Append(' ');

                            lineWidth = MeasureTextMeshWidth(textMesh, meshRenderer, substringResult) + whitespaceWidth;

                            break;
                        }
                    }
                }
                else
                {
                    // A word that overflows here but fits on a whole line starts a new line.
                    outputBuilder.AppendLine();
                    outputBuilder.Append(word);
                    outputBuilder.Append(' ');

                    lineWidth = wordWidth + whitespaceWidth;
                    currentNumberOfLines++;
                }
            }

            // A break follows each source line except the last.
            if (i < lines.Length - 1)
            {
                outputBuilder.AppendLine();
                currentNumberOfLines++;
            }
        }
        
        string result = outputBuilder.ToString();
        
        if (currentNumberOfLines > maxLines && appendEllipsisWhenOverflow)
        {
            // The break that a cut source line leaves at the end is trimmed, so the last shown line
            // gets the ellipsis. With no newline found the index is -1, so the last line starts at 0.
            result = result.TrimEnd();
            int lastNewLineCharacterIndex = result.LastIndexOf(Environment.NewLine);
            int lastLineStartIndex = lastNewLineCharacterIndex < 0 ? 0 : lastNewLineCharacterIndex + Environment.NewLine.Length;

            // Only a last line of at least two characters is shortened.
            if (lastLineStartIndex < result.Length - 1)
            {
                string lastLine = result.Substring(lastLineStartIndex, result.Length - lastLineStartIndex).Trim();
                float ellipsisLength = MeasureTextMeshWidth(textMesh, meshRenderer, Ellipsis);

                // The ellipsis follows the longest prefix of the last line that fits beside it,
                // the whole line when it does.
                if (lastLine.Length > 0)
                {
                    int checkLength = lastLine.Length - 1;
                    string substringToCheck = null;
                    float substringToCheckLength = 0;

                    while (true)
                    {
                        if (checkLength < 0)
                        {
                            break;
                        }

                        if (!char.IsWhiteSpace(lastLine[checkLength]))
                        {
                            substringToCheck = lastLine.Substring(0, checkLength + 1);
                            substringToCheckLength = MeasureTextMeshWidth(textMesh, meshRenderer, substringToCheck);

                            if (substringToCheckLength + ellipsisLength <= maxLineWidth)
                            {
                                break;
                            }
                        }

                        checkLength--;
                    }

                    // A kept prefix shorter than two characters leaves the result without an
                    // ellipsis.
                    if (checkLength > 0)
                    {
                        int resultSubstringLength = lastLineStartIndex + checkLength + 1;

                        if (resultSubstringLength <= result.Length)
                        {
                            result = result.Substring(0, resultSubstringLength) + Ellipsis;
                        }
                    }
                }
            }
        }

        // Measuring overwrote textMesh.text, so the caller's text is put back.
        textMesh.text = originalText;

        // An empty array makes TrimEnd remove trailing whitespace, which drops the space after the
        // last word.
        return result.TrimEnd(new char[] {});
    }

    /// <summary>
    /// Returns the x size of the renderer bounds after setting the text, and 0 for null or empty
    /// text. Whitespace-only text is measured as the width it adds between two 'a' characters: " "
    /// is the width of "a a" minus that of "aa".
    /// </summary>
    private static float MeasureTextMeshWidth(TextMesh textMesh, Renderer textMeshRenderer, string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return 0;
        }

        if (text.Trim().Length == 0)
        {
            textMesh.text = string.Format("a{0}a", text);
            float substringSizeWithA = textMeshRenderer.bounds.size.x;

            textMesh.text = "aa";
            float aSizeWithA = textMeshRenderer.bounds.size.x;

            return substringSizeWithA - aSizeWithA;
        }

        textMesh.text = text;
        return textMeshRenderer.bounds.size.x;
    }

    /// <summary>
    /// Joins the items' string forms with the delimiter between them and none at the ends, so [1,
    /// 2, 3] with ", " gives "1, 2, 3". An empty list gives an empty string.
    /// </summary>
    public static string Implode(this IList input, string delimiter)
    {
        if (input.Count == 0) { return string.Empty; }
        if (input.Count == 1) { return input[0].ToString(); }

        StringBuilder output = new StringBuilder();
        for (int i = 0; i < input.Count - 1; i++)
        {
            output.AppendFormat("{0}{1}", input[i], delimiter);
        }

        output.Append(input[input.Count - 1]);

        return output.ToString();
    }
}
