/*
 * Turns player input into gesture data records: the mobile handler looks up the id last recognised
 * by GestureManager, and the PC handler maps key presses. EventManager polls a handler every
 * frame. Init must run after game data loads, and GetInputGesture returns null when there is no
 * new input.
 */
using GestureRecognizer;
using System.Collections.Generic;
using UnityEngine;

public abstract class InputHandlerBase
{
    public abstract void Init();
    public abstract RefGesture GetInputGesture();
    public abstract void OnActivated();
    public abstract void OnDeactivated();

    public void Clear()
    {
    }
}

public class MobileInputHandler : InputHandlerBase
{
    private Dictionary<string, RefGesture> gestureAsset2DataMapping = new Dictionary<string, RefGesture>();
    private RefGesture notRecognizedGesture;

    public override void Init()
    {
        gestureAsset2DataMapping.Clear();
        var refGestures = GameData.Instance.GetRefGestureList();

        foreach (var refGesture in refGestures)
        {
            gestureAsset2DataMapping.Add(refGesture.RefKey, refGesture);
        }

        // Returned for any non-empty id with no data entry, such as the "?" stored for an empty
        // result. This lets callers tell a failed drawing apart from no drawing, which returns
        // null.
        notRecognizedGesture = new RefGesture(-1, -1, -1, -1, -1, "A");
    }

    public override RefGesture GetInputGesture()
    {
        // Passing true consumes the stored id, so each recognition is returned only once.
        string gesture = GestureManager.Instance.GetCurrentGesture(true);

        if (!string.IsNullOrEmpty(gesture))
        {
            if (!gestureAsset2DataMapping.TryGetValue(gesture, out var refGesture))
            {
                return notRecognizedGesture;
            }

            return refGesture;
        }

        return null;
    }


    public override void OnActivated()
    {
        GestureManager.Instance.StartDetecting();
    }

    public override void OnDeactivated()
    {
        GestureManager.Instance.EndDetecting();
    }
}


public class PCInputHandler : InputHandlerBase
{
    private Dictionary<KeyCode, RefGesture> keycode2DataMapping = new Dictionary<KeyCode, RefGesture>();

    /// <summary>
    /// This map is never cleared, so a second Init call, or two gestures sharing a key, makes
    /// Dictionary.Add throw.
    /// </summary>
    public override void Init()
    {
        var refGestures = GameData.Instance.GetRefGestureList();

        foreach (var refGesture in refGestures)
        {
            keycode2DataMapping.Add(refGesture.keyboradMap, refGesture);
        }

    }

    public override RefGesture GetInputGesture()
    {
        // If several mapped keys go down in the same frame, the first key in dictionary order
        // wins.
        foreach (var keycode in keycode2DataMapping.Keys)
        {
            if (Input.GetKeyDown(keycode))
            {
                return keycode2DataMapping[keycode];
            }
        }

        return null;
    }

    public override void OnActivated()
    {

    }

    public override void OnDeactivated()
    {

    }
}
