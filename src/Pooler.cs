/*
 * Keeps inactive copies of one prefab for reuse. Get takes a free copy, or makes a new one when
 * none is left, places it and activates it; Free deactivates a copy and returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pooler
{
    private GameObject prefab;
    private Stack<GameObject> free = new Stack<GameObject>();

    public Pooler(GameObject prefab, int initialSize)
    {
        this.prefab = prefab;
        for (int i = 0; i < initialSize; i++)
        {
            free.Push(MakeCopy());
        }
    }

    /// <summary>
    /// Places the copy at a world position, without a parent.
    /// </summary>
    public GameObject Get(Vector3 position)
    {
        GameObject obj = Take();
        obj.transform.position = position;
        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// Places the copy under parent at a local position and scale.
    /// </summary>
    public GameObject Get(Vector3 localPosition, Vector3 scale, Transform parent)
    {
        GameObject obj = Take();
        obj.transform.SetParent(parent, false);
        obj.transform.localPosition = localPosition;
        obj.transform.localScale = scale;
        obj.SetActive(true);
        return obj;
    }

    public void Free(GameObject obj)
    {
        obj.SetActive(false);
        free.Push(obj);
    }

    GameObject Take()
    {
        if (free.Count > 0)
        {
            return free.Pop();
        }
        return MakeCopy();
    }

    GameObject MakeCopy()
    {
        GameObject obj = Object.Instantiate(prefab);
        obj.name = prefab.name;
        obj.SetActive(false);
        return obj;
    }
}
