/*
 * Saves objects as JSON files under Application.persistentDataPath and loads them back. Load gives
 * null when the file does not exist and throws when its text is not valid for the type.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public static class JsonUtil
{
    public static void Save<T>(T data, string fileName)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(GetPath(fileName), JsonConvert.SerializeObject(data, Formatting.Indented));
    }

    public static T Load<T>(string fileName) where T : class
    {
        string path = GetPath(fileName);
        if (!File.Exists(path))
        {
            return null;
        }
        return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
    }

    public static void Delete(string fileName)
    {
        File.Delete(GetPath(fileName));
    }

    static string GetPath(string fileName)
    {
        return Path.Combine(Application.persistentDataPath, fileName);
    }
}
