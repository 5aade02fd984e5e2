/// <summary>
/// Holds one event row (id, name and description), set by the constructor into public writable
/// fields; GetId returns the id as its key.
/// </summary>
[System.Serializable]
public class RefEvent : RawData
{
    // 事件ID(剧情调用ID)
    public string eventRefId;
    // 事件名称
    public string eventName;
    // 事件描述
    public string eventDesc;
    
    public RefEvent(string eventRefId, string eventName, string eventDesc)
    {
        this.eventRefId = eventRefId;
        this.eventName = eventName;
        this.eventDesc = eventDesc;
    }
    
    public override string GetId()
    {
        return this.eventRefId;
    }
}
