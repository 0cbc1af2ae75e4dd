/*
 * Turns a piece of HTML into its plain text for the modules: markup goes, entities are decoded and
 * white space is tidied, while the text itself, punctuation included, stays as it was.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace ClearHtml
{
    public class ClearHtmlClass
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        /// <summary>
        /// Returns the text of html: comments, scripts and styles dropped, line-breaking tags (br, p,
        /// div, li, tr, headings, tables and lists) made line breaks, every other tag removed and the
        /// entities decoded; within each line runs of white space become one space, blank lines go and
        /// each line is trimmed. Inside a line a non-breaking space stays one unless keepNoBreakSpace
        /// is false, when it counts as a plain space.
        /// </summary>
        public static string ClearHtml(string html, bool keepNoBreakSpace)
        {
            string text = Regex.Replace(RemoveScripts(html ?? string.Empty), "<br\\s*/?>|</?(p|div|li|tr|h[1-6]|table|ul|ol|dl|dt|dd)\\b[^>]*>", "\n", Options);
            text = Tidy(WebUtility.HtmlDecode(RemoveTags(text)), keepNoBreakSpace, "[^\\S\\n\\u00A0]+");
            List<string> lines = new List<string>();
            foreach (string line in text.Split('\n'))
            {
                string trimmed = line.Trim();
                if (trimmed != string.Empty) lines.Add(trimmed);
            }
            return string.Join("\n", lines);
        }

        /// <summary>
        /// Returns html with every tag removed and all its white space, line breaks included, made
        /// single spaces and trimmed. removeScripts also drops comments, scripts and styles with what
        /// they hold; decodeEntities decodes the entities; inside the text a non-breaking space stays
        /// one unless keepNoBreakSpace is false, when it counts as a plain space.
        /// </summary>
        public static string HtmlStripTags(string html, bool removeScripts, bool decodeEntities, bool keepNoBreakSpace)
        {
            string text = html ?? string.Empty;
            if (removeScripts) text = RemoveScripts(text);
            text = RemoveTags(text);
            if (decodeEntities) text = WebUtility.HtmlDecode(text);
            return Tidy(text, keepNoBreakSpace, "[^\\S\\u00A0]+").Trim();
        }

        private static string RemoveScripts(string html)
        {
            return Regex.Replace(html, "<!--.*?-->|<(script|style)\\b[^>]*>.*?</\\1\\s*>", string.Empty, Options);
        }

        private static string RemoveTags(string html)
        {
            return Regex.Replace(html, "</?[a-z!][^>]*>", string.Empty, Options);
        }

        private static string Tidy(string text, bool keepNoBreakSpace, string spaceRun)
        {
            if (!keepNoBreakSpace) text = text.Replace('\u00A0', ' ');
            return Regex.Replace(text, spaceRun, " ");
        }
    }
}
