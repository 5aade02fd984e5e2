/*
 * While receiving, polls the mobile input handler every frame and raises onReceivedGestureEvent
 * with each gesture, at most once per 0.1 seconds. Init must follow game data loading.
 * StartReceiveEvent and EndReceiveEvent also switch GestureManager's recognizer on and off.
 */
using UnityEngine;

public class EventManager : MonoSingleton<EventManager>
{
    private InputHandlerBase inputHandler;
    private float publishEventTimeFreq = 0.1f;

    public event System.Action<RefGesture> onReceivedGestureEvent;

    private float lastPublishEventTime;

    bool isReceiving;

    private void Awake()
    {
        inputHandler = new MobileInputHandler();
    }

    private void Update()
    {
        if (isReceiving)
        {
            var gesture = inputHandler.GetInputGesture();
            if (gesture != null)
            {
                // A gesture read within 0.1 s of the last publish has already been taken from the
                // handler and is not raised.
                if (Time.time - lastPublishEventTime > publishEventTimeFreq)
                {
                    lastPublishEventTime = Time.time;

                    inputHandler.Clear();
                    onReceivedGestureEvent?.Invoke(gesture);
                }
            }
        }
    }

    public void Init()
    {
        inputHandler.Init();
    }

    public void StartReceiveEvent()
    {
        isReceiving = true;
        inputHandler.OnActivated();
    }

    public void EndReceiveEvent()
    {
        isReceiving = false;
        inputHandler.OnDeactivated();
    }
}
