// Stand-in for the GestureRecognizer asset's Recognizer: compares a drawing with its patterns by
// geometry. Each line is resampled to evenly spaced points, the drawing is centred and scaled to a
// unit box, and lines are compared in order by mean point distance (either direction of a line).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GestureRecognizer
{
    /// <summary>
    /// Recognize normalises the drawing once and each pattern's current lines on every call, and
    /// Compare gives 0 unless both have the same, nonzero number of lines; otherwise the score is 1
    /// minus twice the mean per-line distance, clamped to 0..1, so a mean of 0.1 scores 0.8. A
    /// pattern that only ties the best so far keeps the earlier one.
    /// </summary>
    public class Recognizer : MonoBehaviour
    {
        const int Samples = 32;

        public List<GesturePattern> patterns = new List<GesturePattern>();
        /// <summary>Lowest score that counts as a match; 0.7 allows a mean distance of 15% of the size.</summary>
        public float threshold = 0.7f;

        /// <summary>The best pattern scoring at least the threshold, else RecognitionResult.Empty.</summary>
        public RecognitionResult Recognize(IList<List<Vector2>> drawing)
        {
            var result = RecognitionResult.Empty;
            var drawn = Normalise(drawing);
            foreach (var pattern in patterns)
            {
                float score = Compare(drawn, Normalise(pattern.gesture.lines));
                if (score >= threshold && (result == RecognitionResult.Empty || score > result.score.score))
                {
                    result = new RecognitionResult { gesture = pattern, score = new Score { score = score } };
                }
            }
            return result;
        }

        static float Compare(List<Vector2[]> a, List<Vector2[]> b)
        {
            if (a.Count != b.Count || a.Count == 0)
            {
                return 0f;
            }
            float total = 0f;
            for (int i = 0; i < a.Count; i++)
            {
                float forward = 0f, backward = 0f;
                for (int k = 0; k < Samples; k++)
                {
                    forward += Vector2.Distance(a[i][k], b[i][k]);
                    backward += Vector2.Distance(a[i][k], b[i][Samples - 1 - k]);
                }
                total += Mathf.Min(forward, backward) / Samples;
            }
            return Mathf.Clamp01(1f - 2f * total / a.Count);
        }

        static List<Vector2[]> Normalise(IList<List<Vector2>> lines)
        {
            var result = lines.Select(Resample).ToList();
            var all = result.SelectMany(l => l).ToList();
            if (all.Count == 0)
            {
                return result;
            }
            float minX = all.Min(p => p.x), maxX = all.Max(p => p.x), minY = all.Min(p => p.y), maxY = all.Max(p => p.y);
            var centre = new Vector2((minX + maxX) / 2f, (minY + maxY) / 2f);
            float size = Mathf.Max(maxX - minX, maxY - minY);
            if (size < 1e-6f) size = 1f;
            return result.Select(l => l.Select(p => (p - centre) / size).ToArray()).ToList();
        }

        static Vector2[] Resample(List<Vector2> points)
        {
            var result = new Vector2[Samples];
            if (points.Count == 0)
            {
                return result;
            }
            float length = 0f;
            for (int i = 1; i < points.Count; i++) length += Vector2.Distance(points[i - 1], points[i]);
            int seg = 0;
            float segStart = 0f;
            for (int k = 0; k < Samples; k++)
            {
                if (points.Count == 1 || length <= 0f)
                {
                    result[k] = points[0];
                    continue;
                }
                float d = length * k / (Samples - 1);
                while (seg < points.Count - 2 && segStart + Vector2.Distance(points[seg], points[seg + 1]) < d)
                {
                    segStart += Vector2.Distance(points[seg], points[seg + 1]);
                    seg++;
                }
                float segLength = Vector2.Distance(points[seg], points[seg + 1]);
                result[k] = Vector2.Lerp(points[seg], points[seg + 1], segLength > 0f ? (d - segStart) / segLength : 0f);
            }
            return result;
        }
    }
}
