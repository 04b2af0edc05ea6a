/*
 * Fits a string into a given pixel width and line count by measuring it in a TextBlock created
 * only for measuring, with the given font. The public NormalizeText wraps the text into lines with
 * WrapText and keeps at most linesCount of them. It then shortens the last kept line with "..."
 * through the private NormalizeText overload until that line fits. The rtl flag makes both helpers
 * work on reversed words or characters, so the cut lands at the other end of the string.
 */
using System;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelraNia.Web.Enhancements.ProcessExplorer.Helpers
{
    public class TextHelper
    {
        /// <summary>
        /// Appended by the truncation loop in place of the characters it removes.
        /// </summary>
        private const string longTextSuffix = "...";

        public static string NormalizeText(string text, FontFamily fontFamily, double fontSize, double width,
           int linesCount)
        {
            string normalizedText = text;

            // The following flag show of the orignal text is different 
            // after a BIDI transformation:
            bool isBidi = !normalizedText.Equals(text);

            // For one line, only truncation is needed. A linesCount of zero or less skips both
            // branches and returns the text unchanged.
            if (linesCount == 1)
            {
                normalizedText = NormalizeText(normalizedText, fontFamily, fontSize, width, isBidi);
            }
            else if (linesCount > 1)
            {
                // Splitting on the characters of Environment.NewLine with RemoveEmptyEntries drops
                // blank lines, including those WrapText leaves when one word is wider than width.
                string[] wrappedLines = WrapText(normalizedText, fontFamily, fontSize, width, linesCount, isBidi).Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                if (wrappedLines.Length == 1)
                {
                    normalizedText = NormalizeText(wrappedLines[0], fontFamily, fontSize, width, isBidi);
                }
                else
                {
                    int lastLine = Math.Min(linesCount, wrappedLines.Length) - 1;
                    wrappedLines[lastLine] = NormalizeText(wrappedLines[lastLine], fontFamily, fontSize, width, isBidi);
                    normalizedText = string.Empty;
                    for (int i = 0; i < lastLine; i++)
                    {
                        normalizedText += wrappedLines[i] + Environment.NewLine;
                    }
                    normalizedText += wrappedLines[lastLine];
                }
            }

            return normalizedText;
        }

        /// <summary>
        /// Wraps text to given number of lines.
        /// Works in both LTR and RTL directions.
        /// </summary>
        /// <param name="text">Text to wrap</param>
        /// <param name="fontFamily">Font family name</param>
        /// <param name="fontSize">Font size</param>
        /// <param name="width">Maximum line width</param>
        /// <param name="linesCount">Maximum lines count</param>
        /// <param name="rtl">Is the new flow direction happening after BIDI transformation? </param>
        private static string WrapText(string text, FontFamily fontFamily, double fontSize, double width,
           int linesCount, bool rtl)
        {
            TextBlock textBlock = new TextBlock();
            // Words are split on single spaces only, so repeated spaces yield empty words that are
            // measured like any other.
            string[] words = text.Split(' ');
            string resultText = string.Empty;
            string currentText = string.Empty;

            if (rtl)
            {
                // For right-to-left text, the word order is reversed before wrapping, and each
                // line is reversed back after the loop.
                Array.Reverse(words);
            }

            textBlock.Text = "";
            textBlock.FontFamily = fontFamily;
            textBlock.FontSize = fontSize;

            int lineCounter = 0;

            for (int i = 0; i < words.Length; i++)
            {
                if (currentText.Length > 0)
                {
                    currentText += " ";
                }
                currentText += words[i];

                textBlock.Text = currentText;

                // UpdateLayout refreshes ActualWidth so that the candidate line can be compared to
                // width.
                textBlock.UpdateLayout();

                if (textBlock.ActualWidth > width)
                {
                    // When the candidate line overflows, a new line is started. On reaching
                    // linesCount, the overflowing word is still appended to the last line and
                    // wrapping stops, leaving the caller to truncate it.
                    if (++lineCounter == linesCount)
                    {
                        // stop if lines limit crossed
                        resultText += words[i];
                        break;
                    }

                    currentText = string.Empty;
                    resultText += Environment.NewLine;
                    // Stepping i back retries the same word at the start of the new line. A word
                    // wider than width on its own overflows again each time, so it only adds empty
                    // lines until the limit is reached.
                    i--;
                }
                else
                {
                    resultText += words[i];
                    if (i < words.Length)
                    {
                        resultText += " ";
                    }
                }

            }

            // The result is reversed, because of the BIDI transformation.
            // here we reverse every line.
            if (rtl)
            {
                StringBuilder fixedResultText = new StringBuilder();

                foreach (string line in resultText.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] lineWords = line.Split(' ');
                    Array.Reverse(lineWords);
                    foreach (string word in lineWords)
                    {
                        fixedResultText.Append(word);
                        fixedResultText.Append(' ');
                    }
                    fixedResultText.AppendLine();
                }

                // Removes the line break that AppendLine added after the last line.
                fixedResultText.Length -= Environment.NewLine.Length;

                resultText = fixedResultText.ToString();
            }

            return resultText;
        }

        private static string NormalizeText(string text, FontFamily fontFamily, double fontSize, double width, bool rtl)
        {
            // In the right-to-left case, truncation works on the reversed string and the result is
            // reversed back, so the ending characters are kept and "..." ends up at the front; for
            // example, "abcdefgh" becomes "...efgh" after one pass.
            string resultText = rtl ? Reverse(text) : text;
            TextBlock textBlock = new TextBlock();
            textBlock.FontFamily = fontFamily;
            textBlock.FontSize = fontSize;
            // The first measurement uses the given text; later ones use the shortened resultText.
            textBlock.Text = text;
            textBlock.UpdateLayout();

            while (textBlock.ActualWidth > width)
            {
                // Each pass drops the suffix length plus one character and re-adds the suffix, a
                // net loss of one character. Example: "abcdefgh" becomes "abcd...", then "abc...",
                // and so on until the measured width fits.
                resultText = resultText.Substring(0, resultText.Length - longTextSuffix.Length - 1) + longTextSuffix;
                textBlock.Text = resultText;
                textBlock.UpdateLayout();
            }

            return rtl ? Reverse(resultText) : resultText;
        }

        private static string Reverse(string s)
        {
            // Null and empty strings are returned as they are.
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }

            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            string reversedString = new string(charArray);

            return reversedString;
        }
    }
}
