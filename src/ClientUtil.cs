/*
 * Shared helpers: parsing enums, lists and dictionaries out of data strings, converting save
 * lists, random picks and chances, and hex colours. A list string is split on its separator and
 * an empty string is an empty list; a dictionary string is "key@value#key@value". Parts are
 * trimmed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class ClientUtil
{
    public static T ParseEnum<T>(string value) where T : struct
    {
        return (T)Enum.Parse(typeof(T), value.Trim(), true);
    }

    public static List<string> StringToList(string value, char separator)
    {
        List<string> result = new List<string>();
        if (string.IsNullOrEmpty(value))
        {
            return result;
        }
        foreach (string part in value.Split(separator))
        {
            result.Add(part.Trim());
        }
        return result;
    }

    /// <summary>
    /// "A@1#B@2" gives A = 1 and B = 2.
    /// </summary>
    public static StringIntDictionary StringToIntDictionary(string value, char keySeparator = '@', char entrySeparator = '#')
    {
        StringIntDictionary result = new StringIntDictionary();
        foreach (var pair in StringToStringDictionary(value, keySeparator, entrySeparator))
        {
            result[pair.Key] = int.Parse(pair.Value, CultureInfo.InvariantCulture);
        }
        return result;
    }

    public static Dictionary<string, string> StringToStringDictionary(string value, char keySeparator = '@', char entrySeparator = '#')
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        foreach (string entry in StringToList(value, entrySeparator))
        {
            int split = entry.IndexOf(keySeparator);
            result[entry.Substring(0, split).Trim()] = entry.Substring(split + 1).Trim();
        }
        return result;
    }

    /// <summary>
    /// Reads save lines such as "key:3".
    /// </summary>
    public static Dictionary<string, int> ListToDictionary(List<string> list, char separator)
    {
        Dictionary<string, int> result = new Dictionary<string, int>();
        foreach (string line in list)
        {
            int split = line.LastIndexOf(separator);
            result[line.Substring(0, split)] = int.Parse(line.Substring(split + 1), CultureInfo.InvariantCulture);
        }
        return result;
    }

    public static List<string> DictionaryToList(Dictionary<string, int> dictionary, char separator)
    {
        List<string> result = new List<string>();
        foreach (var pair in dictionary)
        {
            result.Add(pair.Key + separator + pair.Value.ToString(CultureInfo.InvariantCulture));
        }
        return result;
    }

    public static T RandomFromList<T>(List<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// True with the given chance in percent: 0 never, 100 always.
    /// </summary>
    public static bool ChanceSuccess100(int chance)
    {
        return UnityEngine.Random.Range(0, 100) < chance;
    }

    /// <summary>
    /// A random direction of length 1.
    /// </summary>
    public static Vector2 RandomVector()
    {
        float angle = UnityEngine.Random.Range(0f, Mathf.PI * 2f);
        return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
    }

    /// <summary>
    /// "#RRGGBB".
    /// </summary>
    public static Color hexToColor(this string hex)
    {
        float r = int.Parse(hex.Substring(1, 2), NumberStyles.HexNumber) / 255f;
        float g = int.Parse(hex.Substring(3, 2), NumberStyles.HexNumber) / 255f;
        float b = int.Parse(hex.Substring(5, 2), NumberStyles.HexNumber) / 255f;
        return new Color(r, g, b);
    }
}
