// Stand-in for the GestureRecognizer asset's pattern and result types: only the members the game
// calls. A pattern is a ScriptableObject holding point lines; the host builds them from text files
// with FromText.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace GestureRecognizer
{
    /// <summary>The point lines of a gesture, each a list of points (y up).</summary>
    public class GestureLines
    {
        public List<List<Vector2>> lines = new List<List<Vector2>>();

        public List<Vector2> LastLine { get { return lines.Count > 0 ? lines[lines.Count - 1] : null; } }
    }

    public class GesturePattern : ScriptableObject
    {
        public string id;
        /// <summary>The lines as stored in the asset; never changed.</summary>
        public List<List<Vector2>> lines = new List<List<Vector2>>();
        GestureLines current;

        /// <summary>The lines in use: the stored ones, mirrored by FlipX/FlipY since the last Reset.</summary>
        public GestureLines gesture { get { return current ?? (current = Mirror(lines, 1f, 1f)); } }

        // Each call mirrors the lines in use; a new list is made, so a copy never shares points.
        public void FlipX() { current = Mirror(gesture.lines, -1f, 1f); }

        public void FlipY() { current = Mirror(gesture.lines, 1f, -1f); }

        public void Reset() { current = Mirror(lines, 1f, 1f); }

        static GestureLines Mirror(List<List<Vector2>> source, float sx, float sy)
        {
            return new GestureLines { lines = source.Select(l => l.Select(p => new Vector2(p.x * sx, p.y * sy)).ToList()).ToList() };
        }

        /// <summary>
        /// Builds a pattern from text: one stroke a line, points "x,y" separated by spaces (y up).
        /// </summary>
        public static GesturePattern FromText(string id, string text)
        {
            var pattern = CreateInstance<GesturePattern>();
            pattern.id = id;
            pattern.name = id;
            foreach (var row in text.Split('\n').Select(r => r.Trim()).Where(r => r.Length > 0))
            {
                pattern.lines.Add(row.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(ParsePoint).ToList());
            }
            return pattern;
        }

        static Vector2 ParsePoint(string text)
        {
            var xy = text.Split(',');
            return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
        }
    }

    public class Score
    {
        /// <summary>Similarity from 0 (unlike) to 1 (same shape).</summary>
        public float score;
    }

    public class RecognitionResult
    {
        public static readonly RecognitionResult Empty = new RecognitionResult();

        public GesturePattern gesture;
        public Score score = new Score();
    }
}
