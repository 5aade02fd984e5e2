/*
 * Runs coroutines for code that is not a MonoBehaviour, such as the game states. Its object is
 * made on first use and kept across scene loads.
 */
using System.Collections;
using UnityEngine;

public class CoroutineHandler : MonoBehaviour
{
    private static CoroutineHandler handler;

    public static CoroutineHandler instance
    {
        get
        {
            if (handler == null)
            {
                GameObject obj = new GameObject("CoroutineHandler");
                DontDestroyOnLoad(obj);
                handler = obj.AddComponent<CoroutineHandler>();
            }
            return handler;
        }
    }

    public static Coroutine StartStaticCoroutine(IEnumerator routine)
    {
        return instance.StartCoroutine(routine);
    }
}
