// Stand-in for TextMesh Pro (TMPro): text labels and a dropdown as plain data holders with no
// layout or rendering; the host reads them to print the screen.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
        public TMP_FontAsset font { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_Dropdown : UnityEngine.UI.Selectable
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text) { this.text = text; }
        }

        int m_Value;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        /// <summary>The chosen option's index, kept within the options.</summary>
        public int value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, 0, Math.Max(options.Count - 1, 0)); }
        }

        public void AddOptions(List<string> optionList)
        {
            foreach (string o in optionList) options.Add(new OptionData(o));
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }
    }
}
