/*
 * Looks up text by id in the game data and returns its Chinese field. TextLocalizer only holds the
 * TextMeshPro label that its object must carry.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TextLocalizer : MonoBehaviour
{
    public TextMeshProUGUI target;
}


public static class LocalizationManager
{
    private static TMP_FontAsset font;

    public static IEnumerator InitCo()
    {
        yield break;
    }

    public static string GetLocalizedText(string textId)
    {
        var refText = GameData.Instance.GetRefTextById(textId);

        // A missing id returns "NOT FOUND " plus the id instead of null.
        if (refText == null)
        {
            return "NOT FOUND " + textId;
        }

        return refText.CHINESE;
    }

    public static void SetFont(TextMeshProUGUI tmp)
    {
        tmp.font = font;
    }
}
