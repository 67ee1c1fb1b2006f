// Stand-in for Unity's text layout (UnityEngine.TextGenerator, of the text rendering module that
// UI.Text uses): sizes are estimated from the character count (half the font size per character,
// one font size per line, lines wrapped at the width given), since no font is loaded.
using System;

namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public int fontSize;
        public float lineSpacing;
        public Vector2 generationExtents;
    }

    public class TextGenerator
    {
        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            int longest = 0;
            foreach (string line in Lines(str)) longest = Math.Max(longest, line.Length);
            return longest * CharWidth(settings);
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            float width = settings.generationExtents.x;
            int perLine = width > 0f ? Math.Max(1, (int)(width / CharWidth(settings))) : int.MaxValue;
            int count = 0;
            foreach (string line in Lines(str)) count += Math.Max(1, (line.Length + perLine - 1) / perLine);
            return count * settings.fontSize * settings.lineSpacing;
        }

        private static string[] Lines(string str) { return (str ?? "").Split('\n'); }
        private static float CharWidth(TextGenerationSettings settings) { return settings.fontSize * 0.5f; }
    }
}
