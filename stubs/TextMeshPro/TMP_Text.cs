// Stand-in for TextMesh Pro's UI text (TMPro.TMP_Text, TextMeshProUGUI): holds the text, draws nothing.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        // Rough metrics of the default 36-point font: half an em per character, 1.2 em per line.
        private const float CharWidth = 18f;
        private const float LineHeight = 43.2f;

        [SerializeField] protected string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set
            {
                m_text = value;
                SetVerticesDirty();
            }
        }

        // Size the text would take unwrapped: the longest line's characters (rich-text tags left out) by the number of lines.
        public Vector2 GetPreferredValues()
        {
            string[] lines = Regex.Replace(m_text ?? "", "<[^>]*>", "").Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            return new Vector2(longest * CharWidth, lines.Length * LineHeight);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
