/*
 * Base for scene singletons. Instance looks the scene's object up with FindObjectOfType the first
 * time it is asked for, so it does not depend on a base Awake that a subclass may hide. A
 * destroyed object compares equal to null, so the next read finds the object of a new scene.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
