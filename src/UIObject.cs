/*
 * Sits on the root of a spawned UI entry and hands out its parts by key. A key is the name of an
 * object anywhere under the root, inactive ones included. Found objects are kept until Dispose
 * clears them.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIObject : MonoBehaviour
{
    private Dictionary<string, GameObject> found = new Dictionary<string, GameObject>();

    /// <summary>
    /// Null when no object has that name or it has no such component.
    /// </summary>
    public T TryGetComponent<T>(string key) where T : Component
    {
        GameObject obj = TryGetGameObject(key);
        return obj == null ? null : obj.GetComponent<T>();
    }

    public GameObject TryGetGameObject(string key)
    {
        if (!found.TryGetValue(key, out GameObject obj) || obj == null)
        {
            Transform child = FindDeep(transform, key);
            if (child == null)
            {
                Debug.LogError("UIObject key not found:" + key);
                return null;
            }
            obj = child.gameObject;
            found[key] = obj;
        }
        return obj;
    }

    public void Dispose()
    {
        found.Clear();
    }

    static Transform FindDeep(Transform root, string key)
    {
        foreach (Transform child in root)
        {
            if (child.name == key)
            {
                return child;
            }
            Transform deeper = FindDeep(child, key);
            if (deeper != null)
            {
                return deeper;
            }
        }
        return null;
    }
}
