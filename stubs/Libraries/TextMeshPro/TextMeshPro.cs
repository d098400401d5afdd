// Stand-in for TextMesh Pro (TMPro): text with <link> tags and a line-based link lookup, written for this project.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        public char[] linkID;
        // The '\n'-separated lines of the text that the link spans.
        internal int firstLine;
        internal int lastLine;
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    /// <summary>A UI text; textInfo lists its &lt;link="id"&gt;…&lt;/link&gt; tags and is rebuilt when the text changes.</summary>
    public class TextMeshProUGUI : Graphic
    {
        private static readonly Regex _linkTag = new Regex("<link=\"?([^\">]*)\"?>(.*?)</link>", RegexOptions.Singleline);

        private string _text = "";
        private TMP_TextInfo _textInfo = new TMP_TextInfo();

        public float fontSize = 36f;

        public string text
        {
            get { return _text; }
            set
            {
                _text = value ?? "";
                _textInfo = BuildTextInfo(_text);
            }
        }

        public TMP_TextInfo textInfo
        {
            get { return _textInfo; }
        }

        private static TMP_TextInfo BuildTextInfo(string text)
        {
            List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
            foreach (Match match in _linkTag.Matches(text))
            {
                TMP_LinkInfo link = new TMP_LinkInfo();
                link.linkID = match.Groups[1].Value.ToCharArray();
                link.firstLine = CountLines(text, match.Index);
                link.lastLine = CountLines(text, match.Index + match.Length);
                links.Add(link);
            }
            TMP_TextInfo info = new TMP_TextInfo();
            info.linkInfo = links.ToArray();
            return info;
        }

        // The index of the line holding the character at `end`.
        private static int CountLines(string text, int end)
        {
            int lines = 0;
            for (int i = 0; i < end && i < text.Length; i++)
            {
                if (text[i] == '\n')
                    lines++;
            }
            return lines;
        }
    }

    public static class TMP_TextUtilities
    {
        /// <summary>
        /// The index of the first link on the text line under the position, or -1. Lines are fontSize
        /// high, counted down from the top of the text's rect (its world y plus half its height).
        /// </summary>
        public static int FindIntersectingLink(TextMeshProUGUI text, Vector3 position, Camera camera)
        {
            if (text == null || text.fontSize <= 0f)
                return -1;
            RectTransform rect = text.transform as RectTransform;
            float height = rect != null ? rect.rect.height : 0f;
            float top = text.transform.position.y + height / 2f;
            if (position.y > top)
                return -1;
            int line = (int)System.Math.Floor((top - position.y) / text.fontSize);
            int lineCount = text.text.Split('\n').Length;
            if (line >= lineCount)
                return -1;
            TMP_LinkInfo[] links = text.textInfo.linkInfo;
            for (int i = 0; i < links.Length; i++)
            {
                if (links[i].firstLine <= line && line <= links[i].lastLine)
                    return i;
            }
            return -1;
        }
    }

    public static class TMPro_ExtensionMethods
    {
        public static string ArrayToString(this char[] chars)
        {
            return chars == null ? "" : new string(chars);
        }
    }
}
