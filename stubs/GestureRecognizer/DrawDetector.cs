// Stand-in for the GestureRecognizer asset's DrawDetector: holds the player's strokes, which the
// host feeds with AddStroke (no line renderers). Once it has MinLines lines it asks the active
// Recognizer(s) to compare, raises OnRecognize with the best match (or RecognitionResult.Empty)
// and clears its lines.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GestureRecognizer
{
    public class ResultEvent
    {
        readonly List<Action<RecognitionResult>> listeners = new List<Action<RecognitionResult>>();

        public void AddListener(Action<RecognitionResult> listener) { listeners.Add(listener); }

        public void RemoveListener(Action<RecognitionResult> listener) { listeners.Remove(listener); }

        public void Invoke(RecognitionResult result)
        {
            foreach (var listener in listeners.ToArray()) listener(result);
        }
    }

    public class DrawDetector : MonoBehaviour
    {
        public ResultEvent OnRecognize = new ResultEvent();
        public int MinLines;
        public int MaxLines;
        public Color lineColor = Color.white;
        public readonly List<List<Vector2>> lines = new List<List<Vector2>>();

        /// <summary>
        /// Takes one finished stroke (screen points, y up). Ignored while the detector is inactive.
        /// </summary>
        public void AddStroke(IList<Vector2> points)
        {
            if (!isActiveAndEnabled || points.Count == 0)
            {
                Debug.Log("DrawDetector: stroke ignored");
                return;
            }
            lines.Add(points.ToList());
            if (MaxLines > 0 && lines.Count > MaxLines)
            {
                lines.RemoveAt(0);
            }
            if (lines.Count < Mathf.Max(1, MinLines))
            {
                return;
            }
            // The active recognizers are those on active objects; with none, nothing is compared.
            var recognizers = FindObjectsOfType<Recognizer>();
            if (recognizers.Length > 0)
            {
                var result = recognizers.Select(r => r.Recognize(lines))
                    .OrderByDescending(r => r == RecognitionResult.Empty ? -1f : r.score.score).First();
                OnRecognize.Invoke(result);
            }
            ClearLines();
        }

        public void ClearLines() { lines.Clear(); }

        // Redraws the line renderers in the asset; nothing is drawn here.
        public void UpdateLines() { }

        public void ChangeLineColor(Color color) { lineColor = color; }
    }
}
