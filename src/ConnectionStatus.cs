/// <summary>
/// Holds the message text that the connection overlay copies each frame.
/// </summary>
public class ConnectionStatus
{
    public string desription;
}
