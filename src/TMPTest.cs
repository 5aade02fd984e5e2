/*
 * Waits for game data to load, then fills one text box with every text entry as "[key] Chinese
 * text", one entry per line.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TMPTest : MonoBehaviour
{
    public TextMeshProUGUI displayBase;

    private IEnumerator Start()
    {
        yield return GameData.Instance.LoadDataCo(new LoadingOpration());

        var refText = GameData.Instance.GetRefTextList();
        string displayStr = "";
        string format = "[{0}] {1} \n";

        foreach (var kvp in refText)
        {
            displayStr += string.Format(format, kvp.Key, kvp.Value.CHINESE);
        }

        displayBase.text = displayStr;
    }
}
