/*
 * Resize places this object at the world point under a UI element, keeping its own z.
 */
using UnityEngine;

public class OnResizeFollowUI : MonoBehaviour
{
    public RectTransform targetTransform;

    public void Resize()
    {
        var pos = CameraManager.Instance.MainCamera.ScreenToWorldPoint(targetTransform.transform.position);
        pos.z = transform.position.z;
        transform.position = pos;
    }
}
