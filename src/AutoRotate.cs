/*
 * Spins its object about its local z-axis by angle degrees every frame.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    public float angle = 0.8f;
    void Update()
    {
        transform.Rotate(Vector3.forward, angle);
    }
}
