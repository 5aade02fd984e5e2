/*
 * Saves objects as JSON files under Application.persistentDataPath and loads them back. Load gives
 * null when the file does not exist and throws when its text is not valid for the type or lacks
 * one of the type's fields (a null value counts as there).
 */
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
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
        DefaultContractResolver resolver = new DefaultContractResolver();
        foreach (JsonProperty property in ((JsonObjectContract)resolver.ResolveContract(typeof(T))).Properties)
        {
            property.Required = Required.AllowNull;
        }
        return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), new JsonSerializerSettings { ContractResolver = resolver });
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
